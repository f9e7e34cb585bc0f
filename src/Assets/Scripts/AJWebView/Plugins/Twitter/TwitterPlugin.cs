using System;
using UnityEngine;

public class TwitterPlugin : SNSPluginMonoBehaviour<TwitterPlugin>, SNSPlugin
{
    private TwitterPluginImp sns;
	protected override SNSPluginImp Plugin() {
#if UNITY_EDITOR
		if (this.sns == null) {
			this.sns = new TwitterPluginDummy();
		}
#elif UNITY_IPHONE
		if (this.sns == null) {
			this.sns = new TwitterPluginOnIOS(gameObject);
		}
#elif UNITY_ANDROID
		if (this.sns == null) {
			this.sns = new TwitterPluginOnAndroid(gameObject);
		}
#endif
		return this.sns;
	}

    public bool PresentTweetView(string msg, string url = "", string imgPath = "") { return ((TwitterPluginImp)this.Plugin()).PresentTweetView(msg, url, imgPath); }

    bool SNSPlugin.IsLogin() { return this.IsLogin(); }
    bool SNSPlugin.IsAvailable() { return this.IsAvailable(); }
    void SNSPlugin.UserInfo(Action<SNSUserData> userdataCallback, Action<string> errorCallback) { this.UserInfo(userdataCallback, errorCallback); }
    string SNSPlugin.GetSNSName() { return this.GetSNSName(); }
    bool SNSPlugin.CanGetAccessToken() { return this.CanGetAccessToken(); }
    string SNSPlugin.GetAccessToken() { return this.GetAccessToken(); }
    void SNSPlugin.Logout() { this.Logout(); }

    private class TwitterPluginDummy : SNSPluginImp, TwitterPluginImp
    {
        public void Login(Action<string> successCallback, Action<string> failureCallback, Action<string> cancelCallback) { successCallback(String.Empty); }
        public bool IsLogin() { return false; }
        public void Logout() { }
		public void UserInfo(System.Action<SNSUserData> userdataCallback, System.Action<string> errorCallback) {
			userdataCallback(new TwitterUserData("246672448", "twitterUser", "https://si0.twimg.com/sticky/default_profile_images/default_profile_1_normal.png"));
		}
        public bool PresentTweetView(string msg, string url, string imgPath) { return false; }
		public string GetSNSName() { return "twitter"; }
        public bool IsAvailable() { return true; }
        public bool CanGetAccessToken() { return false; }
        public string GetAccessToken() { return String.Empty; }
    }

    public class TwitterPluginOnIOS : SNSAccountSystemPlugin, SNSPluginImp, TwitterPluginImp
    {
        [System.Runtime.InteropServices.DllImport("__Internal")] private static extern void _TwitterPlugin_Init(string gameObjectName);
        [System.Runtime.InteropServices.DllImport("__Internal")] private static extern void _TwitterPlugin_SetAccountID(string accountId);
        [System.Runtime.InteropServices.DllImport("__Internal")] private static extern int _TwitterPlugin_IsAccessGranted();
        [System.Runtime.InteropServices.DllImport("__Internal")] private static extern void _TwitterPlugin_GetAccounts();
        [System.Runtime.InteropServices.DllImport("__Internal")] private static extern void _TwitterPlugin_GetAccount();
        [System.Runtime.InteropServices.DllImport("__Internal")] private static extern void _TwitterPlugin_GetUserInfo();
        [System.Runtime.InteropServices.DllImport("__Internal")] private static extern void _TwitterPlugin_AccessGranted();
        [System.Runtime.InteropServices.DllImport("__Internal")] private static extern int _TwitterPlugin_AvailableThisPlatform();
        [System.Runtime.InteropServices.DllImport("__Internal")] private static extern int _TwitterPlugin_PresentMessageView(string msg, string url, string imgPath);

        private SNSPluginCallbackMonobehaviour callbackObject;

        public TwitterPluginOnIOS(GameObject parent)
        {
			string callbackObjectName = "twitter_callback";
            _TwitterPlugin_Init(callbackObjectName);
            this.callbackObject = SNSPluginCallbackMonobehaviour.CreateCallbackObject(callbackObjectName, parent);
        }

        public void Authorize(Action<string> callback)
        {
            this.callbackObject.twGetGrantedCallback = delegate(string jsonString) {
                callback(jsonString);
            };
            _TwitterPlugin_AccessGranted();
        }

        public void Account(Action<string> callback)
        {
            this.callbackObject.twGetAccountDataCallback = delegate(string jsonString) {
                callback(jsonString);
            };
            _TwitterPlugin_GetAccount();
        }

        public void SetAccountID(string id)
        {
            _TwitterPlugin_SetAccountID(id);
        }

		public void UserInfo(System.Action<SNSUserData> userdata, System.Action<string> errorCallback) {
            this.callbackObject.twUserInfoCallback = delegate(string jsonString) {
				JSONObject json = new JSONObject(jsonString);
				if (json.HasField("errors")) {
					errorCallback(jsonString);
				} else {
					userdata(new TwitterUserData(json));
				}
			};
            _TwitterPlugin_GetUserInfo();
		}

		public void Login(Action<string> successCallback, Action<string> failureCallback, Action<string> cancelCallback) {
			SNSPluginUtility.Login(this, successCallback, failureCallback, cancelCallback);
		}

		public bool IsLogin() { return false; }
        public void Logout() { }
        public bool IsAvailable() { return (_TwitterPlugin_AvailableThisPlatform() == 1 ? true : false); }
		public string GetSNSName() { return "twitter"; }

        public bool PresentTweetView(string msg, string url, string imgPath) { return _TwitterPlugin_PresentMessageView(msg + "\n" + WebServerEnvironment.App.TwitterHashTag(), url, imgPath) == 1 ? true : false; }

		public bool CanGetAccessToken() { return false; }
		public string GetAccessToken() { return String.Empty; }
    }

    public class TwitterPluginOnAndroid : SNSPluginImp, TwitterPluginImp
    {
        private Action<string> successCallback;
        private Action<string> failureCallback;
		private Action<string> userdataErrorCallback;
		private Action<SNSUserData> userdataCallback;
		public TwitterPluginOnAndroid(GameObject parent)
        {
            this.twitter.addEventListener("authentication_succeeded", this.AuthSuccessCB);
            this.twitter.addEventListener("authentication_failed"   , this.AuthFailureCB);
            this.twitter.addEventListener("user_data_loaded"        , this.GetDataSuccessCB);
            this.twitter.addEventListener("user_data_failed_to_load", this.GetDataFailureCB);
			this.twitter.Init(WebServerEnvironment.App.EnvironmentJSONObject()["twitter_consumer_key"].str,
							  WebServerEnvironment.App.EnvironmentJSONObject()["twitter_consumer_secret"].str);
        }

        private AndroidTwitterManager twitter { get { return Singletone<AndroidTwitterManager>.instance; } }

		~TwitterPluginOnAndroid() {
            this.twitter.removeEventListener("authentication_succeeded", this.AuthSuccessCB);
            this.twitter.removeEventListener("authentication_failed"   , this.AuthFailureCB);
            this.twitter.removeEventListener("user_data_loaded"        , this.GetDataSuccessCB);
            this.twitter.removeEventListener("user_data_failed_to_load", this.GetDataFailureCB);
		}

        public void Login(Action<string> successCallback, Action<string> failureCallback, Action<string> cancelCallback)
        {
            this.successCallback = successCallback;
            this.failureCallback = failureCallback;
            this.twitter.LogOut();
            this.twitter.AuthificateUser();
        }

        public bool IsLogin() { return false; }
		public void Logout() {  }
		public bool CanGetAccessToken() { return false; }
		public string GetAccessToken() { return String.Empty; }

        private void AuthSuccessCB() { this.successCallback("success"); }
        private void AuthFailureCB() { this.failureCallback("failure"); }

		public void UserInfo(System.Action<SNSUserData> userdataCallback, System.Action<string> errorCallback) {
			this.twitter.LoadUserData();
            this.userdataCallback = userdataCallback;
            this.userdataErrorCallback = errorCallback;
		}

        private void GetDataSuccessCB() {
			string json = this.twitter.userInfo.rawJSON.ToString();
			this.userdataCallback(new TwitterUserData(new JSONObject(json)));
		}
        private void GetDataFailureCB() {
			this.userdataErrorCallback("error");
		}
        public bool IsAvailable() { return true; }
		public string GetSNSName() { return "twitter"; }

        public bool PresentTweetView(string msg, string url, string imgPath) {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			string appPackage = "com.twitter.android";
			AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
			string share = msg.Length > 0 ? msg + "\n" + url : url;
			share = share + "\n" + WebServerEnvironment.App.TwitterHashTag();
			intent.Call<AndroidJavaObject>("setPackage", appPackage);
			intent.Call<AndroidJavaObject>("setType", "text/plain");
			intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", share);
			if (!string.IsNullOrEmpty(imgPath) && System.IO.File.Exists(imgPath)) {
				AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
				AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject>("parse", imgPath);
				intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.STREAM", uri);
			}
			AndroidJavaObject chooser = intent.CallStatic<AndroidJavaObject>("createChooser", intent, "Sorry. Twitter app(official) not found.");
			jo.Call("startActivity", chooser);
			intent.Dispose();
			return false;
		}
    }
    public class TwitterUserData : SNSUserData
	{
        private string id;
        private string name;
        private string icon_url;
		public TwitterUserData(JSONObject json) {
            this.id   = json["id_str"].str;
            this.name = json["screen_name"].str;
            this.icon_url = json["profile_image_url_https"].str;
		}
        public TwitterUserData(string id, string name, string icon_url) {
            this.id  = id;
            this.name = name;
            this.icon_url = icon_url;
        }
		public string GetSNSName() { return "twitter"; }
        public string GetID()   { return this.id; }
        public string GetName() { return this.name; }
        public string GetIconURL() { return this.icon_url.Replace("_normal", string.Empty); }
	}

    public interface TwitterPluginImp : SNSPluginImp {
        bool PresentTweetView(string msg, string url, string imgPath);
    }
}
