// Stand-in for NGUI (2.x): UITweener and the tweens TweenAlpha, TweenColor, TweenPosition, TweenScale, driven by Update.
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
	public delegate void OnFinished(UITweener tween);
	public static UITweener current;
	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public bool steeperCurves = false;
	public int tweenGroup = 0;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;
	bool mStarted = false;
	float mStartTime = 0f;
	float mDuration = 0f;
	float mAmountPerDelta = 1000f;
	float mFactor = 0f;

	public float amountPerDelta {
		get {
			if (mDuration != duration) {
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}
	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }
	public Direction direction { get { return mAmountPerDelta < 0f ? Direction.Reverse : Direction.Forward; } }

	protected virtual void Update() {
		// Always uses scaled game time for both the step and the delay, since ignoreTimeScale is
		// read nowhere here, so a tween stalls when Time.timeScale is 0. NGUI instead uses real
		// time when ignoreTimeScale is set, which is the default.
		float delta = Time.deltaTime, time = Time.time;
		if (!mStarted) { mStarted = true; mStartTime = time + delay; }
		if (time < mStartTime) return;
		mFactor += amountPerDelta * delta;
		if (style == Style.Loop) {
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		} else if (style == Style.PingPong) {
			if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.Floor(mFactor)); mAmountPerDelta = -mAmountPerDelta; }
			else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= Mathf.Floor(mFactor); mAmountPerDelta = -mAmountPerDelta; }
		}
		if (style == Style.Once && (mFactor > 1f || mFactor < 0f)) {
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			current = this;
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			current = null;
			// Disable unless a callback restarted it.
			if (mFactor == 1f && mAmountPerDelta > 0f || mFactor == 0f && mAmountPerDelta < 0f) enabled = false;
		} else Sample(mFactor, false);
	}

	protected virtual void OnDisable() { mStarted = false; }

	public void Sample(float factor, bool isFinished) {
		float val = Mathf.Clamp01(factor);
		switch (method) {
		case Method.EaseIn: val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val)); if (steeperCurves) val *= val; break;
		case Method.EaseOut: val = Mathf.Sin(0.5f * Mathf.PI * val); if (steeperCurves) { val = 1f - val; val = 1f - val * val; } break;
		case Method.EaseInOut:
			const float pi2 = Mathf.PI * 2f;
			val = val - Mathf.Sin(val * pi2) / pi2;
			if (steeperCurves) { val = val * 2f - 1f; float sign = Mathf.Sign(val); val = 1f - Mathf.Abs(val); val = 1f - val * val; val = sign * val * 0.5f + 0.5f; }
			break;
		case Method.BounceIn: val = BounceLogic(val); break;
		case Method.BounceOut: val = 1f - BounceLogic(1f - val); break;
		}
		OnUpdate(val, isFinished);
	}

	static float BounceLogic(float val) {
		if (val < 0.363636f) val = 7.5685f * val * val;
		else if (val < 0.727272f) val = 7.5625f * (val -= 0.545454f) * val + 0.75f;
		else if (val < 0.90909f) val = 7.5625f * (val -= 0.818181f) * val + 0.9375f;
		else val = 7.5625f * (val -= 0.9545454f) * val + 0.984375f;
		return val;
	}

	// Plays from the current factor towards 1 (forward) or 0.
	public void Play(bool forward) {
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
	}
	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }
	// Back to the start of the current direction, and samples it.
	public void Reset() {
		mStarted = false;
		mFactor = mAmountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}
	public void ResetToBeginning() { Reset(); }
	public void Toggle() {
		if (mFactor > 0f) mAmountPerDelta = -amountPerDelta; else mAmountPerDelta = Mathf.Abs(amountPerDelta);
		enabled = true;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public static T Begin<T>(GameObject go, float duration) where T : UITweener {
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.mAmountPerDelta);
		comp.style = Style.Once;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished = null;
		comp.enabled = true;
		return comp;
	}
	protected static T Finish<T>(T comp, float duration) where T : UITweener {
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

// Fades the UIPanel on the object, else the first UIWidget in it or its children.
public class TweenAlpha : UITweener {
	public float from = 1f;
	public float to = 1f;
	UIWidget mWidget;
	UIPanel mPanel;
	void Find() {
		if (mWidget != null || mPanel != null) return;
		mPanel = GetComponent<UIPanel>();
		if (mPanel == null) mWidget = GetComponentInChildren<UIWidget>();
	}
	public float alpha {
		get { Find(); return mWidget != null ? mWidget.alpha : mPanel != null ? mPanel.alpha : 0f; }
		set { Find(); if (mWidget != null) mWidget.alpha = value; else if (mPanel != null) mPanel.alpha = value; }
	}
	protected override void OnUpdate(float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }
	public static TweenAlpha Begin(GameObject go, float duration, float alpha) {
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		return Finish(comp, duration);
	}
}

// Colors the first UIWidget in the object or its children, else the renderer's material.
public class TweenColor : UITweener {
	public Color from = Color.white;
	public Color to = Color.white;
	UIWidget mWidget;
	Renderer mRenderer;
	void Find() {
		if (mWidget != null || mRenderer != null) return;
		mWidget = GetComponentInChildren<UIWidget>();
		if (mWidget == null) mRenderer = GetComponent<Renderer>();
	}
	public Color color {
		get { Find(); return mWidget != null ? mWidget.color : mRenderer != null ? mRenderer.material.color : Color.black; }
		set { Find(); if (mWidget != null) mWidget.color = value; else if (mRenderer != null) mRenderer.material.color = value; }
	}
	protected override void OnUpdate(float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }
	public static TweenColor Begin(GameObject go, float duration, Color color) {
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		return Finish(comp, duration);
	}
}

// Moves transform.localPosition.
public class TweenPosition : UITweener {
	public Vector3 from;
	public Vector3 to;
	public Vector3 position { get { return transform.localPosition; } set { transform.localPosition = value; } }
	protected override void OnUpdate(float factor, bool isFinished) { position = from * (1f - factor) + to * factor; }
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) {
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		return Finish(comp, duration);
	}
}

// Scales transform.localScale.
public class TweenScale : UITweener {
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }
	protected override void OnUpdate(float factor, bool isFinished) { scale = from * (1f - factor) + to * factor; }
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale) {
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.scale;
		comp.to = scale;
		return Finish(comp, duration);
	}
}
