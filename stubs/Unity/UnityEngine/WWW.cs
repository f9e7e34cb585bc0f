// Stand-in for Unity's engine: WWW (HTTP over System.Net.Http on a background task, or a local/file:// read) and WWWForm
// (its fields as an application/x-www-form-urlencoded body, WWW's default for a POST).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine {
	public class WWW : IDisposable {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		byte[] data = new byte[0];
		string err;
		Dictionary<string, string> headersIn = new Dictionary<string, string>();
		public string url { get; private set; }

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			Interlocked.Increment(ref Loop.wwwInFlight);
			Task.Run(() => Fetch(postData, headers));
		}

		async Task Fetch(byte[] post, Dictionary<string, string> headers) {
			try {
				if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) {
					using HttpRequestMessage req = new HttpRequestMessage(post != null ? HttpMethod.Post : HttpMethod.Get, url);
					if (post != null) req.Content = new ByteArrayContent(post);
					if (headers != null) foreach (var h in headers) {
						if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { if (req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
						else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					if (post != null && req.Content.Headers.ContentType == null) req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					using HttpResponseMessage res = await client.SendAsync(req, cancel.Token);
					var hs = new Dictionary<string, string> { ["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase };
					foreach (var h in res.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (var h in res.Content.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					headersIn = hs;
					data = await res.Content.ReadAsByteArrayAsync(cancel.Token);
					if ((int)res.StatusCode >= 400) err = (int)res.StatusCode + " " + res.ReasonPhrase;
				} else {
					string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
					if (path.StartsWith("//")) path = path.Substring(1);
					if (File.Exists(path)) data = File.ReadAllBytes(path);
					else err = "Couldn't open file " + path;
				}
			} catch (TaskCanceledException) when (!cancel.IsCancellationRequested) { err = "Request timeout"; }
			catch (OperationCanceledException) { err = "Aborted"; }
			catch (HttpRequestException e) { err = e.InnerException?.Message ?? e.Message; }
			catch (Exception e) { err = e.Message; }
			done = true;
			Interlocked.Decrement(ref Loop.wwwInFlight);
			Loop.Wake();
		}

		public bool isDone { get { return done; } }
		/// <summary>
		/// Progress here is only 0 until the fetch ends and 1 after it, while Unity's WWW reports
		/// fractional progress during the download.
		/// </summary>
		public float progress { get { return done ? 1 : 0; } }
		/// <summary>null on success; "404 Not Found"-like for HTTP errors; the failure otherwise. Null while downloading.</summary>
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done ? data : new byte[0]; } }
		public string text { get { return done ? TextAsset.Decode(data) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return done ? headersIn : new Dictionary<string, string>(); } }
		/// <summary>A new texture from the downloaded image each time (8x8 when the bytes are no image, as Unity's "?" texture).</summary>
		public Texture2D texture { get { Texture2D t = new Texture2D(8, 8); t.LoadImage(bytes); return t; } }
		public AudioClip audioClip { get { return GetAudioClip(false); } }
		public AudioClip GetAudioClip(bool threeD) { return AudioClip.FromBytes(Path.GetFileNameWithoutExtension(url.Split('?')[0]), bytes); }
		public void Dispose() { if (!done) cancel.Cancel(); }

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e) { return s == null ? null : HttpUtility.UrlEncode(s, e); }
		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
		public static string UnEscapeURL(string s, Encoding e) { return s == null ? null : HttpUtility.UrlDecode(s, e); }
	}

	public class WWWForm {
		readonly List<string> fields = new List<string>();
		public void AddField(string fieldName, string value) { fields.Add(WWW.EscapeURL(fieldName) + "=" + WWW.EscapeURL(value)); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
	}
}
