/*
 * Turns URLs from a web page into in-game actions. A URL that starts with the callback scheme,
 * such as "unity:store?product_info=...", has the scheme cut off and is split at '?' into an
 * action name and a query parsed into a Hashtable. It is then offered to
 * OverrideToUnityActionAndQuery and, if not taken there, dispatched by action name. Store,
 * purchase, sign-in and SNS actions start asynchronous work through store callbacks or coroutines.
 * They report their results back through the protected virtual hooks that a subclass overrides.
 * The static query helpers at the end can also be used on their own.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelteVia;

public abstract class ToUnityURLNavigator {

	#region アクション名の定数
	/// <summary>
	/// Action names are the URL path after the scheme, matched in LoadToUnityActionAndQuery.
	/// </summary>
	public static string UNITY_ACTION_NO_ACTION = "no_action";
	public static string UNITY_ACTION_SIGNUP_SUCCESS = "signup_success";
	public static string UNITY_ACTION_STORE = "store";
	public static string UNITY_ACTION_PURCHASE = "purchase";
	public static string UNITY_ACTION_SIMPLE_SIGNIN = "simple_signin";
	public static string UNITY_ACTION_FACEBOOK_SIGNIN = "facebook_signin";
	public static string UNITY_ACTION_TWITTER_SIGNIN = "twitter_signin";
	public static string UNITY_ACTION_GOOGLE_PLUS_SIGNIN = "google_plus_signin";
	public static string UNITY_ACTION_FACEBOOK_USER_INFO = "facebook_user_info";
	public static string UNITY_ACTION_TWITTER_USER_INFO = "twitter_user_info";
	public static string UNITY_ACTION_GET_URL = "get_url";
	public static string UNITY_ACTION_CLOSE = "close";
	public static string UNITY_ACTION_LOGOUT = "logout";
	public static string UNITY_ACTION_SOUND = "sound";
	public static string UNITY_ACTION_ALERT = "alert";
	public static string UNITY_ACTION_OPEN_EXTERN_URL = "extern";
	public static string UNITY_ACTION_BACK = "back";
	#endregion

	#region オーバライドで処理を定義するメソッド
	protected virtual void CompleteSignUp(bool create_user, string id, string password, string session_id, Hashtable query){}
	protected virtual void ReinputNameInSignUp(bool sns, string[] suggested_names){}
	protected virtual void CompleteSNSUserInfo(SNSPlugin plugin, bool success, string message){}
	protected virtual void CompleteLogout() {}
	protected virtual void CompleteGetProductData(string callback_url, string productsJson) {}
	protected virtual void CompleteProductPurchase(string jsonString) {}
	protected virtual void Alert(string msg) {}
	protected virtual void CloseThisScene(Hashtable query) {}
	protected virtual void SetIndicatorVisibility(bool visibility){}
	protected virtual void SetMaskViewVisibility(bool visibility) {}
	protected virtual bool OverrideToUnityActionAndQuery(string action, Hashtable q) { return false; }

	/// <summary>
	/// Coroutines need a MonoBehaviour host and this class is not one, so they run on the
	/// TwitterPlugin singleton. With none in the scene, Instance is null and starting a coroutine
	/// throws.
	/// </summary>
	MonoBehaviour AliveMonobehavior() {
		return SingletonMonoBehaviour<TwitterPlugin>.Instance;
	}

	TwitterPlugin tp { get { return SingletonMonoBehaviour<TwitterPlugin>.Instance;}}
	FacebookPlugin fb { get {return SingletonMonoBehaviour<FacebookPlugin>.Instance;}}
	GPGSPlugin gp { get {return SingletonMonoBehaviour<GPGSPlugin>.Instance;}}

	// Unity 側に移ってくる時に使われるURL上のスキーム。オーバーライドすることで使い分けが利く。
	protected virtual string UnityCallbackScheme() { return "unity:"; }

	#endregion

	#region Store         
	StorePlugin storePlugin;
	/// <summary>
	/// Reuses a GameObject named "StorePlugin" if one exists. Otherwise it creates one only when
	/// logged in, passing the session as the player ID. That name lets later calls find the object
	/// again, and StorePlugin.Initialize gives it to the native side as its reply target. When the
	/// user is not logged in and no such object exists, storePlugin stays null. This runs in the
	/// constructor and again before store and purchase actions, so a login after construction is
	/// picked up.
	/// </summary>
	void StorePluginSetup () {
		GameObject StorePluginObject = GameObject.Find ("StorePlugin");
		if (StorePluginObject != null) {
			storePlugin = StorePluginObject.GetComponent<StorePlugin> ();
		}

		if (storePlugin == null && VelteVia.SingletonMonoBehaviour<LoginInfo>.Instance.IsLogin()) {
			// StorePlugin
			storePlugin = new GameObject("StorePlugin").AddComponent<StorePlugin>();
			storePlugin.Initialize(VelteVia.SingletonMonoBehaviour<LoginInfo>.Instance.session, WebServerEnvironment.API.PurchaseCallbackURL());
		}
	}
	#endregion

	#region サインアップ
	/// <summary>
	/// Overload with a different parameter order; session_id is required, so a query without it
	/// throws here.
	/// </summary>
	void CompleteSignUp(string id, string password, bool create_user, Hashtable query) {
		string session_id = GetQueryValue (query, "session_id", true);
		CompleteSignUp (create_user, id, password, session_id, query);
	}
	#endregion

	public bool IsToUnityURL(string url) {
		return url.StartsWith (UnityCallbackScheme());
	}

	public string GetUnityActionAndQuery(string url) {
		// Assumes IsToUnityURL was true; with "unity:" the first six characters are removed.
		return url.Substring (UnityCallbackScheme().Length);
	}

	public bool LoadToUnityURL(string url){
		if (IsToUnityURL (url)) {
			LoadToUnityActionAndQuery (GetUnityActionAndQuery (url));
			return true;
		}
		return false;
	}

	public ToUnityURLNavigator(){
		StorePluginSetup ();
	}

	#region 課金処理
	/// <summary>
	/// The mask view stays shown until the store replies and is hidden for every result, including
	/// Cancel, which otherwise does nothing.
	/// </summary>
	public void Purchase(string pid) {
		SetMaskViewVisibility(true);
		storePlugin.Purchase (pid, (StorePlugin.PurchaseCallbackReult result, string response) => {
			switch (result) {
			case StorePlugin.PurchaseCallbackReult.Success: CompleteProductPurchase(response); break;
			case StorePlugin.PurchaseCallbackReult.Failure: Alert(response); break;
			case StorePlugin.PurchaseCallbackReult.Cancel: break;
			default: break;
			}
			SetMaskViewVisibility(false);
		});
	}

	/// <summary>
	/// Builds a JSON string array from the IDs with no escaping: [a, b] gives ["a","b"] and an
	/// empty list gives []. On failure the hook receives an empty callback URL and "error".
	/// </summary>
	public void OpenStore(string callback_url, ArrayList product_ids) {              
		string json = "[";
		for (int i = 0; i < product_ids.Count; ++i) {
			json += "\"" + product_ids [i] + "\"";
			if (i != product_ids.Count - 1) {
				json += ",";
			}
		}
		json += "]";

		SetIndicatorVisibility (true);
		storePlugin.GetProduct (json, (bool success, string products) => {
			if (success) {
				CompleteGetProductData(callback_url, products);
			} else {
				CompleteGetProductData(string.Empty, "error");
			}
			SetIndicatorVisibility (false);
		});
	}
	#endregion

	#region サインイン
	public void Signin(string callback, string name, string uuid, string password) {
		SetIndicatorVisibility(true);
		AliveMonobehavior().StartCoroutine(Login(callback, name, uuid, password));
	}

	public void SigninWithSNS(string callback, SNSPlugin sns, string uuid, string password) {
		SetIndicatorVisibility(true);
		// The indicator stays on through the SNS lookup and the server call; SignupEndProcess or
		// the SNS error path turns it off.
		GetSNSUserInfo (sns, (userdata) => {
			AliveMonobehavior().StartCoroutine(LoginWithSNSData(callback, uuid, password, sns, userdata));
		});
	}

	IEnumerator Login (string callback_url, string name, string uuid, string password) {
		WWW www = WebServerEnvironment.API.SignUp (callback_url, name, uuid, password);
		yield return www;

		SignupEndProcess (www);
	}

	IEnumerator LoginWithSNSData(string callback_url, string uuid, string password, SNSPlugin sns, SNSUserData userData) {
		WWW www = WebServerEnvironment.API.SignUPWithSNSWWW (callback_url, 
		                                                     uuid, 
		                                                     userData.GetName (), 
		                                                     userData.GetIconURL (), 
		                                                     password, 
		                                                     new WebServerEnvironment.API.SNSUnit(sns, userData));
		yield return www;

		SignupEndProcess (www);
	}

	/// <summary>
	/// Handles the signup reply in this order: network error, result true, reinput_name, reason
	/// "already_signup", then any other reason. The query field is URL-unescaped here and its
	/// values again by QueryToHashTable, so "a%3D1%26b%3D2" becomes {a: "1", b: "2"}. Missing
	/// fields raise exceptions that end in the "Server error" alert, and the indicator is hidden on
	/// every path.
	/// </summary>
	void SignupEndProcess(WWW www) {
		JSONObject obj = null;
		try {
			if (string.IsNullOrEmpty(www.error)) {
				obj = new JSONObject (www.text);
				bool result = obj ["result"].b;
				if (result) {
					string id = obj ["id"].str;
					string pw = obj ["password"].str;
					var q = QueryToHashTable(WWW.UnEscapeURL (obj ["query"].str));
					CompleteSignUp(id, pw, obj["create_user"].b, q);
				} else {
					var reason = obj ["reason"].str;
					// Checked before the reason, so a reply asking for a new name never reaches
					// the already_signup branch.
					if (obj.HasField("reinput_name") && obj["reinput_name"].b) {
						List<string> names = new List<string>();
						foreach(JSONObject name in obj["suggested_names"].list) {
							names.Add(name.str);
						}
						ReinputNameInSignUp(obj.HasField("sns") && obj["sns"].b, names.ToArray ());
					} else if (reason == "already_signup") {
						string id = obj ["id"].str;
						string pw = obj ["password"].str;
						var q = QueryToHashTable(WWW.UnEscapeURL (obj ["query"].str));
						CompleteSignUp(id, pw, false, q); // つないだが、ユーザは作られてない
					} else {
						Alert ("error : " + reason);
					}
				}
			} else {
				Alert ("Network error : " + www.error + www.url);
			}
		} catch(Exception) {
			Alert ("Server error");
		}

		SetIndicatorVisibility (false);
	}
	#endregion

	#region SNSUserInfo
	void GetSNSUserInfo_error_alert(string tag) {
		Alert ("SNS Sigup Error.(" + tag + ")");
	}

	/// <summary>
	/// Only the error path hides the indicator; on success, the caller's later work must hide it.
	/// </summary>
	public void GetSNSUserInfo(SNSPlugin sns, Action<SNSUserData> successCallback) {
		sns.UserInfo ((userData) => {
			successCallback(userData);
		}, (str) =>{
			GetSNSUserInfo_error_alert(str);
			SetIndicatorVisibility (false);
		});
	}

	public void UserInfo(string callback, SNSPlugin sns) {
		GetSNSUserInfo (sns, (userData) => {
			AliveMonobehavior().StartCoroutine(UserInfoWithSNSData(callback, sns, userData));
		});
	}

	IEnumerator UserInfoWithSNSData(string callback_url, SNSPlugin sns, SNSUserData userData) {
		SetIndicatorVisibility (true);
		WWW www = WebServerEnvironment.API.UserInfoWithSNSWWW (callback_url, 
		                                                       VelteVia.SingletonMonoBehaviour<LoginInfo>.Instance.session,
		                                                       new WebServerEnvironment.API.SNSUnit(sns, userData));
		yield return www;
		
		bool success = false;
		string message = string.Empty;
		if (string.IsNullOrEmpty (www.error)) {
			JSONObject responseJson = new JSONObject (www.text);
			success = responseJson["success"].b;
			if (!success) {
				// On failure, only the first entry of "errors" is passed on.
				message = responseJson ["errors"].list [0].str;
			}
		} else {
			message = www.error;
		}
		
		SetIndicatorVisibility (false);
		CompleteSNSUserInfo (sns, success, message);
	}
	#endregion

	#region HTTPReceivedPassed

	/// <summary>
	/// Actions are matched by string equality. google_plus_signin does nothing, and an unknown
	/// action throws ArgumentException. Handlers that read required query keys throw if those keys
	/// are missing.
	/// </summary>
	public void LoadToUnityActionAndQuery(string action, Hashtable q){
		if (action == UNITY_ACTION_NO_ACTION) {
			// 何もしない。
		} else if (action == UNITY_ACTION_BACK) {
			SceneManager.Instance.LoadOldScene ();
		} else if (action == UNITY_ACTION_OPEN_EXTERN_URL) {
			string url = GetQueryValue(q, "url", true);
			Application.OpenURL(url);
		} else if (action == UNITY_ACTION_SOUND) {
			// A missing loop key means the music loops.
			bool loop = GetQueryBoolValue (q, "loop", true);
			string bgm_name = GetQueryValue (q, "name", false);
			GameBGM.GetComponent().PlayMusic (bgm_name, loop);
		} else if (action == UNITY_ACTION_SIGNUP_SUCCESS) {
			string id = GetQueryValue(q, "id", false);
			string password = GetQueryValue(q, "password", false);
			bool create_user = GetQueryBoolValue(q, "create_user", false);
			CompleteSignUp(id, password, create_user, q);
		} else if (action == UNITY_ACTION_STORE) {
			StorePluginSetup();
			// product_info is URL-unescaped again after query parsing and must be JSON with a
			// product_ids array.
			JSONObject product_info = new JSONObject (WWW.UnEscapeURL ((string)q ["product_info"]));
			ArrayList product_ids = new ArrayList(product_info ["product_ids"].list.ConvertAll(id => id.str));
			string callback_url = product_info ["callback_url"] ? product_info ["callback_url"].str : string.Empty;
			OpenStore(callback_url, product_ids);
		} else if (action == UNITY_ACTION_PURCHASE) {
			StorePluginSetup();
			string pid = GetQueryValue(q, "product_id", false);
			SetMaskViewVisibility(true);
			Purchase (pid);
		} else if (action == UNITY_ACTION_SIMPLE_SIGNIN) {
			Signin(GetQueryValue(q, "callback_url", true), GetQueryValue(q, "name", true), GetQueryValue(q, "uuid", true), GetQueryValue(q, "password", true));
		} else if (action == UNITY_ACTION_FACEBOOK_SIGNIN) {
			SigninWithSNS(GetQueryValue(q, "callback_url", true), fb, GetQueryValue(q, "uuid", true), GetQueryValue(q, "password", true));
		} else if (action == UNITY_ACTION_TWITTER_SIGNIN) {
			SigninWithSNS(GetQueryValue(q, "callback_url", true), tp, GetQueryValue(q, "uuid", true), GetQueryValue(q, "password", true));
		} else if (action == UNITY_ACTION_GOOGLE_PLUS_SIGNIN) {
		} else if (action == UNITY_ACTION_FACEBOOK_USER_INFO) {
			UserInfo (GetQueryValue (q, "callback_url", true), fb);
		} else if (action == UNITY_ACTION_TWITTER_USER_INFO) {
			UserInfo (GetQueryValue (q, "callback_url", true), tp);
		} else if(action == UNITY_ACTION_ALERT){
			Alert(GetQueryValue(q,"message",true));
		} else if(action == UNITY_ACTION_CLOSE){
			CloseThisScene (q);
		} else if (action == UNITY_ACTION_LOGOUT) {
			VelteVia.SingletonMonoBehaviour<LoginInfo>.Instance.DeleteLoginInfo();
			CompleteLogout();
		} else if (action == UNITY_ACTION_GET_URL) {
			// After the fetch, next_action runs through the string overload, so it may carry its
			// own query and is offered to the override hook first.
			JSONObject json = new JSONObject (WWW.UnEscapeURL ((string)q ["data"]));
			string url = json.HasField ("url") ? json["url"].str : string.Empty;
			string next_action = json.HasField("next_action") ? json ["next_action"].str : string.Empty;
			new HTTPWWW ().GetURL (url, (WWW www) => {
				if (!string.IsNullOrEmpty(next_action)) {
					LoadToUnityActionAndQuery(next_action);
				}
			});
		} else {
			throw new ArgumentException();
		}
	}

	/// <summary>
	/// "store?x=1" gives action "store" and query "x=1", while "close" gives an empty query. With
	/// more than one '?', as in "a?b?c", the action is "a" and the query is empty.
	/// </summary>
	public void LoadToUnityActionAndQuery(string path_and_query){
		var pathAndQuery = path_and_query.Split ('?');
		var path = pathAndQuery.Length > 1 ? pathAndQuery[0] : path_and_query;
		var query = pathAndQuery.Length == 2 ? pathAndQuery[1] : string.Empty;
		var q = QueryToHashTable(query);

		if (OverrideToUnityActionAndQuery (path, q) == false) {
			LoadToUnityActionAndQuery (path, q);
		}
	}
	#endregion

	#region Query

	/// <summary>
	/// Same splitting rule: only a URL with exactly one '?' yields a query.
	/// </summary>
	public static Hashtable UrlToQueryHash(string url) {
		var urlqsa = url.Split ('?');
		var qs = (urlqsa.Length == 2) ? urlqsa [1] : "";
		return QueryToHashTable (qs);
	}

	/// <summary>
	/// Only an exact "true" or "false" parses. An empty or absent value gives default_value, and
	/// anything else, such as "True", throws.
	/// </summary>
	public static bool GetQueryBoolValue(Hashtable query, string key, bool default_value = false) {
		string str = GetQueryValue (query, key);
		if (string.IsNullOrEmpty (str)) {
			return default_value;
		}
		switch (str) {
		case "true": return true;
		case "false": return false;
		default: throw new Exception();
		}
	}
	
	public static string GetQueryValue(string query_string, string key) {
		return GetQueryValue (QueryToHashTable (query_string), key);
	}
	
	/// <summary>
	/// Absent keys give null unless required, in which case an exception is thrown.
	/// </summary>
	public static string GetQueryValue(Hashtable query_hash, string key, bool required = false){
		if (!query_hash.ContainsKey (key) && required) {
			throw new Exception (key + "not found");
		}

		return query_hash.ContainsKey (key) ? (string)query_hash [key] : null;
	}

	/// <summary>
	/// Splits on '&amp;' and then '=', unescaping values but not keys:
	/// "x=1&amp;y=%20&amp;z&amp;x=2" gives {x: "2", y: " ", z: ""}, because a later duplicate key
	/// overwrites the earlier one. In "a=b=c" only "b" is kept.
	/// </summary>
	public static Hashtable QueryToHashTable(string query){
		Hashtable hash = new Hashtable ();
		if (query.Length > 0) {
			var params_pairs = query.Split ('&'); 
			for(int i = 0; i < params_pairs.Length; ++i){
				var pair = params_pairs [i].Split ('=');
				hash [pair [0]] = pair.Length > 1 ? WWW.UnEscapeURL (pair [1]) : string.Empty;
			}
		}
		return hash;
	}

	#endregion
}
