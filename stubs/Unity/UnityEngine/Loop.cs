// Stand-in for Unity's engine: the player loop (frames, script callbacks, coroutines, Invoke, Destroy, scene loads, assets).
// Loop is the stand-in's own API: the player and the tests drive frames through it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine {
	public static class Loop {
		/// <summary>Scene builders by scene id; Application.LoadLevel(id) runs them.</summary>
		public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
		/// <summary>Prefab builders by Resources path; each runs once inside AsAsset and the result is cached.</summary>
		public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
		public static bool IsLoopThread { get { return Thread.CurrentThread.ManagedThreadId == loopThread; } }
		/// <summary>True once Application.Quit was called (the player then stops).</summary>
		public static bool QuitRequested { get; internal set; }

		static int loopThread = Thread.CurrentThread.ManagedThreadId;
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly AutoResetEvent wake = new AutoResetEvent(false);
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Timer> timers = new List<Timer>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> doomedLater = new List<KeyValuePair<Object, float>>();
		internal static readonly Dictionary<string, Object> assetCache = new Dictionary<string, Object>();
		static int assetDepth, buildDepth, pendingLoad = -1, yieldSerial;
		static bool inFrame;
		internal static int wwwInFlight;

		class Timer { public MonoBehaviour mb; public string name; public float due, rate; public bool dead; }

		// ---- frames ----
		/// <summary>Runs one frame: time advances by dt, posted work, Start, Update, coroutines, Invoke, LateUpdate, end of frame (Destroy, level load).</summary>
		public static void Step(float dt) {
			if (inFrame) throw new InvalidOperationException("Loop.Step called inside a frame");
			loopThread = Thread.CurrentThread.ManagedThreadId;
			inFrame = true;
			try {
				Time.Advance(dt);
				while (posted.TryDequeue(out Action a)) Guard(a);
				MonoBehaviour[] all = behaviours.ToArray();
				foreach (MonoBehaviour mb in all)
					if (!mb.destroyed && mb.awoken && !mb.started && mb.isActiveAndEnabled) {
						mb.started = true;
						object r = Call(mb, mb.cb.Start, null);
						if (r is IEnumerator e) StartCoroutine(mb, e, "Start");
					}
				foreach (MonoBehaviour mb in all) if (mb.cb.Update != null && mb.started && !mb.destroyed && mb.isActiveAndEnabled) Call(mb, mb.cb.Update, null);
				foreach (Coroutine c in coroutines.ToArray()) if (!c.done && Ready(c)) Resume(c);
				RunTimers();
				foreach (MonoBehaviour mb in all) if (mb.cb.LateUpdate != null && mb.started && !mb.destroyed && mb.isActiveAndEnabled) Call(mb, mb.cb.LateUpdate, null);
				int serial = yieldSerial;
				foreach (Coroutine c in coroutines.ToArray()) if (!c.done && c.wait is WaitForEndOfFrame && c.serial <= serial) Resume(c);
				for (int i = doomedLater.Count - 1; i >= 0; i--) if (Time.time >= doomedLater[i].Value) { doomed.Add(doomedLater[i].Key); doomedLater.RemoveAt(i); }
				FlushDestroys();
				if (pendingLoad >= 0) { int id = pendingLoad; pendingLoad = -1; LoadNow(id); }
				objects.RemoveAll(g => g.destroyed);
				behaviours.RemoveAll(b => b.destroyed);
			} finally { inFrame = false; }
		}

		/// <summary>Steps frames of dt until `seconds` of game time have passed, without sleeping.</summary>
		public static void Run(float seconds, float dt = 1 / 30f) {
			for (float t = 0; t < seconds - dt * 0.001f; t += dt) { AwaitWww(); Step(dt); }
		}

		/// <summary>Steps frames until cond() holds (checked before each frame) or maxSeconds of game time passed; returns whether it held.
		/// While a WWW is in flight it waits (real time, briefly) for it before stepping.</summary>
		public static bool RunUntil(Func<bool> cond, float maxSeconds, float dt = 1 / 30f) {
			for (float t = 0; ; t += dt) {
				if (cond()) return true;
				if (t >= maxSeconds - dt * 0.001f) return false;
				AwaitWww();
				Step(dt);
			}
		}
		static void AwaitWww() { if (wwwInFlight > 0 && posted.IsEmpty) wake.WaitOne(50); }
		internal static void Wake() { wake.Set(); }

		/// <summary>Runs `a` on the loop's thread at the next frame (callable from any thread).</summary>
		public static void Post(Action a) { if (a != null) { posted.Enqueue(a); wake.Set(); } }

		/// <summary>Builds objects the way a scene load does: Awake/OnEnable of everything created wait until `build` returns.</summary>
		public static void Build(Action build) {
			buildDepth++;
			try { Guard(build); } finally { buildDepth--; }
			if (buildDepth == 0) foreach (GameObject g in objects.ToArray()) if (!g.destroyed && !g.asset) Activate(g);
		}

		/// <summary>Runs `build` with every GameObject it creates made an asset: outside the scene, no callbacks, not found by Find.</summary>
		public static T AsAsset<T>(Func<T> build) {
			assetDepth++;
			try { return build(); } finally { assetDepth--; }
		}

		/// <summary>Destroys every object (OnDestroy runs), clears queues, timers, coroutines, loads, Time, caches and the
		/// Scenes/Prefabs registries, and reloads PlayerPrefs from its file.</summary>
		public static void Reset() {
			loopThread = Thread.CurrentThread.ManagedThreadId;
			pendingLoad = -1;
			foreach (GameObject g in objects.ToArray()) if (!g.destroyed && (object)g.transform.par == null) DestroyNow(g);
			foreach (GameObject g in objects.ToArray()) if (!g.destroyed) DestroyNow(g);
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); timers.Clear(); doomed.Clear(); doomedLater.Clear();
			while (posted.TryDequeue(out _)) { }
			pendingLoad = -1; inFrame = false; assetDepth = buildDepth = 0; QuitRequested = false;
			Scenes.Clear(); Prefabs.Clear(); assetCache.Clear();
			Time.ResetClock(); Input.ResetState(); Application.loadedLevel = 0;
			PlayerPrefs.Load();
		}

		/// <summary>Sends OnApplicationPause(paused) and OnApplicationFocus(!paused) to every active script, as a phone going to the background does.</summary>
		public static void Pause(bool paused) {
			foreach (MonoBehaviour mb in behaviours.ToArray()) if (!mb.destroyed && mb.awoken && mb.go.activeInHierarchy) {
				if (mb.cb.OnApplicationPause != null) Call(mb, mb.cb.OnApplicationPause, new object[] { paused });
				if (mb.cb.OnApplicationFocus != null) Call(mb, mb.cb.OnApplicationFocus, new object[] { !paused });
			}
		}

		// ---- registry ----
		internal static void Register(GameObject g) { if (assetDepth > 0) g.asset = true; else objects.Add(g); }
		internal static void RegisterBehaviour(MonoBehaviour mb) {
			if (mb.registered) return;
			mb.registered = true; mb.cb = Callbacks.For(mb.GetType());
			behaviours.Add(mb);
		}
		internal static IEnumerable<GameObject> SceneObjects() { foreach (GameObject g in objects.ToArray()) if (!g.destroyed) yield return g; }
		internal static int RootIndex(Transform t) { int i = 0; foreach (GameObject g in objects) { if (ReferenceEquals(g.transform, t)) return i; if (!g.destroyed && (object)g.transform.par == null) i++; } return -1; }
		internal static IEnumerable<Object> Live(Type type) {
			foreach (GameObject g in SceneObjects()) {
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (Component c in g.comps.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}
		internal static List<Transform> Subtree(Transform root) {
			var l = new List<Transform>();
			void Walk(Transform t) { l.Add(t); foreach (Transform k in t.kids) Walk(k); }
			Walk(root);
			return l;
		}

		// ---- lifecycle ----
		internal static void Activate(GameObject g) { foreach (Component c in g.comps.ToArray()) Refresh(c); }
		internal static void RefreshTree(GameObject g) { foreach (Transform t in Subtree(g.transform)) Activate(t.gameObject); }
		// Brings a script's callbacks in line with its state: Awake once its object is active, OnEnable/OnDisable as it turns on/off.
		internal static void Refresh(Component c) {
			if (!(c is MonoBehaviour mb) || mb.destroyed || mb.go == null || mb.go.asset || buildDepth > 0) return;
			RegisterBehaviour(mb);
			if (!mb.awoken && mb.go.activeInHierarchy) { mb.awoken = true; Call(mb, mb.cb.Awake, null); }
			if (mb.destroyed) return;
			bool active = mb.go.activeInHierarchy, want = mb.awoken && active && mb.enabled;
			if (want != mb.live) { mb.live = want; Call(mb, want ? mb.cb.OnEnable : mb.cb.OnDisable, null); }
			if (!active) StopCoroutines(mb, x => true);
		}

		internal static void QueueDestroy(Object o, float t) {
			if (Object.Dead(o)) return;
			if (t > 0) doomedLater.Add(new KeyValuePair<Object, float>(o, Time.time + t));
			else if (!o.destroyQueued) { o.destroyQueued = true; doomed.Add(o); }
		}
		static void FlushDestroys() {
			for (int n = 0; doomed.Count > 0 && n < 100; n++) { Object[] batch = doomed.ToArray(); doomed.Clear(); foreach (Object o in batch) DestroyNow(o); }
		}
		internal static void DestroyNow(Object o) {
			if (Object.Dead(o)) return;
			if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			if (o is GameObject g) {
				List<Transform> tree = Subtree(g.transform);
				foreach (Transform t in tree) foreach (Component c in t.gameObject.comps.ToArray()) Disable(c);
				foreach (Transform t in tree) foreach (Component c in t.gameObject.comps.ToArray()) Finish(c);
				if ((object)g.transform.par != null) g.transform.par.kids.Remove(g.transform);
				g.transform.par = null;
				foreach (Transform t in tree) { foreach (Component c in t.gameObject.comps) c.destroyed = true; t.gameObject.destroyed = true; }
			} else if (o is Component c) {
				Disable(c); Finish(c);
				c.destroyed = true;
				c.go?.comps.Remove(c);
			} else o.destroyed = true;
		}
		static void Disable(Component c) { if (c is MonoBehaviour mb && mb.live && !mb.destroyed) { mb.live = false; Call(mb, mb.cb.OnDisable, null); } }
		static void Finish(Component c) {
			if (!(c is MonoBehaviour mb) || mb.destroyed) return;
			StopCoroutines(mb, x => true);
			CancelInvoke(mb, null);
			if (mb.awoken) Call(mb, mb.cb.OnDestroy, null);
			mb.awoken = false;
		}

		internal static void LoadLevel(int id) { if (inFrame) pendingLoad = id; else LoadNow(id); }
		static void LoadNow(int id) {
			// The current scene's roots are destroyed and loadedLevel is set before the builder
			// lookup, so an id with no entry in Scenes still empties the scene and only logs;
			// Unity instead reports an error for a level that is not in the build and keeps the
			// current scene.
			foreach (GameObject g in objects.ToArray()) if (!g.destroyed && !g.asset && (object)g.transform.par == null && !g.dontDestroy) DestroyNow(g);
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			Application.loadedLevel = id;
			if (Scenes.TryGetValue(id, out Action b)) Build(b);
			else Debug.Log("Scene " + id + " has no builder yet");
		}

		// ---- script calls ----
		internal sealed class Callbacks {
			/// <summary>
			/// Only these nine messages are looked up, so Step has no FixedUpdate or OnGUI pass,
			/// both of which Unity's player loop calls; a script's FixedUpdate or OnGUI gets no
			/// call from Step in this stub.
			/// </summary>
			public MethodInfo Awake, Start, Update, LateUpdate, OnEnable, OnDisable, OnDestroy, OnApplicationPause, OnApplicationFocus;
			static readonly Dictionary<Type, Callbacks> cache = new Dictionary<Type, Callbacks>();
			public static Callbacks For(Type t) {
				lock (cache) {
					if (cache.TryGetValue(t, out Callbacks c)) return c;
					c = new Callbacks {
						Awake = Find(t, "Awake", 0), Start = Find(t, "Start", 0), Update = Find(t, "Update", 0), LateUpdate = Find(t, "LateUpdate", 0),
						OnEnable = Find(t, "OnEnable", 0), OnDisable = Find(t, "OnDisable", 0), OnDestroy = Find(t, "OnDestroy", 0),
						OnApplicationPause = Find(t, "OnApplicationPause", 1), OnApplicationFocus = Find(t, "OnApplicationFocus", 1)
					};
					return cache[t] = c;
				}
			}
			static MethodInfo Find(Type type, string name, int args) {
				foreach (MethodInfo m in Methods(type, name)) if (m.GetParameters().Length == args) return m;
				return null;
			}
		}
		static readonly Dictionary<(Type, string), List<MethodInfo>> methodCache = new Dictionary<(Type, string), List<MethodInfo>>();
		// Instance methods called `name` at any access level, most derived first, up to MonoBehaviour.
		internal static List<MethodInfo> Methods(Type type, string name) {
			lock (methodCache) {
				if (methodCache.TryGetValue((type, name), out List<MethodInfo> l)) return l;
				l = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && !m.IsGenericMethodDefinition) l.Add(m);
				return methodCache[(type, name)] = l;
			}
		}
		internal static object Call(object target, MethodInfo m, object[] args) {
			if (m == null) return null;
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}
		internal static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
		// Calls mb's method `name` with `value` (or with no argument); found = a method of that name exists.
		internal static object CallByName(MonoBehaviour mb, string name, object value, out bool found) {
			MethodInfo zero = null, one = null;
			foreach (MethodInfo m in Methods(mb.GetType(), name)) {
				ParameterInfo[] p = m.GetParameters();
				if (p.Length == 0 && zero == null) zero = m;
				else if (p.Length == 1 && one == null && (value == null || p[0].ParameterType.IsInstanceOfType(value))) one = m;
			}
			found = zero != null || one != null;
			if (one != null && (value != null || zero == null)) {
				Type pt = one.GetParameters()[0].ParameterType;
				return Call(mb, one, new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) });
			}
			return Call(mb, zero, null);
		}
		internal static bool SendTo(MonoBehaviour mb, string name, object value) {
			object r = CallByName(mb, name, value, out bool found);
			if (r is IEnumerator e && !mb.destroyed) StartCoroutine(mb, e, name);
			return found;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName) {
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (mb.destroyed || mb.go == null || !mb.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = mb, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Resume(c);
			return c;
		}
		static bool Ready(Coroutine c) {
			object w = c.wait;
			if (c.frame >= Time.frameCount) return false;
			if (w is WaitForSeconds s) return Time.time >= c.until;
			if (w is WWW www) return www.isDone;
			if (w is Coroutine || w is WaitForEndOfFrame) return false;
			return true;
		}
		static void Resume(Coroutine c) {
			if (c.done) return;
			MonoBehaviour mb = c.owner;
			if (mb.destroyed || !mb.go.activeInHierarchy) { End(c, false); return; }
			bool more;
			try { more = c.routine.MoveNext(); } catch (Exception e) { Debug.LogException(e); End(c, false); return; }
			if (!more) { End(c, true); return; }
			object y = c.routine.Current;
			c.wait = y; c.frame = Time.frameCount; c.serial = ++yieldSerial;
			if (y is WaitForSeconds s) c.until = Time.time + s.seconds;
			else if (y is IEnumerator nested) {
				Coroutine child = StartCoroutine(mb, nested, null);
				c.wait = child;
				if (child == null || child.done) c.wait = null; else child.waiters.Add(c);
			} else if (y is Coroutine other) {
				if (other.done) c.wait = null; else other.waiters.Add(c);
			}
		}
		static void End(Coroutine c, bool completed) {
			c.done = true;
			coroutines.Remove(c);
			if (completed) foreach (Coroutine w in c.waiters.ToArray()) if (!w.done && ReferenceEquals(w.wait, c)) Resume(w);
			c.waiters.Clear();
		}
		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which) {
			foreach (Coroutine c in coroutines.ToArray()) if (ReferenceEquals(c.owner, mb) && which(c)) { c.done = true; coroutines.Remove(c); }
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate) {
			if (Methods(mb.GetType(), name).Count == 0) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return; }
			timers.Add(new Timer { mb = mb, name = name, due = Time.time + Math.Max(0, time), rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string name) { foreach (Timer t in timers) if (ReferenceEquals(t.mb, mb) && (name == null || t.name == name)) t.dead = true; timers.RemoveAll(t => t.dead); }
		internal static bool IsInvoking(MonoBehaviour mb, string name) { foreach (Timer t in timers) if (!t.dead && ReferenceEquals(t.mb, mb) && (name == null || t.name == name)) return true; return false; }
		static void RunTimers() {
			foreach (Timer t in timers.ToArray()) {
				for (int n = 0; !t.dead && Time.time >= t.due && n < 1000; n++) {
					if (t.mb.destroyed) { t.dead = true; break; }
					if (t.rate < 0) t.dead = true; else t.due += t.rate;
					CallByName(t.mb, t.name, null, out _);
				}
			}
			timers.RemoveAll(t => t.dead);
		}
	}
}
