/*
 * Sets up the shared web view when the scene starts and links it to a ToUnityURLNavigator. The web
 * view's callback sends each page message to a newly created navigator, which turns actions into
 * web view calls, alerts or scene changes. Start runs in a fixed order: the WillStart hook, the
 * callback, one-time Init, margins, PrepareLoad, loading the URL, showing the view, the close
 * button, then the DidStart hook. The page loaded is the static url, or the signup page when url
 * is empty. Subclasses can replace the navigator or the hooks.
 */
using UnityEngine;
using System.Collections;
using WebServerEnvironment;
using System;
using SpicyPixel.Threading;
using VelteVia;


public class WebViewPlugin : MonoBehaviour {
	/// <summary>
	/// Read in Start. When it is empty the signup page is used, and nothing here clears it
	/// afterwards.
	/// </summary>
	public static string url = string.Empty;

	/// <summary>
	/// null when no SingleWebViewObject singleton exists. OnDestroy checks for this case.
	/// </summary>
	protected WebViewObject webViewObject {
		get {
			return VelteVia.SingletonMonoBehaviour<SingleWebViewObject>.Instance == null ? null : VelteVia.SingletonMonoBehaviour<SingleWebViewObject>.Instance.webViewObject;
		}
	}
	/// <summary>
	/// Returns a new navigator on each call, so no state is kept between messages.
	/// </summary>
	protected virtual ToUnityURLNavigator toUnityURLNavigator(){
		return new WebViewSampleToUnityURLNavigator(webViewObject, this);
	}

	protected void ReceiveToUnityActionAndQuery(string path_and_query){
		this.toUnityURLNavigator().LoadToUnityActionAndQuery(path_and_query);
	}

	protected virtual void WillStart(){
		
	}

	protected virtual void DidStart(){
		
	}

	void Start (){
		this.WillStart();
		
		// Installed before Init, so messages from the page already have a handler once the
		// UniWebView subscribes.
		webViewObject.callback = (string msg)=>{
			ReceiveToUnityActionAndQuery(msg);
			return ;
		};
		
		// IsInit is true once a UniWebView is attached, so a view shared across scenes is
		// initialized only once.
		if (!webViewObject.IsInit()) {
			webViewObject.Init ();
		}
		webViewObject.SetMargins (0,0,0,0);
		bool isOldScene = SingletonMonoBehaviour<SceneManager>.Instance.IsCurrentSceneFromLoadOldScene();
		webViewObject.PrepareLoad(isOldScene);

		string url_ = string.IsNullOrEmpty(url) ? Page.Signup() : url;
		// The query is parsed from the initial URL before branching, so close_button_hidden
		// applies in all three branches.
		Hashtable query = ToUnityURLNavigator.UrlToQueryHash(url_);

		// When coming back through LoadOldScene, nothing is loaded and the view keeps its current
		// page.
		if (isOldScene) {
		} else if (toUnityURLNavigator().IsToUnityURL(url_)) {
			toUnityURLNavigator().LoadToUnityActionAndQuery(toUnityURLNavigator().GetUnityActionAndQuery(url_));
		} else {
			webViewObject.LoadURL(url_);
		}
		webViewObject.SetVisibility(true);
		
		// Defaults to false, so the close button is shown unless the query asks to hide it.
		bool close_button_hidden = ToUnityURLNavigator.GetQueryBoolValue(query, "close_button_hidden", false);
		webViewObject.SetCloseButtonVisibility (!close_button_hidden);
		this.DidStart();
	}
	/// <summary>
	/// Only hides the view and its close button, because the view belongs to the shared singleton.
	/// </summary>
	void OnDestroy (){
		if (webViewObject!=null) {
			webViewObject.SetVisibility(false);
			webViewObject.SetCloseButtonVisibility(false);
		}
	}
	
	/// <summary>
	/// The navigator that toUnityURLNavigator returns by default. Each completion is reported
	/// through Alert.
	/// </summary>
	public class WebViewSampleToUnityURLNavigator: WebViewDefaultToUnityURLNavigator
	{

		public WebViewSampleToUnityURLNavigator(WebViewObject webViewObject, WebViewPlugin webViewPlugin): base(webViewObject, webViewPlugin) {

		}

		protected override void CompleteSignUp(bool create_user, string id, string password, string session_id, Hashtable query) {
			Alert("Signup Success!" + (create_user ? " create_account" : " login"));
		}

		protected override void CompleteLogout(){
			Alert("Logout");
		}

		protected override void CompleteGetProductData (string callback_url, string productsJson){
			Alert("Success!" + productsJson);
		}
		protected override void CloseThisScene (Hashtable query)
		{
			Alert("close");
		}
		protected override void CompleteProductPurchase(string jsonString) {
			Alert("Purchase Success" + jsonString);
		}
		/// <summary>
		/// Empty, so unlike the base version it neither runs window.alert nor hides the indicator.
		/// </summary>
		protected override void Alert(string msg) {
		}

	}


	/// <summary>
	/// Turns navigator callbacks into web view operations: JavaScript calls, page loads and scene
	/// changes.
	/// </summary>
	public class WebViewDefaultToUnityURLNavigator : ToUnityURLNavigator
	{
		protected WebViewObject webViewObject;
		protected WebViewPlugin webViewPlugin;


		public WebViewDefaultToUnityURLNavigator(WebViewObject webViewObject, WebViewPlugin webViewPlugin) {
			this.webViewObject = webViewObject;
			this.webViewPlugin = webViewPlugin;
		}

		/// <summary>
		/// Ignores the suggested names and asks the page's script to prompt for a name again.
		/// </summary>
		protected override void ReinputNameInSignUp(bool sns, string[] suggested_names){
			webViewObject.EvaluateJS("session_js.reinput_name()");
		}

		protected override void CompleteSignUp(bool create_user, string id, string password, string session_id, Hashtable query) {
		}

		/// <summary>
		/// Wraps the products as {"products_json": ...}; for example "[]" becomes
		/// {"products_json":[]}. The result and the session are escaped and loaded on the callback
		/// URL. An empty callback_url does nothing.
		/// </summary>
		protected override void CompleteGetProductData (string callback_url, string productsJson){
			string json2 = "{\"products_json\":" + productsJson + "}";
			if (!string.IsNullOrEmpty(callback_url)) {
				string url = string.Format("{0}?info={1}&session_id={2}", callback_url, WWW.EscapeURL(json2), WWW.EscapeURL(LoginInfo.Instance.session));
				webViewObject.LoadURL(url);
			}
		}

		/// <summary>
		/// Updates the close button from each action's query before the base handling, and returns
		/// the base result.
		/// </summary>
		protected override bool OverrideToUnityActionAndQuery(string action, Hashtable q)
		{
			bool close_button_hidden = ToUnityURLNavigator.GetQueryBoolValue(q, "close_button_hidden", false);
			webViewObject.SetCloseButtonVisibility (!close_button_hidden);
			return base.OverrideToUnityActionAndQuery(action, q);
		}

		protected override void CloseThisScene (Hashtable query)
		{
			SingletonMonoBehaviour<SceneManager>.Instance.LoadOldScene();
		}

		protected override void CompleteProductPurchase(string jsonString) {
		}

		protected override void Alert(string msg) {
			// Removes backslashes and then escapes single quotes so that the message fits in a
			// single-quoted JavaScript string; for example It's becomes It\'s.
			webViewObject.EvaluateJS("window.alert('" + msg.Replace("\\","").Replace("'","\\'") + "')");
			this.SetIndicatorVisibility(false);

		}
		/// <summary>
		/// Both this and SetMaskViewVisibility map onto the web view's mask view.
		/// </summary>
		protected override void SetIndicatorVisibility(bool visibility) {
			webViewObject.SetMaskViewVisibility(visibility);

		}
		
		protected override void SetMaskViewVisibility(bool visibility) {
			webViewObject.SetMaskViewVisibility(visibility);
		}

	}

}
