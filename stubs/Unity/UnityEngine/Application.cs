// Stand-in for Unity's engine: Application, Time, Debug, Screen, Input, SystemInfo, Random and PlayerPrefs (kept in a JSON file).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine {
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
	public delegate void LogCallback(string condition, string stackTrace, LogType type);

	public static class Application {
		public static int loadedLevel { get; internal set; }
		public static void LoadLevel(int index) { Loop.LoadLevel(index); }
		/// <summary>LinuxPlayer unless a test or the player sets another (e.g. Android to get the back key handling).</summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		/// <summary>
		/// Fixed at false. Unity gives true while running inside the Editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Fixed at true. Unity gives false in the Editor outside Play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		/// <summary>$BACKGAMMONACE_DATA, else ~/.backgammonace (created on first use).</summary>
		public static string persistentDataPath {
			get {
				string p = Environment.GetEnvironmentVariable("BACKGAMMONACE_DATA");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".backgammonace");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string temporaryCachePath { get { string p = Path.Combine(Path.GetTempPath(), "backgammonace-cache"); Directory.CreateDirectory(p); return p; } }
		/// <summary>The game's src/Assets ($BACKGAMMONACE_SRC/Assets, else found above the program or the current folder).</summary>
		public static string dataPath { get { return SrcRoot() + "/Assets"; } }
		public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
		/// <summary>
		/// Only logs the URL. Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		/// <summary>
		/// Logs and sets Loop.QuitRequested rather than ending the process as a Unity player does.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); Loop.QuitRequested = true; }
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string msg, string stack, LogType type) { try { logMessageReceived?.Invoke(msg, stack, type); } catch (Exception) { } }

		static string srcRoot;
		static string SrcRoot() {
			if (srcRoot != null) return srcRoot;
			string env = Environment.GetEnvironmentVariable("BACKGAMMONACE_SRC");
			if (!string.IsNullOrEmpty(env)) return srcRoot = Path.GetFullPath(env).TrimEnd('/');
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent) {
					if (Directory.Exists(Path.Combine(d.FullName, "src", "Assets"))) return srcRoot = Path.Combine(d.FullName, "src");
					if (d.Name == "src" && Directory.Exists(Path.Combine(d.FullName, "Assets"))) return srcRoot = d.FullName;
				}
			return srcRoot = Path.Combine(Directory.GetCurrentDirectory(), "src");
		}
	}

	public static class Time {
		static float t, dt, udt, ut, real;
		static int frames;
		public static float time { get { return t; } }
		public static float deltaTime { get { return dt; } }
		public static float unscaledTime { get { return ut; } }
		public static float unscaledDeltaTime { get { return udt; } }
		/// <summary>Game-clock seconds stepped so far, unscaled (the player steps in real time, tests step faster).</summary>
		public static float realtimeSinceStartup { get { return real; } }
		public static float timeScale { get; set; } = 1;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get { return frames; } }
		internal static void Advance(float d) { frames++; udt = d; ut += d; real += d; dt = d * timeScale; t += dt; }
		internal static void ResetClock() { t = dt = udt = ut = real = 0; frames = 0; timeScale = 1; }
	}

	public static class Debug {
		/// <summary>
		/// Fixed at true. Unity gives true only in the Editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		static readonly object gate = new object();
		static string S(object m) { return m == null ? "Null" : m.ToString(); }
		static void Write(LogType type, string msg, string stack) {
			string prefix = type == LogType.Warning ? "Warning: " : type == LogType.Error || type == LogType.Assert ? "Error: " : "";
			lock (gate) Console.Out.WriteLine(prefix + msg + (stack != null ? "\n" + stack : ""));
			Application.RaiseLog(msg, stack ?? "", type);
		}
		public static void Log(object message) { Write(LogType.Log, S(message), null); }
		/// <summary>
		/// The context object is ignored. Unity uses it to highlight that object from the Editor
		/// console.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, S(message), null); }
		public static void LogWarning(object message) { Write(LogType.Warning, S(message), null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, S(message), null); }
		public static void LogError(object message) { Write(LogType.Error, S(message), null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, S(message), null); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? ""); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
	}

	public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }
	public static class Screen {
		/// <summary>A portrait phone screen unless the player or a test sets another size.</summary>
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1136;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
	}
	public static class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, int> downAt = new Dictionary<KeyCode, int>();
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return downAt.TryGetValue(key, out int f) && f == Time.frameCount; }
		public static Vector3 mousePosition { get; set; }
		/// <summary>Stand-in only: presses or releases a key; GetKeyDown sees it during the next frame.</summary>
		public static void SetKey(KeyCode key, bool pressed) {
			if (pressed && held.Add(key)) downAt[key] = Time.frameCount + 1;
			else if (!pressed) held.Remove(key);
		}
		internal static void ResetState() { held.Clear(); downAt.Clear(); mousePosition = Vector3.zero; }
	}

	public static class SystemInfo {
		public static string deviceUniqueIdentifier {
			// Unity reports an identifier of the device. Here it is the hex SHA-1 of machine name,
			// user name and data folder, so it changes when BACKGAMMONACE_DATA points elsewhere.
			get { byte[] h = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName + "/" + Application.persistentDataPath)); return Convert.ToHexString(h).ToLowerInvariant(); }
		}
		/// <summary>
		/// Unity gives the hardware model name. Here it is the OS architecture and description.
		/// </summary>
		public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.OSDescription; } }
	}

	public static class Random {
		static System.Random rng = new System.Random();
		static readonly object gate = new object();
		public static void InitState(int s) { lock (gate) rng = new System.Random(s); }
		/// <summary>min inclusive, max exclusive (min when max &lt;= min).</summary>
		public static int Range(int min, int max) { if (max <= min) return min; lock (gate) return rng.Next(min, max); }
		/// <summary>Both ends inclusive.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static float value { get { lock (gate) return (float)(rng.Next(0, 0x1000001) / (double)0x1000000); } }
	}

	public static class PlayerPrefs {
		static readonly object gate = new object();
		static Dictionary<string, string> data;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		internal static void Load() {
			lock (gate) {
				data = new Dictionary<string, string>();
				try { if (File.Exists(FilePath)) data = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? data; }
				catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable " + FilePath + ": " + e.Message); }
			}
		}
		static bool Get(string key, char type, out string v) {
			lock (gate) {
				if (data == null) Load();
				v = null;
				if (key == null || !data.TryGetValue(key, out string s) || s.Length < 2 || s[0] != type) return false;
				v = s.Substring(2); return true;
			}
		}
		/// <summary>
		/// Each Set writes the JSON file at once through Save. Unity keeps changes in memory until
		/// Save is called or the application quits.
		/// </summary>
		static void Set(string key, string v) { lock (gate) { if (data == null) Load(); data[key] = v; Save(); } }
		public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "s:" + (value ?? "")); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, 'i', out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, 'f', out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, 's', out string v) ? v : defaultValue; }
		public static bool HasKey(string key) { lock (gate) { if (data == null) Load(); return key != null && data.ContainsKey(key); } }
		public static void DeleteKey(string key) { lock (gate) { if (data == null) Load(); if (data.Remove(key)) Save(); } }
		public static void DeleteAll() { lock (gate) { data = new Dictionary<string, string>(); Save(); } }
		/// <summary>Writes the prefs file (every Set/Delete already does).</summary>
		public static void Save() {
			lock (gate) {
				if (data == null) return;
				string path = FilePath, tmp = path + ".tmp";
				File.WriteAllText(tmp, JsonSerializer.Serialize(data));
				File.Move(tmp, path, true);
			}
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { public readonly int lines; public MultilineAttribute() { lines = 3; } public MultilineAttribute(int lines) { this.lines = lines; } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type t) { m_Type0 = t; }
		public RequireComponent(Type t, Type t2) { m_Type0 = t; m_Type1 = t2; }
		public RequireComponent(Type t, Type t2, Type t3) { m_Type0 = t; m_Type1 = t2; m_Type2 = t3; }
	}
}
