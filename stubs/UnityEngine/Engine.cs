// Stand-in for Unity (UnityEngine cannot be had here): the frame loop that the Unity player runs.
// The start registers a builder per level and calls Frame; levels, the life cycle (Awake, Start,
// Update, coroutines, OnGUI) and input events work as the game scripts expect of Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal string name;
		internal IEnumerator routine;
		internal object waitingFor;
		internal float resumeAt;
		internal int lastFrame;
		internal bool done;
	}

	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		static Dictionary<int, Action> levels = new Dictionary<int, Action>();
		static int pendingLevel = -1;
		static int frame;
		internal static bool running;

		/// <summary>
		/// The controls the last frame's OnGUI drew, one a line: Kind x,y,w,h "text".
		/// </summary>
		public static List<string> Controls { get { return GUI.shown; } }

		/// <summary>
		/// Sets up the player for the current directory; a web player URL makes it a web player.
		/// </summary>
		public static void Init (string webPlayerUrl) {
			string root = Directory.GetCurrentDirectory();
			Application.dataPath = Path.Combine(root, "Data");
			Application.persistentDataPath = Path.Combine(root, "PersistentData");
			Directory.CreateDirectory(Application.dataPath);
			Directory.CreateDirectory(Application.persistentDataPath);
			Application.isWebPlayer = webPlayerUrl != null;
			Application.absoluteURL = webPlayerUrl ?? string.Empty;
			Application.srcValue = webPlayerUrl == null ? string.Empty : webPlayerUrl.Substring(webPlayerUrl.LastIndexOf('/') + 1);
			PlayerPrefs.Load();
			levels.Clear();
			Time.time = 0;
			Time.captureFramerate = 0;
		}

		public static void Register (int level, Action build) {
			levels[level] = build;
		}

		internal static bool HasLevel (int level) {
			return levels.ContainsKey(level);
		}

		internal static void RequestLevel (int level) {
			pendingLevel = level;
		}

		/// <summary>
		/// Destroys every object of the current level, stopping its coroutines, then builds the level
		/// and wakes its active objects.
		/// </summary>
		public static void LoadLevel (int level) {
			pendingLevel = -1;
			foreach (GameObject go in objects) go.destroyed = true;
			objects.Clear();
			routines.Clear();
			running = false;
			levels[level]();
			Time.levelStart = Time.time;
			running = true;
			foreach (GameObject go in objects.ToArray()) Wake(go);
		}

		internal static void Wake (GameObject go) {
			if (!go.activeInHierarchy) return;
			if (!go.awake) {
				go.awake = true;
				foreach (Component c in go.components.ToArray()) Call(c, "Awake");
			}
			foreach (Transform child in go.transform.children) Wake(child.gameObject);
		}

		/// <summary>
		/// Pointer and keyboard events for the next frame; x and y are GUI coordinates (top left).
		/// </summary>
		public static void Move (float x, float y) {
			Input.mousePosition = new Vector3(x, Screen.height - y, 0);
		}

		public static void Click (float x, float y) {
			Move(x, y);
			Input.click = true;
		}

		public static void Key (string key) {
			Input.key = key;
		}

		public static void Type (string text) {
			GUI.typed += text;
		}

		/// <summary>
		/// One frame: Start where due, Update, coroutines, OnGUI, then a requested level load. With a
		/// capture frame rate, game time moves on exactly one frame of it.
		/// </summary>
		public static void Frame (float deltaTime) {
			frame++;
			Time.deltaTime = Time.captureFramerate > 0 ? 1f / Time.captureFramerate : deltaTime;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour b in Behaviours()) {
				if (b.started) continue;
				b.started = true;
				object result = Call(b, "Start");
				if (result is IEnumerator) b.StartCoroutine((IEnumerator)result);
			}
			foreach (MonoBehaviour b in Behaviours()) Call(b, "Update");
			foreach (Coroutine c in routines.ToArray()) {
				if (!c.done && c.lastFrame < frame && Ready(c)) Step(c);
			}
			routines.RemoveAll(c => c.done);
			GUI.BeginFrame();
			foreach (MonoBehaviour b in Behaviours()) Call(b, "OnGUI");
			GUI.EndFrame();
			Input.click = false;
			Input.key = null;
			if (pendingLevel >= 0) LoadLevel(pendingLevel);
		}

		static List<MonoBehaviour> Behaviours () {
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) {
					if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
				}
			}
			return list;
		}

		static object Call (Component c, string method) {
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, System.Type.EmptyTypes, null);
			return m == null ? null : Invoke(c, m, null);
		}

		/// <summary>
		/// An exception is printed and the frame goes on, as in Unity.
		/// </summary>
		internal static object Invoke (object target, MethodInfo m, object[] args) {
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.Log(e.InnerException);
				return null;
			}
		}

		internal static Coroutine Start (MonoBehaviour owner, IEnumerator routine, string name) {
			Coroutine c = new Coroutine { owner = owner, routine = routine, name = name };
			routines.Add(c);
			Step(c);
			return c;
		}

		static bool Ready (Coroutine c) {
			if (c.waitingFor is WaitForSeconds) return Time.time >= c.resumeAt;
			if (c.waitingFor is WWW) return ((WWW)c.waitingFor).isDone;
			if (c.waitingFor is Coroutine) return ((Coroutine)c.waitingFor).done;
			return true;
		}

		static void Step (Coroutine c) {
			c.lastFrame = frame;
			try {
				if (!c.routine.MoveNext()) {
					c.done = true;
					return;
				}
			} catch (Exception e) {
				Debug.Log(e);
				c.done = true;
				return;
			}
			c.waitingFor = c.routine.Current;
			if (c.waitingFor is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)c.waitingFor).seconds;
		}

		internal static void StopCoroutines (GameObject go) {
			foreach (Coroutine c in routines) {
				if (c.owner.gameObject == go) c.done = true;
			}
			foreach (Transform child in go.transform.children) StopCoroutines(child.gameObject);
		}
	}
}
