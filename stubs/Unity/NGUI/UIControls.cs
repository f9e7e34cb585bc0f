// Stand-in for NGUI (2.x): UIButton, UIButtonMessage, UIInput, UISlider, UIPopupList, UIGrid, UIDraggablePanel, NGUITools.
using System.Collections.Generic;
using UnityEngine;

// Enabled while its collider is; when off, it takes no input and tints its target with disabledColor.
public class UIButton : MonoBehaviour {
	public GameObject tweenTarget;
	/// <summary>
	/// hover and pressed are never applied in this stub; NGUI's button shifts its target to these
	/// colours while it is hovered or pressed.
	/// </summary>
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed = Color.grey;
	public Color disabledColor = Color.grey;
	Color mDefault;
	bool mHasDefault;
	UIWidget Target() { GameObject t = tweenTarget != null ? tweenTarget : gameObject; return t.GetComponentInChildren<UIWidget>(); }
	public Color defaultColor {
		get { if (!mHasDefault) { UIWidget w = Target(); mDefault = w != null ? w.color : Color.white; mHasDefault = true; } return mDefault; }
		set { mDefault = value; mHasDefault = true; }
	}
	public bool isEnabled {
		get { Collider c = GetComponent<Collider>(); return c != null && c.enabled; }
		set {
			Collider c = GetComponent<Collider>();
			if (c == null || c.enabled == value) return;
			Color d = defaultColor;
			c.enabled = value;
			UIWidget w = Target();
			if (w != null) w.color = value ? d : disabledColor;
		}
	}
}

// Sends functionName to target (itself if none) when its trigger happens, as NGUI.
public class UIButtonMessage : MonoBehaviour {
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }
	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;
	void OnHover(bool isOver) { if (enabled && (isOver && trigger == Trigger.OnMouseOver || !isOver && trigger == Trigger.OnMouseOut)) Send(); }
	void OnPress(bool isPressed) { if (enabled && (isPressed && trigger == Trigger.OnPress || !isPressed && trigger == Trigger.OnRelease)) Send(); }
	void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }
	void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }
	void Send() {
		if (string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		if (includeChildren) {
			foreach (Transform t in target.GetComponentsInChildren<Transform>()) t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		} else target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

// A text field: text shows on its label (default text when empty); Submit() is what the return key does.
public class UIInput : MonoBehaviour {
	public delegate void OnSubmit(string inputString);
	public static UIInput current;
	public UILabel label;
	public int maxChars = 0;
	public bool isPassword = false;
	public bool useLabelTextAtStart = false;
	public Color activeColor = Color.white;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	public OnSubmit onSubmit;
	public bool selected;
	string mText = "", mDefaultText = "";
	Color mDefaultColor = Color.white;
	bool mDoInit = true;
	void Init() {
		mDoInit = false;
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (label != null) {
			if (useLabelTextAtStart) mText = label.text;
			mDefaultText = label.text;
			mDefaultColor = label.color;
		}
	}
	public string defaultText { get { if (mDoInit) Init(); return mDefaultText; } set { if (mDoInit) Init(); mDefaultText = value; text = mText; } }
	public string text {
		get { if (mDoInit) Init(); return mText; }
		set {
			if (mDoInit) Init();
			mText = value ?? "";
			if (maxChars > 0 && mText.Length > maxChars) mText = mText.Substring(0, maxChars);
			if (label != null) {
				string shown = string.IsNullOrEmpty(mText) ? mDefaultText : isPassword ? new string('*', mText.Length) : mText;
				label.supportEncoding = false;
				label.text = shown;
				label.color = selected || shown != mDefaultText ? activeColor : mDefaultColor;
			}
		}
	}
	public string value { get { return text; } set { text = value; } }
	void Start() { if (mDoInit) Init(); }
	// Stand-in only (NGUI does this on the return key): onSubmit, then functionName(text) to eventReceiver or itself.
	public void Submit() {
		current = this;
		if (onSubmit != null) onSubmit(text);
		GameObject r = eventReceiver != null ? eventReceiver : gameObject;
		r.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
		current = null;
		selected = false;
	}
}

// A 0..1 value; a change is sent as functionName(value) to eventReceiver and to onValueChange, and scales the foreground.
// A press or drag on its collider sets the value from where the touch is along the collider, left to right.
public class UISlider : MonoBehaviour {
	public delegate void OnValueChange(float val);
	public static UISlider current;
	/// <summary>
	/// There is no thumb or direction here: only the foreground's x scale follows the value,
	/// whereas NGUI also moves a thumb and can run vertically.
	/// </summary>
	public Transform foreground;
	public Vector2 fullSize = Vector2.zero;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public OnValueChange onValueChange;
	public int numberOfSteps = 0;
	[SerializeField] float rawValue = 1f;
	public float sliderValue {
		get { float v = rawValue; if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1); return v; }
		set { Set(value, false); }
	}
	void Start() { Set(rawValue, true); }
	void OnPress(bool pressed) { if (enabled && pressed) UpdateDrag(); }
	void OnDrag(Vector2 delta) { if (enabled) UpdateDrag(); }
	void UpdateDrag() {
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
		Vector3 cursor = transform.InverseTransformPoint(UICamera.currentTouch.pos);
		Set((cursor.x - box.center.x) / box.size.x + 0.5f, false);
	}
	void Set(float input, bool force) {
		float val = Mathf.Clamp01(input);
		if (!force && rawValue == val) return;
		rawValue = val;
		float step = sliderValue;
		if (foreground != null && fullSize.x > 0f) foreground.localScale = new Vector3(fullSize.x * step, fullSize.y, 1f);
		current = this;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, step, SendMessageOptions.DontRequireReceiver);
		if (onValueChange != null) onValueChange(step);
		current = null;
	}
}

// A choice among items; a new selection goes to textLabel, onSelectionChange and functionName(selection) on eventReceiver.
public class UIPopupList : MonoBehaviour {
	public delegate void OnSelectionChange(string item);
	public static UIPopupList current;
	public List<string> items = new List<string>();
	public UILabel textLabel;
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	public OnSelectionChange onSelectionChange;
	[SerializeField] string mSelectedItem;
	/// <summary>
	/// No list pops up in this stub: a click does nothing, and an item is chosen only by setting
	/// selection, whereas NGUI opens the item list on a click.
	/// </summary>
	public string selection {
		get { return mSelectedItem; }
		set {
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (textLabel != null) textLabel.text = value;
			current = this;
			if (onSelectionChange != null) onSelectionChange(value);
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
			current = null;
		}
	}
}

// Lays its children out in cells of cellWidth x cellHeight, rightwards then down (Horizontal) or down then right.
public class UIGrid : MonoBehaviour {
	public enum Arrangement { Horizontal, Vertical }
	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;
	bool mStarted = false;
	void Start() { mStarted = true; Reposition(); }
	void Update() { if (repositionNow) { repositionNow = false; Reposition(); } }
	public void Reposition() {
		if (!mStarted) { repositionNow = true; return; }
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) {
			Transform t = transform.GetChild(i);
			if (t != null && (!hideInactive || t.gameObject.activeSelf)) list.Add(t);
		}
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		int x = 0, y = 0;
		foreach (Transform t in list) {
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null) drag.UpdateScrollbars(true);
	}
}

// A scrolled panel (NGUI 2.x): the object moves while its UIPanel's clipRange (the view, in the panel's own space)
// moves the other way, so the view stays put over the contents. Drags come from UIDragPanelContents on the contents.
public class UIDraggablePanel : MonoBehaviour {
	public delegate void OnDragFinished();
	public Vector3 scale = Vector3.one;
	public bool restrictWithinPanel = true;
	public Vector2 relativePositionOnReset = Vector2.zero;
	public OnDragFinished onDragFinished;
	public UIPanel panel { get { UIPanel p = GetComponent<UIPanel>(); return p != null ? p : gameObject.AddComponent<UIPanel>(); } }
	// The contents' widgets, in the panel's space.
	public Bounds bounds {
		get {
			bool any = false;
			Bounds b = new Bounds();
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>()) {
				Vector2 o = w.pivotOffset, rs = w.relativeSize;
				for (int i = 0; i < 4; i++) {
					Vector3 c = transform.InverseTransformPoint(w.transform.TransformPoint(new Vector3(((i & 1) - o.x) * rs.x, ((i >> 1) - 1f + o.y) * rs.y, 0f)));
					if (!any) { b = new Bounds(c, Vector3.zero); any = true; } else b.Encapsulate(c);
				}
			}
			return b;
		}
	}
	public void MoveRelative(Vector3 relative) {
		transform.localPosition += relative;
		UIPanel p = panel;
		Vector4 cr = p.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		p.clipRange = cr;
	}
	// Shows the fraction (x from left, y from top) of the scrollable range.
	public void SetDragAmount(float x, float y, bool updateScrollbars) {
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		UIPanel p = panel;
		Vector4 cr = p.clipRange;
		float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
		float ox = Mathf.Lerp(b.min.x + hx, b.max.x - hx, x), oy = Mathf.Lerp(b.max.y - hy, b.min.y + hy, y);
		if (!updateScrollbars) {
			Vector3 pos = transform.localPosition;
			if (scale.x != 0f) pos.x += cr.x - ox;
			if (scale.y != 0f) pos.y += cr.y - oy;
			transform.localPosition = pos;
		}
		if (scale.x != 0f) cr.x = ox;
		if (scale.y != 0f) cr.y = oy;
		p.clipRange = cr;
	}
	public void ResetPosition() { SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, false); }
	/// <summary>
	/// Empty in this stub; NGUI recalculates the bounds when asked to and moves any attached
	/// scrollbars to match the view.
	/// </summary>
	public void UpdateScrollbars(bool recalculateBounds) { }
	// Moves the contents back inside the view where they overhang it.
	public void RestrictWithinBounds(bool instant) {
		Bounds b = bounds;
		Vector4 cr = panel.clipRange;
		float dx = Overhang(b.min.x, b.max.x, cr.x - cr.z * 0.5f, cr.x + cr.z * 0.5f, false);
		float dy = Overhang(b.min.y, b.max.y, cr.y - cr.w * 0.5f, cr.y + cr.w * 0.5f, true);
		// instant is ignored here and the contents always jump back at once; NGUI springs them
		// back over time when it is false.
		if (dx != 0f || dy != 0f) MoveRelative(new Vector3(scale.x != 0f ? dx : 0f, scale.y != 0f ? dy : 0f, 0f));
	}
	static float Overhang(float min, float max, float vmin, float vmax, bool top) {
		if (max - min < vmax - vmin) return top ? vmax - max : vmin - min;
		if (min > vmin) return vmin - min;
		if (max < vmax) return vmax - max;
		return 0f;
	}
	// World-space drag delta, moved in the parent's space along the allowed axes.
	public void Drag(Vector2 delta) {
		// No momentum is kept: the contents stop where the drag leaves them, whereas NGUI lets
		// them coast and slow down after release.
		Transform par = transform.parent;
		Vector3 d = new Vector3(delta.x, delta.y, 0f);
		if (par != null) d = par.InverseTransformPoint(transform.position + d) - par.InverseTransformPoint(transform.position);
		MoveRelative(Vector3.Scale(d, scale));
	}
	public void Press(bool pressed) {
		if (pressed) return;
		if (restrictWithinPanel) RestrictWithinBounds(true);
		if (onDragFinished != null) onDragFinished();
	}
}

// On the draggable contents: passes presses and drags to the panel.
public class UIDragPanelContents : MonoBehaviour {
	public UIDraggablePanel draggablePanel;
	UIDraggablePanel Panel() { if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject); return draggablePanel; }
	void OnPress(bool pressed) { if (enabled && Panel() != null) draggablePanel.Press(pressed); }
	void OnDrag(Vector2 delta) { if (enabled && Panel() != null) draggablePanel.Drag(delta); }
}

public static class NGUITools {
	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
	public static void SetActiveSelf(GameObject go, bool state) { if (go != null && go.activeSelf != state) go.SetActive(state); }
	public static T FindInParents<T>(GameObject go) where T : Component {
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent) {
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}
	public static GameObject AddChild(GameObject parent) {
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}
	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null) { go.name = prefab.name; Attach(parent, go); }
		return go;
	}
	public static T AddChild<T>(GameObject parent) where T : Component {
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}
	static void Attach(GameObject parent, GameObject go) {
		if (parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}
	public static void Destroy(Object obj) {
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}
	public static void DestroyImmediate(Object obj) { if (obj != null) Object.DestroyImmediate(obj); }
	public static string GetHierarchy(GameObject go) {
		string s = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent) s = t.name + "/" + s;
		return s;
	}
}
