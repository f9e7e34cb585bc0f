// The account this device signed in with (id, password) and the web server's session, kept in PlayerPrefs.
using UnityEngine;
using VelteVia;

public class LoginInfo : SingletonMonoBehaviour<LoginInfo> {
	const string IDKey = "login_info_id";
	const string PasswordKey = "login_info_password";
	const string SessionKey = "login_info_session";

	/// <summary>
	/// The getters read PlayerPrefs on each call and answer "" for a missing key, so values survive
	/// restarts.
	/// </summary>
	public string id { get { return PlayerPrefs.GetString(IDKey, string.Empty); } }
	public string password { get { return PlayerPrefs.GetString(PasswordKey, string.Empty); } }
	public string session { get { return PlayerPrefs.GetString(SessionKey, string.Empty); } }

	public bool IsLogin() {
		// The password is not needed: an id and a session make a sign-in.
		return !string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(session);
	}

	public bool IsYourID(string userId) {
		// A null userId counts as the signed-in user's own.
		return IsLogin() && (userId == null || id == userId); // my page is loaded without a user_id
	}

	public void SaveLoginInfo(string id, string password, string sessionId) {
		PlayerPrefs.SetString(IDKey, id);
		PlayerPrefs.SetString(PasswordKey, password);
		PlayerPrefs.SetString(SessionKey, sessionId);
		// Save writes the three keys to disk at once.
		PlayerPrefs.Save();
	}

	public void SavePassword(string password) {
		PlayerPrefs.SetString(PasswordKey, password);
		PlayerPrefs.Save();
	}

	public void DeleteLoginInfo() {
		PlayerPrefs.DeleteKey(IDKey);
		PlayerPrefs.DeleteKey(PasswordKey);
		// After this the getters return "" and IsLogin is false.
		PlayerPrefs.DeleteKey(SessionKey);
		PlayerPrefs.Save();
	}
}
