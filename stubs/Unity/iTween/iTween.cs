// Stand-in for iTween: MoveTo/MoveBy/ScaleTo/RotateTo/FadeTo/Stop/Hash; each tween is an iTween component on the target, advanced by its Update.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType {
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart,
		easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, bounce, easeInBounce, easeOutBounce, easeInOutBounce,
		easeInBack, easeOutBack, easeInOutBack, elastic, easeInElastic, easeOutElastic, easeInOutElastic, punch
	}
	public enum LoopType { none, loop, pingPong }
	public static class Defaults {
		public static float time = 1f;
		public static float delay = 0f;
		public static EaseType easeType = EaseType.easeOutExpo;
		public static LoopType loopType = LoopType.none;
	}

	public string id, type, method;
	public float time, delay;
	public EaseType easeType;
	public LoopType loopType;
	public bool isRunning, isPaused;
	public string _name;
	Hashtable args;
	float runningTime, percentage, delayLeft;
	bool started, disposed, isLocal, reverse;
	Vector3 from, to;
	List<Renderer> renderers;
	List<Color> colorsFrom;

	// Pairs of key, value; keys are matched without regard to case.
	public static Hashtable Hash(params object[] args) {
		if (args.Length % 2 != 0) { Debug.LogError("Tween Error: Hash requires an even number of arguments!"); return null; }
		Hashtable h = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2) h.Add(args[i], args[i + 1]);
		return h;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
	public static void MoveBy(GameObject target, Vector3 amount, float time) { MoveBy(target, Hash("amount", amount, "time", time)); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
	public static void RotateTo(GameObject target, Vector3 rotation, float time) { RotateTo(target, Hash("rotation", rotation, "time", time)); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
	public static void FadeTo(GameObject target, float alpha, float time) { FadeTo(target, Hash("alpha", alpha, "time", time)); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, "color", "fade"); }

	// Ends every tween on the target at once, without callbacks.
	public static void Stop(GameObject target) {
		// A null target returns quietly here, unlike iTween, which calls GetComponents on it and
		// throws.
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>()) t.Dispose();
	}
	public static void Stop(GameObject target, bool includechildren) {
		Stop(target);
		if (includechildren && target != null) foreach (Transform c in target.transform) Stop(c.gameObject, true);
	}
	public static void Stop(GameObject target, string type) {
		if (target == null) return;
		// A tween matches when type plus method, or type alone, equals the given text, ignoring
		// case. iTween instead cuts type plus method to the given text's length and compares that
		// prefix. So for a move tween, "mo" stops it in iTween but not here.
		foreach (iTween t in target.GetComponents<iTween>()) if (string.Equals(t.type + t.method, type, StringComparison.OrdinalIgnoreCase) || string.Equals(t.type, type, StringComparison.OrdinalIgnoreCase)) t.Dispose();
	}
	public static int Count(GameObject target) {
		int n = 0;
		// Disposed tweens are left out, unlike iTween, which returns the length of GetComponents
		// and so still counts a stopped tween until Unity's deferred Destroy takes effect.
		if (target != null) foreach (iTween t in target.GetComponents<iTween>()) if (!t.disposed) n++;
		return n;
	}

	static void Launch(GameObject target, Hashtable args, string type, string method) {
		if (target == null || args == null) return;
		Hashtable h = new Hashtable();
		foreach (DictionaryEntry e in args) {
			object v = e.Value;
			if (v is int || v is double || v is long) v = Convert.ToSingle(v);
			h[e.Key.ToString().ToLowerInvariant()] = v;
		}
		h["type"] = type;
		h["method"] = method;
		target.AddComponent<iTween>().Init(h);
	}

	void Init(Hashtable h) {
		args = h;
		type = (string)h["type"];
		method = (string)h["method"];
		id = h.Contains("id") ? (string)h["id"] : Guid.NewGuid().ToString();
		_name = h["name"] as string;
		time = h.Contains("time") ? F(h["time"]) : Defaults.time;
		delay = h.Contains("delay") ? F(h["delay"]) : Defaults.delay;
		delayLeft = delay;
		object e = h["easetype"];
		easeType = e is EaseType ? (EaseType)e : e is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)e, true) : Defaults.easeType;
		object l = h["looptype"];
		loopType = l is LoopType ? (LoopType)l : l is string ? (LoopType)Enum.Parse(typeof(LoopType), (string)l, true) : Defaults.loopType;
		isLocal = h.Contains("islocal") && (bool)h["islocal"];
	}

	static float F(object o) { return Convert.ToSingle(o); }

	void Update() {
		if (disposed || args == null || isPaused) return;
		if (!started) {
			if (delayLeft > 0f) { delayLeft -= Time.deltaTime; return; }
			TweenStart();
			if (disposed) return;
		}
		if (percentage < 1f) {
			Apply();
			CallBack("onupdate");
			runningTime += Time.deltaTime;
			percentage = time > 0f ? runningTime / time : 1f;
		} else TweenComplete();
	}

	void TweenStart() {
		started = true;
		CallBack("onstart");
		if (disposed || !ConflictCheck()) return;
		Targets();
		isRunning = true;
	}

	// A running tween of the same kind gives way to this one; an identical one makes this one go instead.
	bool ConflictCheck() {
		foreach (iTween t in GetComponents<iTween>()) {
			if (t == this || t.disposed || !t.isRunning || t.type != type) continue;
			if (t.method == method && SameArgs(t.args, args)) { Dispose(); return false; }
			t.Dispose();
		}
		return true;
	}

	static bool SameArgs(Hashtable a, Hashtable b) {
		if (a.Count != b.Count) return false;
		foreach (DictionaryEntry e in a) if (!b.Contains(e.Key) || !Equals(b[e.Key], e.Value)) return false;
		return true;
	}

	Vector3 Axes(Vector3 v, string key) {
		if (args.Contains(key)) {
			object o = args[key];
			if (o is Transform) {
				Transform t = (Transform)o;
				v = type == "rotate" ? (isLocal ? t.localEulerAngles : t.eulerAngles) : type == "scale" ? t.localScale : isLocal ? t.localPosition : t.position;
			} else v = o is Vector2 ? (Vector3)(Vector2)o : (Vector3)o;
		}
		if (args.Contains("x")) v.x = F(args["x"]);
		if (args.Contains("y")) v.y = F(args["y"]);
		if (args.Contains("z")) v.z = F(args["z"]);
		return v;
	}

	void Targets() {
		switch (type) {
		case "move":
			from = isLocal ? transform.localPosition : transform.position;
			if (method == "by") to = from + (args.Contains("amount") ? (Vector3)args["amount"] : Vector3.zero) + Axes(Vector3.zero, "");
			else to = Axes(from, "position");
			break;
		case "scale":
			from = transform.localScale;
			to = Axes(from, "scale");
			break;
		case "rotate":
			from = isLocal ? transform.localEulerAngles : transform.eulerAngles;
			to = Axes(from, "rotation");
			to = new Vector3(Clerp(from.x, to.x, 1f), Clerp(from.y, to.y, 1f), Clerp(from.z, to.z, 1f));
			break;
		case "color":
			bool children = !args.Contains("includechildren") || (bool)args["includechildren"];
			renderers = new List<Renderer>(children ? GetComponentsInChildren<Renderer>() : GetComponents<Renderer>());
			colorsFrom = new List<Color>();
			foreach (Renderer r in renderers) colorsFrom.Add(r.material.color);
			float a = args.Contains("alpha") ? F(args["alpha"]) : args.Contains("amount") ? F(args["amount"]) : 0f;
			from = new Vector3(0f, 0f, 0f);
			to = new Vector3(a, 0f, 0f);
			break;
		}
	}

	void Apply() {
		float t = Ease(easeType, reverse ? 1f - percentage : percentage);
		Vector3 v = from + (to - from) * t;
		switch (type) {
		case "move": if (isLocal) transform.localPosition = v; else transform.position = v; break;
		case "scale": transform.localScale = v; break;
		case "rotate": if (isLocal) transform.localEulerAngles = v; else transform.eulerAngles = v; break;
		case "color":
			for (int i = 0; i < renderers.Count; i++) {
				if (renderers[i] == null) continue;
				Color c = colorsFrom[i];
				c.a = c.a + (to.x - c.a) * t;
				renderers[i].material.color = c;
			}
			break;
		}
	}

	void TweenComplete() {
		isRunning = false;
		percentage = 1f;
		Apply();
		if (loopType == LoopType.none) Dispose();
		else {
			runningTime = 0f;
			percentage = 0f;
			if (loopType == LoopType.pingPong) reverse = !reverse;
			isRunning = true;
		}
		CallBack("oncomplete");
	}

	// Sends the named method to <name>target (the tweened object by default) with <name>params.
	void CallBack(string name) {
		if (!args.Contains(name)) return;
		GameObject target = args[name + "target"] as GameObject;
		if (target == null) target = gameObject;
		string m = args[name] as string;
		if (m == null) { Debug.LogError("iTween Error: Callback method references must be passed as a String!"); Dispose(); return; }
		target.SendMessage(m, args[name + "params"], SendMessageOptions.DontRequireReceiver);
	}

	void Dispose() {
		if (disposed) return;
		disposed = true;
		isRunning = false;
		Destroy(this);
	}

	static float Clerp(float start, float end, float value) {
		float half = 180f, diff = (end - start + 360f) % 360f;
		if (diff > half) diff -= 360f;
		return start + diff * value;
	}

	static float Ease(EaseType e, float t) {
		int i = (int)e;
		switch (e) {
		case EaseType.linear: case EaseType.punch: return t;
		case EaseType.spring: t = Mathf.Clamp01(t); return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
		case EaseType.bounce: return 1f - In(7, 1f - t);
		case EaseType.elastic: return 1f - In(9, 1f - t);
		}
		int kind, v;
		if (i < 21) { kind = i / 3; v = i % 3; } else if (i < 30) { kind = 7 + (i - 24) / 3; v = (i - 24) % 3; } else { kind = 9; v = i - 31; }
		if (v == 0) return In(kind, t);
		if (v == 1) return 1f - In(kind, 1f - t);
		return t < 0.5f ? In(kind, 2f * t) * 0.5f : 1f - In(kind, 2f - 2f * t) * 0.5f;
	}

	// Ease-in curves: quad, cubic, quart, quint, sine, expo, circ, bounce, back, elastic.
	static float In(int kind, float t) {
		switch (kind) {
		case 0: return t * t;
		case 1: return t * t * t;
		case 2: return t * t * t * t;
		case 3: return t * t * t * t * t;
		case 4: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
		case 5: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
		case 6: return 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t));
		case 7: return 1f - BounceOut(1f - t);
		case 8: return t * t * (2.70158f * t - 1.70158f);
		default: return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
		}
	}

	static float BounceOut(float t) {
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
