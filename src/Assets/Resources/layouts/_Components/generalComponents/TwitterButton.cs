// Twitter share button, FacebookButton's twin: Click() tweets the message set with SetMessage() (no target needed).
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using VelteVia;

public class TwitterButton : MonoBehaviour {
	static string msg = string.Empty;
	static string url = string.Empty;
	static bool isScreenShot;

	public static void SetMessage(string _msg, string _url = "", bool _isScreenShot = false) {
		msg = _msg;
		url = _url;
		isScreenShot = _isScreenShot;
	}

	public static void SetMessageWithDefaultURL(string _msg, Dictionary<string,string> _info, bool _isScreenShot = false) {
		SetMessage(_msg, WebServerEnvironment.Page.SharedLink(_info), _isScreenShot);
	}

	// Twitter attaches a local image file. Nothing is rendered here, so no screenshot is taken: one is attached only if its file exists.
	public static string ScreenShotPath { get { return Path.Combine(Application.persistentDataPath, "tweet_screenshot.png"); } }

	public void Click() {
		string imgPath = isScreenShot && File.Exists(ScreenShotPath) ? ScreenShotPath : string.Empty;
		SingletonMonoBehaviour<TwitterPlugin>.Instance.PresentTweetView(msg, url, imgPath);
	}
}
