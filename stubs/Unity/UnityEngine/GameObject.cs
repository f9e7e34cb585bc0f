// Stand-in for Unity's engine: GameObject (components, activation, messages, Find by name/path/tag).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object {
		[NonSerialized] internal readonly List<Component> comps = new List<Component>();
		[NonSerialized] internal bool asset, dontDestroy;
		[NonSerialized] internal bool selfActive = true;
		[NonSerialized] readonly Transform tr;
		[NonSerialized] string tagName = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			tr = new Transform();
			Attach(tr);
			Loop.Register(this);
		}
		public GameObject(string name, params Type[] components) : this(name) { foreach (Type t in components) AddComponent(t); }

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag in this stub, while Unity throws when the tag is not
		/// defined in the project's tag list; likewise CompareTag here just returns false for such
		/// a tag, where Unity logs an error.
		/// </summary>
		public string tag { get { return tagName; } set { tagName = value ?? "Untagged"; } }
		/// <summary>
		/// Any integer is kept as the layer in this stub, while Unity accepts only 0 to 31 and logs
		/// an error for a value outside that range.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy { get { if (destroyed || !selfActive) return false; Transform p = tr.par; return (object)p == null || p.gameObject.activeInHierarchy; } }
		public void SetActive(bool value) {
			if (selfActive == value) return;
			selfActive = value;
			Loop.RefreshTree(this);
		}
		public bool CompareTag(string tag) { return tagName == tag; }
		/// <summary>A prefab asset is in no scene.</summary>
		public SceneManagement.Scene scene { get { return new SceneManagement.Scene(!asset); } }

		internal void Attach(Component c) {
			c.go = this;
			comps.Add(c);
			if (!asset && c is MonoBehaviour mb) Loop.RegisterBehaviour(mb);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) { Debug.LogError("AddComponent: " + type + " is not a concrete Component type"); return null; }
			if (type == typeof(Transform)) return null;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Loop.Refresh(c);
			return c;
		}

		public Component GetComponent(Type type) { foreach (Component c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c; return null; }
		public T GetComponent<T>() { foreach (Component c in comps) if (!c.destroyed && c is T t) return t; return default(T); }
		public Component GetComponent(string type) { foreach (Component c in comps) if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c; return null; }
		public Component[] GetComponents(Type type) { var l = new List<Component>(); foreach (Component c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) l.Add(c); return l.ToArray(); }
		public T[] GetComponents<T>() { var l = new List<T>(); foreach (Component c in comps) if (!c.destroyed && c is T t) l.Add(t); return l.ToArray(); }

		IEnumerable<T> InChildren<T>(bool includeInactive) {
			foreach (Transform t in Loop.Subtree(tr)) {
				GameObject g = t.gameObject;
				if (!includeInactive && !g.activeInHierarchy) continue;
				foreach (Component c in g.comps.ToArray()) if (!c.destroyed && c is T x) yield return x;
			}
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { foreach (T x in InChildren<T>(includeInactive)) return x; return default(T); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return new List<T>(InChildren<T>(includeInactive)).ToArray(); }
		public T GetComponentInParent<T>() {
			for (Transform t = tr; (object)t != null; t = t.par) if (t.gameObject.activeInHierarchy) { T x = t.gameObject.GetComponent<T>(); if (x != null) return x; }
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			if (!Send(methodName, value) && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) {
			bool any = false;
			foreach (Transform t in Loop.Subtree(tr)) any |= t.gameObject.Send(methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		// Messages reach every MonoBehaviour of an active object, enabled or not.
		bool Send(string method, object value) {
			if (!activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in comps.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed) any |= Loop.SendTo(mb, method, value);
			return any;
		}

		public static GameObject Find(string name) {
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject g in Loop.SceneObjects()) {
				if (g.name != parts[0] || !g.activeInHierarchy || (rooted && (object)g.tr.par != null)) continue;
				if (parts.Length == 1) return g;
				Transform t = g.tr.Find(string.Join("/", parts, 1, parts.Length - 1));
				if ((object)t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws a
		/// UnityException for it.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { foreach (GameObject g in Loop.SceneObjects()) if (g.tagName == tag && g.activeInHierarchy) return g; return null; }
		public static GameObject[] FindGameObjectsWithTag(string tag) { var l = new List<GameObject>(); foreach (GameObject g in Loop.SceneObjects()) if (g.tagName == tag && g.activeInHierarchy) l.Add(g); return l.ToArray(); }

		// Unity 4's shortcut properties.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		readonly bool valid;
		internal Scene(bool valid) { this.valid = valid; }
		public bool IsValid() { return valid; }
	}
}
