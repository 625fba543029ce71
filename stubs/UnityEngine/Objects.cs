// Stand-in for Unity (UnityEngine cannot be had here): game objects, components, transforms,
// cameras, renderers and textures, with just the members the game scripts, the start and JPGEncoder
// call. Nothing is drawn: there is no renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name = string.Empty;
		internal bool destroyed;

		public static void Destroy (Object o) {
			if (o != null) o.destroyed = true;
		}

		/// <summary>
		/// False when null or destroyed, as in Unity.
		/// </summary>
		public static implicit operator bool (Object o) {
			return o != null && !o.destroyed;
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component>();
		bool self = true;
		internal bool awake;

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return self; } }
		internal bool activeInHierarchy { get { return self && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } }

		/// <summary>
		/// Turning an object off stops the coroutines of its components and of its children's;
		/// turning it on for the first time wakes it.
		/// </summary>
		public void SetActive (bool value) {
			self = value;
			if (!value) {
				Engine.StopCoroutines(this);
			} else if (Engine.running) {
				Engine.Wake(this);
			}
		}

		public void SetActiveRecursively (bool value) {
			foreach (Transform child in transform.children) child.gameObject.SetActiveRecursively(value);
			SetActive(value);
		}

		public T AddComponent<T> () where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour) SceneDefaults(c);
			return c;
		}

		/// <summary>
		/// Unity's serializer gives a scene component "" for a public string field left null and an
		/// empty array for a public array field left null.
		/// </summary>
		static void SceneDefaults (Component c) {
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				if (f.GetValue(c) != null) continue;
				if (f.FieldType == typeof(string)) f.SetValue(c, string.Empty);
				if (f.FieldType.IsArray) f.SetValue(c, System.Array.CreateInstance(f.FieldType.GetElementType(), 0));
			}
		}

		public Component GetComponent (Type type) {
			return components.Find(c => type.IsInstanceOfType(c));
		}

		public T GetComponent<T> () where T : Component {
			return (T)GetComponent(typeof(T));
		}

		/// <summary>
		/// Calls the method on every component that has it; one that returns IEnumerator starts as a
		/// coroutine of that component.
		/// </summary>
		public void SendMessage (string methodName, object value = null) {
			bool received = false;
			foreach (Component c in components.ToArray()) {
				MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (m == null) continue;
				received = true;
				object result = Engine.Invoke(c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
				if (result is IEnumerator) ((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
			}
			if (!received) Debug.Log("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }

		public bool CompareTag (string tag) {
			return gameObject.tag == tag;
		}

		public Component GetComponent (Type type) {
			return gameObject.GetComponent(type);
		}

		public void SendMessage (string methodName, object value = null) {
			gameObject.SendMessage(methodName, value);
		}
	}

	public class Transform : Component {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		Vector3 localPosition;
		Quaternion localRotation = Quaternion.identity;

		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent == null ? value : parent.rotation.inverse * (value - parent.position); }
		}

		public Quaternion rotation {
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : parent.rotation.inverse * value; }
		}

		public Vector3 localEulerAngles {
			set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public Transform GetChild (int index) {
			return children[index];
		}
	}

	public class Behaviour : Component {
		internal bool started;
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine (IEnumerator routine) {
			return Engine.Start(this, routine, null);
		}

		/// <summary>
		/// Starts the method of that name as a coroutine that StopCoroutine can stop by the name.
		/// </summary>
		public Coroutine StartCoroutine (string methodName) {
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			return Engine.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
		}

		public void StopCoroutine (string methodName) {
			foreach (Coroutine c in Engine.routines) {
				if (c.owner == this && c.name == methodName) c.done = true;
			}
		}

		public static void print (object message) {
			Debug.Log(message);
		}
	}

	public class Collider : Component {
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);
	}

	public class Camera : Behaviour {
		const float FieldOfView = 60;

		/// <summary>
		/// The camera of the first active object tagged MainCamera.
		/// </summary>
		public static Camera main {
			get {
				foreach (GameObject go in Engine.objects) {
					if (go.activeInHierarchy && go.tag == "MainCamera" && go.GetComponent<Camera>()) return go.GetComponent<Camera>();
				}
				return null;
			}
		}

		static float Focal { get { return Screen.height / 2 / (float)Math.Tan(FieldOfView * Math.PI / 360); } }

		/// <summary>
		/// Pinhole projection: x and y in pixels from the bottom left, z the depth along the view.
		/// </summary>
		public Vector3 WorldToScreenPoint (Vector3 p) {
			Vector3 d = transform.rotation.inverse * (p - transform.position);
			return new Vector3(Screen.width / 2f + d.x / d.z * Focal, Screen.height / 2f + d.y / d.z * Focal, d.z);
		}

		public Ray ScreenPointToRay (Vector3 p) {
			Vector3 d = new Vector3((p.x - Screen.width / 2f) / Focal, (p.y - Screen.height / 2f) / Focal, 1);
			return new Ray(transform.position, transform.rotation * d);
		}
	}

	public class Material {
		public Texture mainTexture;
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material = new Material();
	}

	public class GUISkin {
	}

	public enum TextureFormat { RGB24, ARGB32 }

	public class Texture : Object {
	}

	public class Texture2D : Texture {
		internal int w, h;
		// RGBA bytes, rows bottom-up as in Unity.
		internal byte[] pixels;

		public Texture2D (int width, int height) {
			w = width;
			h = height;
			pixels = new byte[width * height * 4];
		}

		public Texture2D (int width, int height, TextureFormat format, bool mipmap) : this(width, height) {
		}

		public int width { get { return w; } }
		public int height { get { return h; } }

		public Color[] GetPixels () {
			Color[] colors = new Color[w * h];
			for (int i = 0; i < colors.Length; i++) {
				colors[i] = new Color(pixels[i * 4] / 255f, pixels[i * 4 + 1] / 255f, pixels[i * 4 + 2] / 255f, pixels[i * 4 + 3] / 255f);
			}
			return colors;
		}
	}
}
