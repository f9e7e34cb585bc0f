// Stand-in for Unity's engine: UnityEngine.Object (identity, "== null" once destroyed, Destroy, Instantiate as a deep copy, Find*).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine {
	public class Object {
		static int lastId;
		[NonSerialized] internal int id = Interlocked.Increment(ref lastId);
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal bool destroyQueued;
		[NonSerialized] string objName = "";
		public virtual string name { get { return objName; } set { objName = value ?? ""; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return id; }
		internal static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b) {
			bool an = (object)a == null, bn = (object)b == null;
			if (an && bn) return true;
			if (an) return b.destroyed;
			if (bn) return a.destroyed;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		// A copy of a non-GameObject asset (TextAsset, Material...); subclasses fix shared state here.
		internal virtual Object CloneAsset() { Object c = (Object)MemberwiseClone(); c.id = Interlocked.Increment(ref lastId); c.destroyed = c.destroyQueued = false; return c; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Loop.QueueDestroy(obj, t); }
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		/// <summary>
		/// Both DestroyImmediate overloads destroy whatever they get and the allowDestroyingAssets
		/// flag is ignored; Unity refuses to destroy an asset unless that flag is true and logs an
		/// error instead.
		/// </summary>
		public static void DestroyImmediate(Object obj) { Loop.DestroyNow(obj); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Loop.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target) {
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if (g != null) g.transform.root.gameObject.dontDestroy = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, default(Vector3), default(Quaternion), false); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, true, position, rotation, false); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, true, position, rotation, false); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, default(Vector3), default(Quaternion), false); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static Object FindObjectOfType(Type type) { foreach (Object o in Loop.Live(type)) return o; return null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(Loop.Live(type)).ToArray(); }
		public static T[] FindObjectsOfType<T>() where T : Object { List<T> l = new List<T>(); foreach (Object o in Loop.Live(typeof(T))) l.Add((T)o); return l.ToArray(); }
	}

	// Instantiate: copies a GameObject tree with its components; references into the tree point at the copies.
	static class Cloner {
		internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 pos, Quaternion rot, bool worldSpace) {
			if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null) { Object c = original.CloneAsset(); c.name = original.name + "(Clone)"; return c; }
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<Component>();
			var made = new List<GameObject>();
			GameObject root = Copy(srcRoot, map, pairs, made);
			root.name = srcRoot.name + "(Clone)";
			for (int i = 0; i < pairs.Count; i += 2) if (!(pairs[i] is Transform)) CopyFields(pairs[i], pairs[i + 1], map);
			Transform sr = srcRoot.transform, rt = root.transform;
			if ((object)sr.par != null && parent == null) { rt.lp = sr.position; rt.lr = sr.rotation; rt.ls = sr.lossyScale; }
			if (parent != null) rt.SetParent(parent, worldSpace, false);
			if (setPose) { root.transform.position = pos; root.transform.rotation = rot; }
			foreach (GameObject g in made) Loop.Activate(g);
			return (Object)map[original];
		}

		static GameObject Copy(GameObject src, Dictionary<object, object> map, List<Component> pairs, List<GameObject> made) {
			GameObject g = new GameObject(src.name);
			made.Add(g);
			map[src] = g;
			g.tag = src.tag; g.layer = src.layer; g.selfActive = src.selfActive;
			Transform st = src.transform, t = g.transform;
			map[st] = t;
			t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
			foreach (Component c in src.comps) {
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)New(c.GetType());
				map[c] = n;
				g.Attach(n);
				pairs.Add(c); pairs.Add(n);
			}
			foreach (Transform ch in st.kids) {
				if (ch.gameObject.destroyed) continue;
				GameObject k = Copy(ch.gameObject, map, pairs, made);
				k.transform.par = t; t.kids.Add(k.transform);
			}
			return g;
		}

		static object New(Type t) {
			try { return Activator.CreateInstance(t, true); } catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		static readonly object Skip = new object();
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// Instance fields from the type up to (not including) UnityEngine.Object, less [NonSerialized] ones.
		static FieldInfo[] Fields(Type type) {
			lock (fieldCache) {
				if (fieldCache.TryGetValue(type, out FieldInfo[] f)) return f;
				var l = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!fi.IsNotSerialized && !fi.IsInitOnly && !typeof(Delegate).IsAssignableFrom(fi.FieldType)) l.Add(fi);
				return fieldCache[type] = l.ToArray();
			}
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map) {
			foreach (FieldInfo f in Fields(src.GetType())) {
				object v = Map(f.GetValue(src), map);
				if (v != Skip) f.SetValue(dst, v);
			}
		}

		// Values: copied; Unity objects: remapped into the copy; arrays and List<T>: new collections;
		// [Serializable] classes: deep copies; anything else (dictionaries, runtime state): left as the constructor made it.
		static object Map(object v, Dictionary<object, object> map) {
			if (v == null) return null;
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Object uo) return map.TryGetValue(uo, out object c) ? c : uo;
			if (v is Delegate) return Skip;
			if (map.TryGetValue(v, out object done)) return done;
			if (v is Array a) {
				if (a.Rank != 1) return a.Clone();
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) { object e = Map(a.GetValue(i), map); na.SetValue(e == Skip ? a.GetValue(i) : e, i); }
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (object e in (IList)v) { object m = Map(e, map); nl.Add(m == Skip ? e : m); }
				return nl;
			}
			if (t.IsSerializable && !(v is IEnumerable) && t.Namespace != "System") {
				object n = New(t);
				map[v] = n;
				CopyFields(v, n, map);
				return n;
			}
			return Skip;
		}
	}
}
