// Stand-in for UniWebView (onevcat, 1.x/2.x API): a web view that fetches its page over HTTP and keeps the text, rendering
// nothing; JavaScript is logged, not run. A link of the page's unity: scheme reaches the game as a message.
using System;
using System.Collections;
using UnityEngine;

public struct UniWebViewMessage {
	public readonly string rawMessage; // the link less its scheme: action?query
	public UniWebViewMessage(string rawMessage) { this.rawMessage = rawMessage; }
}

public class UniWebView : MonoBehaviour {
	public string url;
	public bool backButtonEnable, loadOnStart, autoShowWhenLoadComplete;
	public string text { get; private set; } // the page as it came
	public bool shown { get; private set; }

	public event Action<UniWebView, UniWebViewMessage> OnReceivedMessage;
	public event Action<UniWebView, bool, string> OnLoadComplete;
	public event Func<UniWebView, bool> OnWebViewShouldClose;
	public event Action<UniWebView, string> OnEvalJavaScriptFinished;

	public void SetTransparentBackground(bool transparent) { }
	public void Show() { shown = true; }
	public void Hide() { shown = false; }

	public void Load(string url) {
		this.url = url;
		StartCoroutine(Fetch(url));
	}

	IEnumerator Fetch(string url) {
		var www = new WWW(url);
		yield return www;
		text = www.text;
		if (OnLoadComplete != null) { OnLoadComplete(this, www.error == null, www.error); }
	}

	public void EvaluatingJavaScript(string js) { Debug.Log("UniWebView.EvaluatingJavaScript: " + js); }

	// The page follows a link: unity:action?query comes to the game as the message action?query.
	public void Follow(string link) {
		if (OnReceivedMessage != null) { OnReceivedMessage(this, new UniWebViewMessage(link.Substring(link.IndexOf(':') + 1))); }
	}
}
