// Stand-in for NGUI (2.x): UICamera, which sends OnPress/OnDrag/OnClick to the topmost collider under a touch.
// Screen and world coordinates are the same here; Click/Touch/Drag are the stand-in's entry points for input.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour {
	public enum ClickNotification { None, Always, BasedOnDelta }
	public class MouseOrTouch {
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public Camera pressedCam;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
		public float clickTime = 0f;
		public ClickNotification clickNotification = ClickNotification.Always;
		public bool touchBegan = true;
		public bool pressStarted = false;
		public bool dragStarted = false;
	}

	public static List<UICamera> list = new List<UICamera>();
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static Camera currentCamera;
	public static UICamera current;
	public static int currentTouchID = -1;
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static GameObject hoveredObject;
	public static GameObject selectedObject;
	public static GameObject genericEventHandler;
	public static GameObject fallThrough;
	public static bool inputHasFocus = false;
	// Stand-in only: movement (in world units, = screen here) past which a release is no longer a click,
	// NGUI's touchClickThreshold of 40 pixels at a typical 2/1000 UIRoot scale.
	public static float clickThreshold = 0.08f;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }
	public static Camera mainCamera { get { UICamera c = eventHandler; return c != null ? c.cachedCamera : null; } }
	public static UICamera eventHandler {
		get { foreach (UICamera c in list) if (c != null && c.enabled && c.gameObject.activeInHierarchy) return c; return null; }
	}

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	void OnDisable() { list.Remove(this); }

	// NGUI's Notify: a message by name, no receiver required, copied to the generic event handler.
	public static void Notify(GameObject go, string funcName, object obj) {
		if (go == null) return;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		if (genericEventHandler != null && genericEventHandler != go) genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	// Stand-in only: the topmost active, enabled collider whose world bounds contain (x, y): highest panel depth,
	// then highest widget depth, then nearest (smallest z).
	public static GameObject Raycast(Vector3 point) {
		GameObject best = null;
		int bestPanel = 0, bestWidget = 0;
		float bestZ = 0f;
		foreach (Collider c in Object.FindObjectsOfType<Collider>()) {
			if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
			Bounds b = c.bounds;
			if (point.x < b.min.x || point.x > b.max.x || point.y < b.min.y || point.y > b.max.y) continue;
			GameObject go = c.gameObject;
			int pd = PanelDepth(go), wd = WidgetDepth(go);
			float z = b.center.z;
			if (best == null || pd > bestPanel || pd == bestPanel && (wd > bestWidget || wd == bestWidget && z < bestZ)) {
				best = go; bestPanel = pd; bestWidget = wd; bestZ = z;
			}
		}
		return best;
	}

	static int PanelDepth(GameObject go) {
		UIPanel p = NGUITools.FindInParents<UIPanel>(go);
		return p != null ? p.depth : 0;
	}

	// The widget on the object, else the lowest among its children (as NGUI), else the nearest above it.
	static int WidgetDepth(GameObject go) {
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null) return w.depth;
		UIWidget[] ws = go.GetComponentsInChildren<UIWidget>();
		if (ws.Length > 0) {
			int d = int.MaxValue;
			foreach (UIWidget x in ws) d = Mathf.Min(d, x.depth);
			return d;
		}
		w = NGUITools.FindInParents<UIWidget>(go);
		return w != null ? w.depth : int.MinValue;
	}

	static void Begin(Vector3 world) {
		current = eventHandler;
		currentCamera = current != null ? current.cachedCamera : Camera.main;
		if (currentCamera == null && Camera.allCameras.Length > 0) currentCamera = Camera.allCameras[0];
		currentTouchID = -1;
		currentTouch = new MouseOrTouch();
		currentTouch.pos = currentTouch.lastPos = new Vector2(world.x, world.y);
		currentTouch.pressedCam = currentCamera;
		currentTouch.clickTime = Time.time;
		lastTouchPosition = currentTouch.pos;
	}

	static void Press(GameObject go) {
		currentTouch.current = go;
		currentTouch.pressed = go;
		currentTouch.pressStarted = true;
		currentTouch.clickNotification = ClickNotification.BasedOnDelta;
		if (go != null) selectedObject = go;
		Notify(go, "OnPress", true);
	}

	static void Move(Vector2 pos) {
		currentTouch.lastPos = currentTouch.pos;
		currentTouch.delta = pos - currentTouch.pos;
		currentTouch.pos = pos;
		currentTouch.totalDelta += currentTouch.delta;
		lastTouchPosition = pos;
		currentTouch.current = Raycast(pos);
		if (currentTouch.totalDelta.magnitude > clickThreshold) currentTouch.clickNotification = ClickNotification.None;
	}

	static void Release() {
		GameObject go = currentTouch.pressed;
		currentTouch.pressStarted = false;
		Notify(go, "OnPress", false);
		if (currentTouch.clickNotification != ClickNotification.None) Notify(go, "OnClick", null);
		else if (currentTouch.current != go) Notify(currentTouch.current, "OnDrop", currentTouch.dragged);
		currentTouch.delta = Vector2.zero;
		currentTouch.pressed = null;
		currentTouch.dragged = null;
	}

	static bool Clickable(GameObject go) {
		if (go == null || !go.activeInHierarchy) return false;
		Collider c = go.GetComponent<Collider>();
		if (c != null && !c.enabled) return false;
		UIButton b = go.GetComponent<UIButton>();
		return b == null || b.isEnabled;
	}

	// Stand-in only: a tap on go (OnPress(true), OnPress(false), OnClick), ignored if go is inactive or its collider off.
	public static bool Click(GameObject go) {
		if (!Clickable(go)) return false;
		Begin(go.transform.position);
		Press(go);
		Release();
		return true;
	}

	// Stand-in only: a tap at a world point on the topmost collider there; returns what was hit, or null.
	public static GameObject Touch(Vector3 worldPoint) {
		GameObject go = Raycast(worldPoint);
		if (go == null) go = fallThrough;
		Begin(worldPoint);
		if (go == null) return null;
		Press(go);
		Release();
		return go;
	}

	// Stand-in only: press at `from`, one frame (Loop.Step(1/30)) and one OnDrag(delta) per step to `to`, then release there.
	// OnDrag and OnPress(false) go to the pressed object; OnClick only if the touch stayed within clickThreshold.
	public static GameObject Drag(Vector3 from, Vector3 to, int steps = 10) {
		GameObject go = Raycast(from);
		if (go == null) go = fallThrough;
		Begin(from);
		Press(go);
		if (steps < 1) steps = 1;
		Vector2 a = new Vector2(from.x, from.y), b = new Vector2(to.x, to.y);
		for (int i = 1; i <= steps; i++) {
			Loop.Step(1f / 30f);
			Move(Vector2.Lerp(a, b, (float)i / steps));
			if (currentTouch.pressed != null && currentTouch.delta != Vector2.zero) {
				currentTouch.dragged = currentTouch.pressed;
				currentTouch.dragStarted = true;
				Notify(currentTouch.pressed, "OnDrag", currentTouch.delta);
			}
		}
		Release();
		return go;
	}
}
