// Stand-in for NGUI (2.x): widgets (UIWidget, UISprite, UILabel, UITexture), UIAtlas, UIPanel, UIRoot, UIAnchor.
using System.Collections.Generic;
using UnityEngine;

// NGUI 2.x widgets take their size from transform.localScale; nothing is drawn, the state is kept.
public abstract class UIWidget : MonoBehaviour {
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mDepth = 0;
	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; mColor = c; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }
	// Alpha as drawn: own alpha times the alpha of every panel above.
	public float finalAlpha {
		get {
			float a = mColor.a;
			for (Transform t = transform; t != null; t = t.parent) { UIPanel p = t.GetComponent<UIPanel>(); if (p != null) a *= p.alpha; }
			return a;
		}
	}
	public virtual Vector2 relativeSize { get { return Vector2.one; } }
	// Where the pivot sits in the widget's unit rectangle: (0,0) top-left ... (1,1) bottom-right.
	public Vector2 pivotOffset { get { int p = (int)mPivot; return new Vector2((p % 3) * 0.5f, (p / 3) * 0.5f); } }
	public virtual Texture mainTexture { get { return null; } set { } }
	// NGUI also snaps the position to whole pixels; the stand-in leaves positions alone (the scene builder picks the units).
	public virtual void MakePixelPerfect() { }
	protected void SetScale(float w, float h) { if (w > 0f && h > 0f) transform.localScale = new Vector3(Mathf.Round(w), Mathf.Round(h), 1f); }
}

public class UISprite : UIWidget {
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
	// The atlas entry for spriteName, following the atlas's replacement chain.
	public UIAtlas.Sprite sprite { get { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; } }
	public override Texture mainTexture { get { UIAtlas a = UIAtlas.Resolve(mAtlas); return a != null ? a.texture : null; } }
	public override void MakePixelPerfect() {
		UIAtlas.Sprite s = sprite;
		if (s != null) SetScale(s.outer.width, s.outer.height); else base.MakePixelPerfect();
	}
}

public class UILabel : UIWidget {
	[SerializeField] string mText = "";
	public int lineWidth = 0;
	public int maxLineCount = 0;
	public bool supportEncoding = true;
	public string text { get { return mText; } set { mText = value ?? ""; } }
	// Printed size in units of the font size (the line height): about half a line height per character.
	public override Vector2 relativeSize {
		get {
			string[] lines = mText.Split('\n');
			int n = 0;
			foreach (string l in lines) n = Mathf.Max(n, StripCodes(l).Length);
			float x = n * 0.5f;
			if (lineWidth > 0 && transform.localScale.x > 0f) x = Mathf.Min(x, lineWidth / transform.localScale.x);
			return new Vector2(x, lines.Length);
		}
	}
	static string StripCodes(string s) {
		var sb = new System.Text.StringBuilder();
		for (int i = 0; i < s.Length; i++) {
			if (s[i] == '[') {
				int e = s.IndexOf(']', i);
				if (e == i + 2 && s[i + 1] == '-' || e == i + 7) { i = e; continue; }
			}
			sb.Append(s[i]);
		}
		return sb.ToString();
	}
}

public class UITexture : UIWidget {
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMat;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	public override Texture mainTexture { get { return mTexture != null ? mTexture : (mMat != null ? mMat.mainTexture : null); } set { mTexture = value; } }
	public Material material { get { return mMat; } set { mMat = value; } }
	public override void MakePixelPerfect() {
		Texture t = mainTexture;
		if (t != null) SetScale(t.width * uvRect.width, t.height * uvRect.height); else base.MakePixelPerfect();
	}
}

// A sprite sheet: the names and pixel rectangles of its sprites; `replacement` redirects every user to another atlas.
public class UIAtlas : MonoBehaviour {
	[System.Serializable]
	public class Sprite {
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
		public float paddingLeft, paddingRight, paddingTop, paddingBottom;
	}
	[SerializeField] Material material;
	[SerializeField] List<Sprite> sprites = new List<Sprite>();
	[SerializeField] UIAtlas mReplacement;
	public Material spriteMaterial { get { UIAtlas a = Resolve(this); return a == this ? material : a.spriteMaterial; } set { if (mReplacement != null) mReplacement.spriteMaterial = value; else material = value; } }
	public Texture texture { get { Material m = spriteMaterial; return m != null ? m.mainTexture : null; } }
	public List<Sprite> spriteList { get { UIAtlas a = Resolve(this); return a == this ? sprites : a.spriteList; } set { if (mReplacement != null) mReplacement.spriteList = value; else sprites = value; } }
	public UIAtlas replacement {
		get { return mReplacement; }
		set {
			UIAtlas rep = value;
			if (rep == this) rep = null;
			mReplacement = rep;
		}
	}
	public Sprite GetSprite(string name) {
		if (string.IsNullOrEmpty(name)) return null;
		foreach (Sprite s in spriteList) if (s.name == name) return s;
		return null;
	}
	public List<string> GetListOfSprites() {
		var l = new List<string>();
		foreach (Sprite s in spriteList) l.Add(s.name);
		return l;
	}
	public static UIAtlas Resolve(UIAtlas a) {
		for (int i = 0; a != null && a.mReplacement != null && i < 16; i++) a = a.mReplacement;
		return a;
	}
}

public class UIPanel : MonoBehaviour {
	public enum Clipping { None, HardClip, AlphaClip, SoftClip }
	public Clipping clipping = Clipping.None;
	// The view when clipping: center x, y and size z, w in the panel's space.
	public Vector4 clipRange = Vector4.zero;
	public Vector2 clipSoftness = new Vector2(40f, 40f);
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public List<UIWidget> widgets {
		get {
			var l = new List<UIWidget>();
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) if (w.panel == this) l.Add(w);
			return l;
		}
	}
}

// Scales its tree so that activeHeight pixels fill two world units (NGUI 2.x).
public class UIRoot : MonoBehaviour {
	public enum Scaling { PixelPerfect, FixedSize, FixedSizeOnMobiles }
	public Scaling scalingStyle = Scaling.PixelPerfect;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;
	public bool automatic { get { return scalingStyle != Scaling.FixedSize; } set { scalingStyle = value ? Scaling.PixelPerfect : Scaling.FixedSize; } }
	public static List<UIRoot> list = new List<UIRoot>();
	public int activeHeight {
		get {
			int h = Mathf.Max(2, Screen.height);
			if (scalingStyle == Scaling.FixedSize) return manualHeight;
			if (h < minimumHeight) return minimumHeight;
			if (h > maximumHeight) return maximumHeight;
			return h;
		}
	}
	public float pixelSizeAdjustment { get { return GetPixelSizeAdjustment(Screen.height); } }
	public float GetPixelSizeAdjustment(int height) {
		height = Mathf.Max(2, height);
		if (scalingStyle == Scaling.FixedSize) return (float)manualHeight / height;
		if (height < minimumHeight) return (float)minimumHeight / height;
		if (height > maximumHeight) return (float)maximumHeight / height;
		return 1f;
	}
	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
	void Start() { Update(); }
	void Update() {
		float h = activeHeight;
		if (h <= 0f) return;
		float s = 2f / h;
		if (transform.localScale != new Vector3(s, s, s)) transform.localScale = new Vector3(s, s, s);
	}
}

// Where a popup or a group hangs; the stand-in keeps the settings and leaves positions to the scene builder.
public class UIAnchor : MonoBehaviour {
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }
	public Camera uiCamera;
	public UIWidget widgetContainer;
	public UIPanel panelContainer;
	public Side side = Side.Center;
	public bool halfPixelOffset = true;
	public bool runOnlyOnce;
	public Vector2 relativeOffset = Vector2.zero;
}
