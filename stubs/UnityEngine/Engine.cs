// Stand-in for the Unity engine (not rebuilt): the scene's objects and components, only with the members
// that the game's scripts and the host call, and a small player loop that the host calls once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		// Copies a GameObject with its components; a field that points at the original or at one of its
		// components points at the copy's.
		public static GameObject Instantiate (GameObject original)
		{
			GameObject copy = new GameObject (original.name);
			copy.SetActive (original.activeSelf);
			copy.mComponents.Clear ();
			Dictionary<object, object> copies = new Dictionary<object, object> { { original, copy } };
			foreach (Component c in original.mComponents) {
				copies [c] = c.MemberwiseClone ();
				copy.mComponents.Add ((Component)copies [c]);
			}
			foreach (Component c in copy.mComponents) {
				for (Type t = c.GetType (); t != typeof(Object); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.GetValue (c) is object value && copies.TryGetValue (value, out object own)) {
							f.SetValue (c, own);
						}
					}
				}
			}
			copy.transform.mParent = null;
			// Only this object and its components are copied, with no parent and no children;
			// Unity's Instantiate copies the whole child hierarchy.
			copy.transform.mChildren = new List<Transform> ();
			return copy;
		}

		// The object leaves the scene at the end of the frame.
		public static void Destroy (GameObject obj)
		{
			PlayerLoop.sDestroyed.Add (obj);
		}
	}

	public class GameObject : Object
	{
		internal List<Component> mComponents = new List<Component> ();

		public GameObject (string name)
		{
			this.name = name;
			AddComponent<RectTransform> ();
			PlayerLoop.sObjects.Add (this);
		}

		public Transform transform { get { return (Transform)mComponents [0]; } }

		public bool activeSelf { get; private set; } = true;

		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive (bool value)
		{
			activeSelf = value;
		}

		public T GetComponent<T> () where T : Component
		{
			return (T)mComponents.Find (c => c is T);
		}

		public T AddComponent<T> () where T : Component, new()
		{
			T component = new T ();
			component.gameObject = this;
			mComponents.Add (component);
			return component;
		}

		// Calls the method on the scripts of this object and of each of its parents.
		public void SendMessageUpwards (string methodName)
		{
			for (Transform t = transform; t != null; t = t.parent) {
				foreach (Component c in t.gameObject.mComponents.ToArray ()) {
					PlayerLoop.Call (c, methodName);
				}
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T> () where T : Component
		{
			return gameObject.GetComponent<T> ();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke (string methodName, float time)
		{
			PlayerLoop.sInvokes.Add ((this, methodName, Time.time + time));
		}

		// Runs the routine straight through.
		public void StartCoroutine (IEnumerator routine)
		{
			// Every yield passes at once, so a wait inside the routine takes no game time, unlike
			// Unity, which resumes a coroutine on later frames.
			while (routine.MoveNext ()) {
			}
		}
	}

	public class Transform : Component
	{
		internal Transform mParent;
		internal List<Transform> mChildren = new List<Transform> ();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		public Transform parent { get { return mParent; } }

		public Transform root { get { return mParent == null ? this : mParent.root; } }

		public Vector3 position { get { return mParent == null ? localPosition : mParent.position + localPosition; } }

		public int childCount { get { return mChildren.Count; } }

		public Transform GetChild (int index)
		{
			return mChildren [index];
		}

		public void SetParent (Transform parent)
		{
			mParent?.mChildren.Remove (this);
			mParent = parent;
			parent.mChildren.Add (this);
		}

		public void Rotate (Vector3 eulers)
		{
			// Angles add up without wrapping, unlike Unity, whose localEulerAngles read back
			// between 0 and 360.
			localEulerAngles = localEulerAngles + eulers;
		}
	}

	public class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal,
			Vertical,
		}

		public Vector2 sizeDelta;
		public Vector2 anchorMin;
		public Vector2 anchorMax;

		public void SetSizeWithCurrentAnchors (Axis axis, float size)
		{
			if (axis == Axis.Horizontal) {
				sizeDelta.x = size;
			} else {
				sizeDelta.y = size;
			}
		}
	}

	public static class PlayerLoop
	{
		internal static List<GameObject> sObjects = new List<GameObject> ();
		internal static List<GameObject> sDestroyed = new List<GameObject> ();
		internal static List<(MonoBehaviour target, string method, float time)> sInvokes = new List<(MonoBehaviour, string, float)> ();
		private static HashSet<MonoBehaviour> sStarted = new HashSet<MonoBehaviour> ();

		// One frame: Awake and Start of the scripts shown for the first time, Update, LateUpdate, the Invokes
		// that are due, then what Destroy was asked for leaves the scene.
		public static void Frame (float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Input.NextFrame ();
			List<MonoBehaviour> scripts = new List<MonoBehaviour> ();
			foreach (GameObject go in sObjects) {
				if (go.transform.parent == null) {
					Collect (go.transform, scripts);
				}
			}
			List<MonoBehaviour> starting = scripts.FindAll (s => sStarted.Add (s));
			CallShown (starting, "Awake");
			CallShown (starting, "Start");
			CallShown (scripts, "Update");
			CallShown (scripts, "LateUpdate");
			foreach (var due in sInvokes.FindAll (i => i.time <= Time.time)) {
				sInvokes.Remove (due);
				Call (due.target, due.method);
			}
			foreach (GameObject go in sDestroyed) {
				sObjects.Remove (go);
				go.transform.parent?.mChildren.Remove (go.transform);
			}
			sDestroyed.Clear ();
		}

		// Clears what the stand-ins hold, for a new scene.
		public static void Reset ()
		{
			sObjects.Clear ();
			sDestroyed.Clear ();
			sInvokes.Clear ();
			sStarted.Clear ();
			Time.time = 0;
			Input.NextFrame ();
			Input.NextFrame ();
			PlayerPrefs.sValues.Clear ();
			admob.Admob.sInstance = null;
		}

		static void Collect (Transform t, List<MonoBehaviour> scripts)
		{
			if (t.gameObject.activeSelf) {
				foreach (Component c in t.gameObject.mComponents) {
					if (c is MonoBehaviour script) {
						scripts.Add (script);
					}
				}
				t.mChildren.ForEach (child => Collect (child, scripts));
			}
		}

		static void CallShown (List<MonoBehaviour> scripts, string method)
		{
			foreach (MonoBehaviour script in scripts) {
				// A script whose enabled is false still gets Update and LateUpdate here; in Unity
				// a disabled MonoBehaviour gets neither.
				if (script.gameObject.activeInHierarchy) {
					Call (script, method);
				}
			}
		}

		internal static void Call (Component target, string method)
		{
			target.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (target, null);
		}
	}
}
