// Stands in for Stan's Assets "Android Native Plugin" (older API): its Twitter client. The device's account is the one
// BACKGAMMONACE_TWITTER_USER names (id:name); without it authentication is cancelled and user loads fail.
using System;
using System.Collections.Generic;
using System.Text.Json;

public class TwitterUserInfo {
	public readonly string rawJSON;
	public TwitterUserInfo(string rawJSON) { this.rawJSON = rawJSON; }
}

public class AndroidTwitterManager : Singletone<AndroidTwitterManager> {
	// Set once the user is loaded.
	public TwitterUserInfo userInfo { get; private set; }

	static string[] User { get { var u = Environment.GetEnvironmentVariable("BACKGAMMONACE_TWITTER_USER"); return string.IsNullOrEmpty(u) ? null : u.Split(new[] { ':' }, 2); } }

	/// <summary>
	/// The keys are ignored here, while the plug-in hands them to its native Twitter client.
	/// </summary>
	public void Init(string consumer_key, string consumer_secret) { }
	public void LogOut() { userInfo = null; }
	public void AuthificateUser() { dispatchLater(User != null ? "authentication_succeeded" : "authentication_failed"); }
	public void LoadUserData() {
		var u = User;
		if (u == null) { dispatchLater("user_data_failed_to_load"); return; }
		userInfo = new TwitterUserInfo(JsonSerializer.Serialize(new Dictionary<string, string> { { "id_str", u[0] }, { "screen_name", u[1] },
			{ "profile_image_url_https", "https://abs.twimg.com/sticky/default_profile_images/default_profile_normal.png" } }));
		dispatchLater("user_data_loaded");
	}
}
