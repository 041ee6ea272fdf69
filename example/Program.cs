// Starts the game on the stand-ins and plays it from typed commands, one a line (see README.md).
using System;
using System.Globalization;
using UnityEngine;

public class Program
{
	public static void Main ()
	{
		bool quit = false;
		Application.quitting += () => quit = true;
		Scene scene = new Scene ();
		string line;
		while (!quit && (line = Console.ReadLine ()) != null) {
			string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
			// Every word after the first must parse as an invariant-culture number; a blank line
			// has no words, so Math.Max keeps n empty and done starts false.
			float[] n = new float[Math.Max (words.Length - 1, 0)];
			bool done = words.Length > 0;
			for (int i = 0; i < n.Length; i++) {
				done &= float.TryParse (words [i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out n [i]);
			}
			// The word and the count of numbers pick the action, so "swipe" needs exactly four;
			// any other bare word is tried as a button name.
			done = done && (words [0], n.Length) switch {
				("wait", 1) => scene.Wait (n [0]),
				("tap", 1) => scene.Tap ((int)n [0]),
				("swipe", 4) => scene.Swipe (new Vector2 (n [0], n [1]), new Vector2 (n [2], n [3])),
				("esc", 0) => scene.Press (KeyCode.Escape),
				(_, 0) => scene.Click (words [0]),
				_ => false,
			};
			Console.WriteLine (quit ? "> the game quits" : done ? "> " + scene.Show () : "> can't do: " + line);
		}
	}
}
