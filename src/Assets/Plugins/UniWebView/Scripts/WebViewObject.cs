/*
 * Wraps a UniWebView component that Init adds to the same GameObject, and sends page messages and
 * close requests to the one callback. Show, Hide, Load and EvaluateJS need Init to have run first,
 * because webView is null until then. The close button setting is only stored here.
 */
using UnityEngine;
using SpicyPixel.Threading;
using System;

public class WebViewObject : MonoBehaviour {
	public Action<string> callback = null;
	UniWebView webView = null;
	bool close_button_enabled = true;

	public void PrepareLoad (bool isOldScene) {
	}
	
	public void SetMaskViewVisibility(bool v) {
	}
	
	
	public void Init(){
		webView = gameObject.AddComponent<UniWebView>();
		webView.backButtonEnable = true;
		// Incoming page messages are passed to callback as their raw text.
		webView.OnReceivedMessage += OnReceivedMessage;
		webView.OnLoadComplete += OnLoadComplete;
		webView.OnWebViewShouldClose += OnWebViewShouldClose;
		webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
		webView.loadOnStart = true;
		webView.SetTransparentBackground (false);
		webView.autoShowWhenLoadComplete = true;
	}
	
	public bool IsInit() {
		if (webView != null) return true;
		else return false;
	}
	
	void OnDestroy(){
	}
	
	public void SetMargins (int left, int top, int right, int bottom) {
	}
	
	public bool GetCloseButtonVisibility () {
		return close_button_enabled;
	}
	public void SetCloseButtonVisibility(bool v) {
		close_button_enabled = v;
	}
	
	public void SetVisibility(bool v) {
		if (v) {
			webView.Show();
		}else{
			webView.Hide();
		}
	}
	
	
	public void LoadURL(string url){
		webView.Load(url);
	}


	public void LoadPOSTURL(string url, string body){
		webView.url = url;
	}
	
	
	public void EvaluateJS(string js) {
		webView.EvaluatingJavaScript (js);
	}
	
	public void CallFromJS(string message) {
		if(callback != null)
			callback(message);
	}

	void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) {
		callback(message.rawMessage);
	}

	void OnLoadComplete(UniWebView webView, bool success, string errorMessage) {
		if (success){
			webView.Show ();
		}
	}

	/// <summary>
	/// Turns the native close request into a "close" message for the navigator, then lets the view
	/// close.
	/// </summary>
	bool OnWebViewShouldClose(UniWebView _webView) {
		callback("close");
		return true;
	}

	void OnEvalJavaScriptFinished(UniWebView webView, string result) {
	}

	void Update(){
	}
	
	/// <summary>
	/// Destroys the current component at once, then Init attaches a new one with fresh handlers.
	/// </summary>
	public void Reset(){
		if (webView!=null){
			DestroyImmediate (GetComponent<UniWebView>());
			webView = null;
		}
		Init ();
	}
	
}
