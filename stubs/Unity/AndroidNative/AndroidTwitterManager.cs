// Stands in for Stan's Assets "Android Native Plugin" (older API): its Twitter client. Nobody signs in here, so authentication and user loads fail.

public class TwitterUserInfo {
	public readonly string rawJSON;
	public TwitterUserInfo(string rawJSON) { this.rawJSON = rawJSON; }
}

public class AndroidTwitterManager : Singletone<AndroidTwitterManager> {
	// Set only once a user is signed in and loaded: never here.
	public TwitterUserInfo userInfo { get; private set; }

	public void Init(string consumer_key, string consumer_secret) { }
	public void LogOut() { userInfo = null; }
	public void AuthificateUser() { dispatchLater("authentication_failed"); }
	public void LoadUserData() { dispatchLater("user_data_failed_to_load"); }
}
