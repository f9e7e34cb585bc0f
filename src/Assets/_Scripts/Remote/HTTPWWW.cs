// HTTP GET (and POST) helper around WWW: optional file cache keyed by URL, server-relative paths, a loading indicator.
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class HTTPWWW {
	bool useCache = false;
	bool relative = false;
	GameObject indicator;
	byte[] postData; // PostURL's body

	public HTTPWWW Cache(bool cache) { useCache = cache; return this; }
	public HTTPWWW Relative(bool relative) { this.relative = relative; return this; }
	public HTTPWWW SetIndicator(GameObject loadingObjects) { indicator = loadingObjects; return this; }

	// Every callback gets the finished WWW; callers look at www.error themselves.
	public void GetURL(string url, Action<WWW> callback) {
		Runner().StartCoroutine(Get(url, callback));
	}

	// The plain request: no retry, the callback gets the WWW as it ended.
	public void SimpleGetURL(string url, Action<WWW> callback) {
		GetURL(url, callback);
	}

	public void SimpleJSONGetURL(string url, Action<JSONObject> callback) {
		GetURL(url, www => { if (string.IsNullOrEmpty(www.error) && callback != null) { callback(new JSONObject(www.text)); } });
	}

	public void GetImage(string url, Action<Texture2D> callback) {
		GetURL(url, www => { if (string.IsNullOrEmpty(www.error) && callback != null) { callback(www.texture); } });
	}

	public void GetAudio(string url, Action<AudioClip> callback) {
		GetURL(url, www => { if (string.IsNullOrEmpty(www.error) && callback != null) { callback(www.audioClip); } });
	}

	public void PostURL(string url, byte[] data, Action<WWW> callback) {
		postData = data;
		GetURL(url, callback);
	}

	public void GetURLOnlyCache(string url) {
		useCache = true;
		GetURL(url, null);
	}

	// A skin is a Unity AssetBundle: it is fetched and cached, but only Unity can instantiate it, so no object comes back here.
	public void DownloadAndCacheAndInstantiate(string url, Action<WWW, GameObject> callback) {
		useCache = true;
		GetURL(url, www => callback(www, null));
	}

	IEnumerator Get(string url, Action<WWW> callback) {
		if (relative) { url = WebServerEnvironment.Host.MakePath(url); }
		string cached = CachePath(url);
		bool fromCache = useCache && File.Exists(cached);
		if (indicator) { indicator.SetActive(true); }
		var www = new WWW(fromCache ? cached : url, postData);
		yield return www;
		if (indicator) { indicator.SetActive(false); }
		if (useCache && !fromCache && string.IsNullOrEmpty(www.error)) {
			File.WriteAllBytes(cached, www.bytes);
		}
		if (callback != null) { callback(www); }
	}

	public static void RemoveCache(string url) {
		File.Delete(CachePath(url));
	}

	public static void RemoveOldCache(DateTime before) {
		foreach (var file in Directory.GetFiles(CacheFolder())) {
			if (File.GetLastWriteTimeUtc(file) < before) { File.Delete(file); }
		}
	}

	static string CacheFolder() {
		string folder = Path.Combine(Application.persistentDataPath, "http_cache");
		Directory.CreateDirectory(folder);
		return folder;
	}

	static string CachePath(string url) {
		var hash = SHA1.HashData(Encoding.UTF8.GetBytes(url));
		return Path.Combine(CacheFolder(), BitConverter.ToString(hash).Replace("-", string.Empty));
	}

	// HTTPWWW is no MonoBehaviour: its coroutines run on a hidden object that lives across scenes.
	class CoroutineHost : MonoBehaviour {}
	static CoroutineHost runner;
	static CoroutineHost Runner() {
		if (runner == null) {
			var go = new GameObject("HTTPWWW");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<CoroutineHost>();
		}
		return runner;
	}
}
