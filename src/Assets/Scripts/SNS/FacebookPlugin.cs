/*
 * Provides Facebook login, user info, access token, feed posting and app requests through the
 * SNSPlugin interface. The explicit SNSPlugin members call the same-named methods available on
 * this class. Plugin() returns a static, lazily created implementation backed by the SDK. App
 * requests and feed posts first check login; when logged out, they log in and repeat the request
 * from the success callback. Results of app requests arrive in FBCallBack, which runs the stored
 * success action only when the response JSON has a "request" field.
 */
using UnityEngine;
using Facebook;
using System;
using Facebook.MiniJSON;
using System.Collections.Generic;

public class FacebookPlugin : SNSPluginMonoBehaviour<FacebookPlugin>, SNSPlugin 
{
	JSONObject responseJSON;
	Action actionCallBack;

	private interface FacebookPluginImp : SNSPluginImp
	{
		bool PresentTweetView(string msg, string url, string photoUrl);
	}

	/// <summary>
	/// Implementation that makes no SDK calls: login succeeds at once, the user is never reported
	/// as logged in, and user info returns fixed values.
	/// </summary>
	private class FacebookPluginDummy: FacebookPluginImp
	{
		public void Login (Action<string> successCallback, Action<string> failureCallback, Action<string > cancelCallback)
		{
			successCallback(string.Empty);
		}
		
		public string GetSNSName ()
		{
			return "facebook";
		}

		public bool IsLogin()
		{
			return false;
		}

		public bool IsAvailable()
		{
			return true;
		}
		
		public void Logout ()
		{
		}

		public void UserInfo (Action<SNSUserData> userdataCallback, Action<string> errorCallback)
		{
			FacebookUserData userData = new FacebookUserData("123456789012345", "FBDammy");
			
			userdataCallback(userData);
		}

		public bool PresentTweetView(string msg, string url, string photoUrl)
		{
			return false;
		}
        public bool CanGetAccessToken()
        {
            return false;
        }
        public string GetAccessToken()
        {
            return string.Empty;
        }
	}
	
	private class FacebookPluginOnSDK: FacebookPluginImp
	{
		bool isInit;

		/// <summary>
		/// Checks FB.IsLoggedIn again after a 0.3 delay through DelayAction, up to limit times (30
		/// by default). It reports true as soon as the flag is set and false once the retries run
		/// out.
		/// </summary>
		void FBLoginBusyLoop(Action<bool> action, int limit=30, int count=0)
		{
			if (FB.IsLoggedIn) {
				action(true);
			}else if (limit > count) {
				DelayAction.Delay(()=>{
					FBLoginBusyLoop(action, limit, count+1);
				}, 0.3f);
			}else {
				action(false);
			}
		}

		public void Login(Action<string> successCallback, Action<string> failureCallback, Action<string> cancelCallback)
		{
			// The counter lets loginAction call FB.Login only on its first run; later runs just
			// increase it.
			int i=0;
			Action loginAction = ()=>{
				if(i==0) {
					FB.Login("email", delegate(FBResult result) {
						if (string.IsNullOrEmpty(result.Error))
						{
							// Success is reported only once FB.IsLoggedIn turns true within the
							// polling limit; otherwise the failure callback runs.
							FBLoginBusyLoop((success)=>{
								if (success) {
									successCallback(string.Empty);
								}else {
									failureCallback("Facebook login failed");
								}
							});
						}
						else
						{
							failureCallback(result.Error);
						}
					});
				}
				i++;
			};

			// If already logged in, succeed at once; if initialized, log in directly. Otherwise
			// FB.Init runs first and the login follows in its completion callback, which also sets
			// isInit so later calls skip Init.
			if (FB.IsLoggedIn) {
				successCallback(string.Empty);
			}else if (isInit) {
				loginAction();
			}else {
				// already initializedの場合が不明なため、ここでloginしとく
				FB.Init(() => {
					isInit = true;
					loginAction();
				});
			}
		}
		
		public void Logout ()
		{
			if (FB.IsLoggedIn) {
				FB.Logout();
			}
		}

        public bool CanGetAccessToken()
        {
            return true;
        }

        public string GetAccessToken()
        {
            return FB.AccessToken;
        }

        public bool IsLogin ()
		{
			return FB.IsLoggedIn;
		}

		public bool IsAvailable ()
		{
			return true;
		}

		public string GetSNSName() {
			return "facebook";
		}
		
		public void UserInfo (Action<SNSUserData> userdataCallback, Action<string> errorCallback) {
			// Asks /me for picture, name, id and the name parts in the en_US locale;
			// FacebookUserData keeps only id and first_name.
			Dictionary<string, string> query = new Dictionary<string, string>()
			{
				{"locale", "en_US"},
				{"fields", "picture,name,id,first_name,middle_name,last_name"}
			};
			
			FB.API("/me", HttpMethod.GET, delegate(FBResult result)
			{
				if (string.IsNullOrEmpty(result.Error))
				{
					JSONObject json = new JSONObject(result.Text.ToString());
					
					userdataCallback(new FacebookUserData(json));
				}
				else
				{
					errorCallback(result.Error);
				}
			}, query );
		}

		public bool PresentTweetView(string msg, string url, string photoUrl)
		{
			// The two Feed calls differ only in whether the photo URL is passed as picture; the
			// result callback does nothing, and the method always returns false.
			if (!string.IsNullOrEmpty(photoUrl))
			{
				FB.Feed(linkCaption: string.Empty,
						picture: photoUrl,
				        mediaSource: string.Empty,
				        linkDescription: msg,
				        link: url,
				        linkName: string.Empty,
				        actionName: string.Empty,
				        actionLink: string.Empty,
				        toId: string.Empty,
				        callback: delegate(FBResult result ){ return;  }
						);
			}else{
				FB.Feed(linkCaption: string.Empty,
						picture: string.Empty,
						mediaSource: string.Empty,
						linkDescription: msg,
						link: url,
						linkName: string.Empty,
						actionName: string.Empty,
						actionLink: string.Empty,
						toId: string.Empty,
						callback: delegate(FBResult result ){ return; }
						);
			}

			return false;
		}
	}

	/// <summary>
	/// Static, so every instance shares one SDK-backed implementation, created on the first
	/// Plugin() call.
	/// </summary>
	private static FacebookPluginImp sns = null;
	protected override SNSPluginImp Plugin()
	{
		if (sns == null)
		{
			sns = new FacebookPluginOnSDK();
		}
		return sns;
	}
	
	public class FacebookUserData: SNSUserData
	{
		string id;
		string name;
		
		public FacebookUserData(JSONObject json)
		{
			id = json["id"].str;
			// The display name is first_name, not the full name.
			name = json["first_name"].str;
		}
		
		public FacebookUserData(string id, string name)
		{
			this.id   = id;
			this.name = name;
		}
		
		public string GetSNSName ()
		{
			return "facebook";
		}

		public string GetID ()
		{
			return id;
		}

		public string GetName ()
		{
			return name;
		}

		public string GetIconURL ()
		{
			// The icon URL is the Graph picture endpoint for this id at normal size.
			return "https://graph.facebook.com/" + GetID() + "/picture?type=normal";
		}
	}
	
	bool SNSPlugin.IsLogin()
	{
		return IsLogin ();
	}
	
	bool SNSPlugin.IsAvailable()
	{
		return IsAvailable ();
	}
	
	void SNSPlugin.UserInfo (Action<SNSUserData> userdataCallback, Action<string> errorCallback)
	{
		UserInfo(userdataCallback, errorCallback);
	}

	string SNSPlugin.GetSNSName(){
		return GetSNSName();
	}

	bool SNSPlugin.CanGetAccessToken()
	{
		return CanGetAccessToken();
	}
	
	string SNSPlugin.GetAccessToken()
	{
		return GetAccessToken();
	}
	
	void SNSPlugin.Logout()
	{
		Logout();
	}




	/// <summary>
	/// Only a text response whose JSON has a "request" field counts as success. Error, texture and
	/// empty responses just set a local response string. On success the stored JSON is cleared and
	/// actionCallBack runs.
	/// </summary>
	void FBCallBack(FBResult result)
	{

		bool isSuccess = false;

		string response = null;
		Texture2D texture = null;
		
		if (!string.IsNullOrEmpty(result.Error))
		{
			response = "Error Response:\n" + result.Error;
		}
		else if (!string.IsNullOrEmpty(result.Text))
		{
			response = "Success Response:\n" + result.Text;
			responseJSON = new JSONObject(result.Text);
			isSuccess = (responseJSON.HasField("request")) ? true : false;
		}
		else if (result.Texture != null)
		{
			texture = result.Texture;
			response = "Success Response: texture\n";
		}
		else
		{
			response = "Empty Response\n";
		}

		if (isSuccess)
		{
			responseJSON = null;
			actionCallBack();
		}
	}

	void sendAppRequest(string sendMessage, List<object> FriendSelectorFilters, int maxRecipient, string title) {
		// An empty filter list goes to the SDK as null, and the result comes back through
		// FBCallBack.
		FB.AppRequest(
			message: sendMessage,
			to: null,
			filters: (FriendSelectorFilters.Count > 0) ? FriendSelectorFilters : null,
			excludeIds: null,
			maxRecipients: maxRecipient,
			data: string.Empty,
			title: title,
			callback: FBCallBack
			);
	}

	public void AppRequest(string sendMessage, List<string> friendFilter, int maxRecipient, string title, Action SuccessCallback)
	{
		List<object> FriendSelectorFilters = new List<object>();

		if (friendFilter != null && friendFilter.Count > 0) {
			foreach(string str in friendFilter) {
				FriendSelectorFilters.Add(str);
			}
		}

		// Kept in a single field, so a second AppRequest made before the first completes replaces
		// the callback the first one would run.
		actionCallBack = SuccessCallback;

		FacebookPluginImp sns = (FacebookPluginImp)Plugin();
		if(IsLogin())
		{
			sendAppRequest(sendMessage, FriendSelectorFilters, maxRecipient, title);
		}
		else
		{
			// Login failure and cancel do nothing, so the request is dropped without notice if
			// login doesn't succeed.
			sns.Login(
				str=>{
					sendAppRequest(sendMessage, FriendSelectorFilters, maxRecipient, title);
				},
				str=>{},
				str=>{}
				);
		}
	}

	public void PresentTweetView(string msg, string url="", string photoUrl="")
	{
		FacebookPluginImp sns = (FacebookPluginImp)Plugin();
		if(IsLogin())
		{
			sns.PresentTweetView(msg, url, photoUrl);
		}
		else
		{
			// Same log-in-then-repeat pattern as AppRequest; the result of the post is discarded.
			sns.Login(
				str=>{
					sns.PresentTweetView(msg, url, photoUrl);
				},
				str=>{},
				str=>{}
				);
		}
	}
}
