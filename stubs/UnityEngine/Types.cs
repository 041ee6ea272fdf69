// Stand-in for the Unity engine (not rebuilt): its values and services, only with the members that the
// game's scripts and the host call. Assets are read from Application.dataPath + "/Resources" and not decoded.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public struct Vector2
	{
		public static readonly Vector2 zero;
		public float x;
		public float y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 operator - (Vector2 a, Vector2 b)
		{
			return new Vector2 (a.x - b.x, a.y - b.y);
		}

		public static float Distance (Vector2 a, Vector2 b)
		{
			return (float)Math.Sqrt ((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
		}

		// Unsigned, in degrees.
		public static float Angle (Vector2 from, Vector2 to)
		{
			return (float)Math.Abs (Math.Atan2 (from.x * to.y - from.y * to.x, from.x * to.x + from.y * to.y) * 180 / Math.PI);
		}

		public static implicit operator Vector3 (Vector2 v)
		{
			return new Vector3 (v.x, v.y, 0);
		}

		public static implicit operator Vector2 (Vector3 v)
		{
			return new Vector2 (v.x, v.y);
		}
	}

	public struct Vector3
	{
		public static readonly Vector3 zero;
		public static readonly Vector3 one = new Vector3 (1, 1, 1);
		public float x;
		public float y;
		public float z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}
	}

	public struct Color
	{
		public static readonly Color red;
	}

	public static class Mathf
	{
		public static float Abs (float f)
		{
			return Math.Abs (f);
		}

		public static float Sign (float f)
		{
			return f >= 0 ? 1 : -1;
		}

		public static int FloorToInt (float f)
		{
			return (int)Math.Floor (f);
		}
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime;
	}

	public enum KeyCode
	{
		Escape,
	}

	public static class Input
	{
		private static List<KeyCode> sReleased = new List<KeyCode> ();
		private static List<KeyCode> sUp = new List<KeyCode> ();

		public static bool GetKeyUp (KeyCode key)
		{
			return sUp.Contains (key);
		}

		// The host lets a key go: GetKeyUp tells it during the next frame.
		public static void Release (KeyCode key)
		{
			sReleased.Add (key);
		}

		internal static void NextFrame ()
		{
			sUp = sReleased;
			sReleased = new List<KeyCode> ();
		}
	}

	public static class Screen
	{
		public static int width = 720;
		public static int height = 1280;
	}

	public static class Application
	{
		public static string dataPath = AppContext.BaseDirectory + "Assets";
		public static string streamingAssetsPath = dataPath + "/StreamingAssets";

		public static event Action quitting;

		public static void OpenURL (string url)
		{
			Console.WriteLine ("OpenURL " + url);
		}

		public static void Quit ()
		{
			quitting?.Invoke ();
		}
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, int> sValues = new Dictionary<string, int> ();

		public static int GetInt (string key, int defaultValue)
		{
			return sValues.TryGetValue (key, out int value) ? value : defaultValue;
		}

		public static void SetInt (string key, int value)
		{
			// Values live only in memory for this run, unlike Unity, which saves PlayerPrefs
			// between runs.
			sValues [key] = value;
		}
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.WriteLine (message);
		}

		public static void LogError (object message)
		{
			Console.WriteLine (message);
		}

		public static void DrawLine (Vector3 start, Vector3 end, Color color, float duration)
		{
		}
	}

	public class Camera : Behaviour
	{
		public Vector3 ScreenToWorldPoint (Vector3 position)
		{
			// The point comes back unchanged, so screen and world coordinates are the same; a
			// Unity camera converts through its projection and position.
			return position;
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool playOnAwake = true;
		public bool loop;
		public float pitch = 1;

		public bool isPlaying { get; private set; }

		public void Play ()
		{
			isPlaying = true;
		}

		public void Stop ()
		{
			isPlaying = false;
		}
	}

	public static class Resources
	{
		public static T Load<T> (string path) where T : Object
		{
			return (T)Load (path, typeof(T));
		}

		// The file named by the path without its extension.
		public static Object Load (string path, Type systemTypeInstance)
		{
			string file = Application.dataPath + "/Resources/" + path;
			string[] found = Directory.GetFiles (Path.GetDirectoryName (file), Path.GetFileName (file) + ".*");
			return found.Length == 0 ? null : Read (found [0], systemTypeInstance);
		}

		public static Object[] LoadAll (string path, Type systemTypeInstance)
		{
			string[] files = Directory.GetFiles (Application.dataPath + "/Resources/" + path);
			Array.Sort (files);
			return Array.ConvertAll (files, file => Read (file, systemTypeInstance));
		}

		static Object Read (string file, Type type)
		{
			Object asset = (Object)Activator.CreateInstance (type);
			asset.name = Path.GetFileNameWithoutExtension (file);
			if (asset is TextAsset textAsset) {
				textAsset.text = File.ReadAllText (file);
			}
			return asset;
		}
	}

	// Reads a local file.
	public class WWW
	{
		public string error;
		public byte[] bytes;
		public Texture2D texture;

		public WWW (string url)
		{
			if (!File.Exists (url)) {
				error = "not found: " + url;
				return;
			}
			bytes = File.ReadAllBytes (url);
			texture = new Texture2D { name = Path.GetFileNameWithoutExtension (url) };
		}
	}
}
