// Stand-in for Unity's engine: Resources.Load (registered prefabs, else files under src/Assets/**/Resources) and the asset types
// it returns: TextAsset, Texture/Texture2D (size read from the PNG/JPEG/GIF header; encoded as a blank PNG), AudioClip (WAV length read).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine {
	public static class Resources {
		static readonly string[] textExt = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" }, imageExt = { ".png", ".jpg", ".jpeg", ".gif" }, audioExt = { ".wav", ".mp3", ".ogg" };
		static List<string> roots;

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance) {
			if (string.IsNullOrEmpty(path)) return null;
			path = path.Replace('\\', '/').Trim('/');
			string key = path + "|" + systemTypeInstance.FullName;
			if (Loop.assetCache.TryGetValue(key, out Object hit) && !Object.Dead(hit)) return hit;
			Object o = null;
			if (Loop.Prefabs.TryGetValue(path, out Func<GameObject> build)) {
				if (!Loop.assetCache.TryGetValue(path, out o) || Object.Dead(o)) { o = Loop.AsAsset(build); Loop.assetCache[path] = o; }
				if (o != null && !systemTypeInstance.IsInstanceOfType(o)) o = (o as GameObject)?.GetComponent(systemTypeInstance);
			} else o = FromFile(path, systemTypeInstance);
			if (o != null) Loop.assetCache[key] = o;
			return o;
		}
		/// <summary>
		/// Nothing is unloaded in this stub: the call only runs a synchronous .NET garbage
		/// collection and returns an operation that already reads as finished, whereas Unity frees
		/// unreferenced assets and completes over later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { GC.Collect(); return new AsyncOperation(); }

		static Object FromFile(string path, Type type) {
			if (roots == null) {
				roots = new List<string>();
				if (Directory.Exists(Application.dataPath))
					foreach (string d in Directory.GetDirectories(Application.dataPath, "Resources", SearchOption.AllDirectories)) roots.Add(d);
			}
			string dir = Path.GetDirectoryName(path), file = Path.GetFileName(path);
			foreach (string root in roots) {
				string full = Path.Combine(root, dir);
				if (!Directory.Exists(full)) continue;
				foreach (string f in Directory.GetFiles(full, file + ".*")) {
					if (Path.GetFileNameWithoutExtension(f) != file) continue;
					string ext = Path.GetExtension(f).ToLowerInvariant();
					Object o = null;
					if (Array.IndexOf(textExt, ext) >= 0) o = new TextAsset(File.ReadAllBytes(f));
					else if (Array.IndexOf(imageExt, ext) >= 0) { Texture2D t = new Texture2D(2, 2); t.LoadImage(File.ReadAllBytes(f)); o = t; }
					else if (Array.IndexOf(audioExt, ext) >= 0) o = AudioClip.FromBytes(file, File.ReadAllBytes(f));
					if (o == null || !type.IsInstanceOfType(o)) continue;
					o.name = file;
					return o;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// isDone is fixed at true and progress at 1, so code that polls or waits on an operation sees
	/// it finished at once, unlike Unity's operations, which report progress while they run.
	/// </summary>
	public class AsyncOperation : YieldInstruction {
		public bool isDone { get { return true; } }
		public float progress { get { return 1; } }
	}

	public class TextAsset : Object {
		readonly byte[] data;
		public TextAsset() : this(new byte[0]) { }
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
		internal TextAsset(byte[] data) { this.data = data; }
		public byte[] bytes { get { return (byte[])data.Clone(); } }
		public string text { get { return Decode(data); } }
		public override string ToString() { return text; }
		internal static string Decode(byte[] b) {
			int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(b, skip, b.Length - skip);
		}
	}

	public class Texture : Object {
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture {
		byte[] encoded;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>Takes PNG/JPEG (or GIF) bytes: the size comes from the header; false (size unchanged) for anything else.</summary>
		public bool LoadImage(byte[] data) {
			// Bytes that are not PNG, JPEG or GIF return false here with width and height left as
			// they were, while Unity decodes only PNG and JPG and, on failure, swaps the texture
			// for a small placeholder image.
			if (!ImageSize(data, out int w, out int h)) return false;
			width = w; height = h; encoded = (byte[])data.Clone();
			return true;
		}
		internal byte[] EncodedBytes { get { return encoded; } }
		Color[] pixels;
		/// <summary>The pixel is kept; Apply has nothing to upload it to, as nothing is rendered here.</summary>
		public void SetPixel(int x, int y, Color color) { (pixels = pixels ?? new Color[width * height])[y * width + x] = color; }
		public void Apply() { }
		/// <summary>Nothing is rendered here: the screen reads as blank, so the texture stays as it is.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		/// <summary>Pixels are not encoded: a blank (black, 8-bit grey) PNG of the texture's size.</summary>
		public byte[] EncodeToPNG() {
			var z = new MemoryStream();
			using (var zlib = new ZLibStream(z, CompressionLevel.Fastest)) zlib.Write(new byte[(width + 1) * height]); // each row: filter 0, then its pixels
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			foreach (var (type, data) in new[] { ("IHDR", ToBE(width).Concat(ToBE(height)).Concat(new byte[] { 8, 0, 0, 0, 0 }).ToArray()), ("IDAT", z.ToArray()), ("IEND", new byte[0]) }) {
				byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
				uint crc = 0xFFFFFFFF;
				foreach (byte b in body) {
					crc ^= b;
					for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
				}
				png.Write(ToBE(data.Length)); png.Write(body); png.Write(ToBE((int)~crc));
			}
			return png.ToArray();
		}
		static byte[] ToBE(int n) { return new[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n }; }
		internal static bool ImageSize(byte[] b, out int w, out int h) {
			w = h = 0;
			if (b == null || b.Length < 24) return false;
			if (b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G') { w = BE(b, 16); h = BE(b, 20); return w > 0 && h > 0; }
			if (b[0] == 'G' && b[1] == 'I' && b[2] == 'F') { w = b[6] | b[7] << 8; h = b[8] | b[9] << 8; return true; }
			if (b[0] == 0xFF && b[1] == 0xD8) {
				for (int i = 2; i + 9 < b.Length;) {
					if (b[i] != 0xFF) { i++; continue; }
					int m = b[i + 1];
					if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7) || m == 0xFF) { i += m == 0xFF ? 1 : 2; continue; }
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) { h = b[i + 5] << 8 | b[i + 6]; w = b[i + 7] << 8 | b[i + 8]; return w > 0 && h > 0; }
					i += 2 + (b[i + 2] << 8 | b[i + 3]);
				}
			}
			return false;
		}
		static int BE(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
	}

	public class AudioClip : Object {
		public float length { get; private set; }
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;
		internal byte[] data;
		/// <summary>A clip from file bytes; WAV headers give the length, other formats keep length 0.</summary>
		internal static AudioClip FromBytes(string name, byte[] b) {
			AudioClip c = new AudioClip { name = name, data = b };
			if (b.Length >= 44 && Encoding.ASCII.GetString(b, 0, 4) == "RIFF" && Encoding.ASCII.GetString(b, 8, 4) == "WAVE") {
				int ch = 1, rate = 44100, bits = 16;
				for (int i = 12; i + 8 <= b.Length;) {
					string id = Encoding.ASCII.GetString(b, i, 4); int size = BitConverter.ToInt32(b, i + 4);
					if (id == "fmt " && i + 24 <= b.Length) { ch = BitConverter.ToInt16(b, i + 10); rate = BitConverter.ToInt32(b, i + 12); bits = BitConverter.ToInt16(b, i + 22); }
					if (id == "data" && ch > 0 && bits > 0) { c.channels = ch; c.frequency = rate; c.samples = size / (ch * bits / 8); c.length = (float)c.samples / rate; break; }
					i += 8 + size + (size & 1);
				}
			}
			return c;
		}
	}
}
