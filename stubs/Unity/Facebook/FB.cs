// Stand-in for the Facebook SDK for Unity (5.x/6.x API: FB, FBResult): the device's account is the one BACKGAMMONACE_FACEBOOK_USER
// names (id:name); without it a login is cancelled. Login and "/me" answer for that account; every other request answers with an error.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Facebook {
	public delegate void FacebookDelegate(FBResult result);

	public enum HttpMethod { GET, POST, DELETE }

	public class FBResult {
		public FBResult(string text, string error = null, Texture2D texture = null) { Text = text; Error = error; Texture = texture; }
		public string Error { get; private set; }
		public string Text { get; private set; }
		public Texture2D Texture { get; private set; }
	}

	public static class FB {
		/// <summary>The Error every other Graph API request, feed and app request answers with.</summary>
		public const string NotAvailable = "Facebook is not available here";
		public const string Cancelled = "Facebook login cancelled";
		static string[] User { get { var u = Environment.GetEnvironmentVariable("BACKGAMMONACE_FACEBOOK_USER"); return string.IsNullOrEmpty(u) ? null : u.Split(new[] { ':' }, 2); } }
		public static bool IsLoggedIn { get { return User != null; } }
		public static string AccessToken { get { return ""; } }
		public static bool IsInitialized { get; private set; }

		public static void Init(Action onInitComplete) { IsInitialized = true; if (onInitComplete != null) onInitComplete(); }
		public static void Login(string scope = "", FacebookDelegate callback = null) { if (callback != null) callback(IsLoggedIn ? new FBResult("{}") : new FBResult("", Cancelled)); }
		public static void Logout() { }
		public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null) {
			var u = User;
			if (callback == null) { return; }
			if (u == null) { callback(new FBResult("", Cancelled)); }
			else if (query == "/me") { callback(new FBResult(JsonSerializer.Serialize(new Dictionary<string, string> { { "id", u[0] }, { "name", u[1] }, { "first_name", u[1] } }))); }
			else { Fail(callback); }
		}
		public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "",
				string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", FacebookDelegate callback = null) { Post(link, linkDescription, picture, callback); }
		public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
				int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null) { Fail(callback); }

		static void Fail(FacebookDelegate callback) { if (callback != null) callback(new FBResult("", NotAvailable)); }

		/// <summary>Feed is the exception: the feed dialog posts, and the posts are kept here (link, description, picture).</summary>
		public static readonly List<string[]> Posts = new List<string[]>();
		static void Post(string link, string description, string picture, FacebookDelegate callback) {
			Posts.Add(new[] { link, description, picture });
			Debug.Log("FB.Feed: " + description + " " + link + " " + picture);
			if (callback != null) callback(new FBResult("{\"id\":\"" + Posts.Count + "\"}"));
		}
	}
}

// The SDK's JSON helper; the game imports the namespace but calls nothing in it (a type keeps the namespace in the assembly).
namespace Facebook.MiniJSON {
	public static class Json { }
}
