// Stand-in for Unity's engine: the built-in components and media objects the game touches (audio, camera, renderers,
// colliders, particles, materials, meshes, legacy animation): state holders, since nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		public bool mute { get; set; }
		/// <summary>Playing is just state: true from Play() (with a clip) until Stop().</summary>
		public bool isPlaying { get; private set; }
		/// <summary>Stand-in only: the clips PlayOneShot was given, oldest first.</summary>
		public List<AudioClip> OneShots { get; } = new List<AudioClip>();
		/// <summary>
		/// Play only sets state. isPlaying stays true until Stop even for a clip that does not
		/// loop, whereas Unity's turns false when the clip ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		/// <summary>
		/// volumeScale is ignored and nothing is heard. Unity scales the one-shot's volume by it.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) OneShots.Add(clip); }
	}

	// Screen and world map 1:1: a screen point (x, y) is the world point (x, y); z is the distance in front of the camera.
	public sealed class Camera : Behaviour {
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
		public static Camera main { get { foreach (Object o in Loop.Live(typeof(Camera))) { Camera c = (Camera)o; if (c.enabled && c.CompareTag("MainCamera")) return c; } return null; } }
		public static Camera[] allCameras { get { var l = new List<Camera>(); foreach (Object o in Loop.Live(typeof(Camera))) if (((Camera)o).enabled) l.Add((Camera)o); return l.ToArray(); } }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return new Vector3(p.x, p.y, transform.position.z + p.z); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return new Vector3(p.x, p.y, p.z - transform.position.z); }
	}

	public class Shader : Object {
		static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
		/// <summary>Every name resolves (nothing is rendered); the same name gives the same Shader.</summary>
		public static Shader Find(string name) { lock (known) { if (!known.TryGetValue(name, out Shader s)) known[name] = s = new Shader { name = name }; return s; } }
	}

	public class Material : Object {
		Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); }
		T Get<T>(string n, T def) { return props.TryGetValue(n, out object v) && v is T t ? t : def; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetColor(string n, Color c) { props[n] = c; }
		public Color GetColor(string n) { return Get(n, Color.white); }
		public void SetTexture(string n, Texture t) { props[n] = t; }
		public Texture GetTexture(string n) { return Get<Texture>(n, null); }
		public void SetFloat(string n, float f) { props[n] = f; }
		public float GetFloat(string n) { return Get(n, 0f); }
		public void SetTextureOffset(string n, Vector2 offset) { props[n + "#offset"] = offset; }
		public Vector2 GetTextureOffset(string n) { return Get(n + "#offset", Vector2.zero); }
		public void SetTextureScale(string n, Vector2 scale) { props[n + "#scale"] = scale; }
		public Vector2 GetTextureScale(string n) { return Get(n + "#scale", Vector2.one); }
		internal override Object CloneAsset() { Material m = (Material)base.CloneAsset(); m.props = new Dictionary<string, object>(props); return m; }
	}

	public class Mesh : Object {
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; bounds = default(Bounds); }
		public void RecalculateBounds() { Bounds b = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero); foreach (Vector3 v in vertices) b.Encapsulate(v); bounds = b; }
		internal override Object CloneAsset() { Mesh m = (Mesh)base.CloneAsset(); m.vertices = (Vector3[])vertices.Clone(); m.uv = (Vector2[])uv.Clone(); m.colors = (Color[])colors.Clone(); m.triangles = (int[])triangles.Clone(); return m; }
	}
	public class MeshFilter : Component { public Mesh mesh { get; set; } }

	public class Renderer : Component {
		bool on = true, own;
		public bool enabled { get { return on; } set { on = value; } }
		public Material sharedMaterial { get; set; }
		/// <summary>As in Unity, reading `material` first gives this renderer its own copy of the shared material.</summary>
		public Material material { get { if (!own && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); own = true; } return sharedMaterial; } set { sharedMaterial = value; own = true; } }
		public int sortingOrder { get; set; }
	}
	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { public float time { get; set; } = 5; }
	public class ParticleSystemRenderer : Renderer { public Mesh mesh { get; set; } }

	// Particles are not simulated: the system keeps its settings and whether it plays.
	public class ParticleSystem : Component {
		public bool enableEmission { get; set; } = true;
		public float emissionRate { get; set; } = 10;
		public float startLifetime { get; set; } = 5;
		public Color startColor { get; set; } = Color.white;
		public bool isPlaying { get; private set; }
		public void Play() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = true; }
		public void Stop() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = false; }
		/// <summary>
		/// Empty here. Unity removes the live particles, but none exist in this stub.
		/// </summary>
		public void Clear() { }
	}

	public class Collider : Component {
		bool on = true;
		public bool enabled { get { return on; } set { on = value; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}
	public class BoxCollider : Collider {
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		/// <summary>World-space box around the collider's eight corners.</summary>
		public override Bounds bounds {
			get {
				Vector3 h = size * 0.5f; Bounds b = new Bounds(transform.TransformPoint(center - h), Vector3.zero);
				for (int i = 1; i < 8; i++) b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
				return b;
			}
		}
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public class AnimationClip : Object { public float length { get; set; } public WrapMode wrapMode { get; set; } }
	public class AnimationState {
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float speed { get; set; } = 1;
		public bool enabled { get; set; }
	}
	// Legacy Animation: clips are not sampled; it tracks which clip plays, ending after length/speed unless the clip loops.
	public sealed class Animation : Behaviour {
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationState playing; float startedAt;
		public AnimationClip clip { get; set; }
		public AnimationState this[string name] { get { return State(name); } }
		AnimationState State(string name) {
			if (name != null && states.TryGetValue(name, out AnimationState st)) return st;
			return clip == null || clip.name != name ? null : states[name] = new AnimationState { clip = clip, name = name };
		}
		public bool isPlaying {
			get {
				if (playing == null) return false;
				if (playing.clip.wrapMode == WrapMode.Loop || playing.clip.wrapMode == WrapMode.PingPong || playing.clip.wrapMode == WrapMode.ClampForever) return true;
				return playing.speed != 0 && (Time.time - startedAt) * Math.Abs(playing.speed) < playing.clip.length;
			}
		}
		public void AddClip(AnimationClip c, string name) { states[name] = new AnimationState { clip = c, name = name }; }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name) {
			AnimationState st = State(name);
			if (st == null) return false;
			if (playing != null) playing.enabled = false;
			playing = st; st.enabled = true; startedAt = Time.time;
			return true;
		}
		public void Stop() { if (playing != null) playing.enabled = false; playing = null; }
	}

	// Immediate-mode GUI draws nothing here: fields keep their text and buttons are never pressed.
	public static class GUI {
		public static string TextField(Rect position, string text, int maxLength) { return text != null && text.Length > maxLength ? text.Substring(0, maxLength) : text; }
		public static bool Button(Rect position, string text) { return false; }
	}

	public static class Caching {
		/// <summary>Deletes the downloaded-content cache folder (temporaryCachePath/AssetBundles).</summary>
		public static bool CleanCache() {
			string d = System.IO.Path.Combine(Application.temporaryCachePath, "AssetBundles");
			try { if (System.IO.Directory.Exists(d)) System.IO.Directory.Delete(d, true); return true; } catch (Exception) { return false; }
		}
	}
}
