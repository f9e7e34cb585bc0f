// Shares a screenshot: captures the screen and uploads it to the web server, answering the photo's URL (used as the Facebook feed picture).
using System;
using UnityEngine;

public static class ImageUploader {
	public static void UpdateImage(Action<string> onSuccess, Action<string> onError) {
		var screenshot = new Texture2D(Screen.width, Screen.height);
		screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		new HTTPWWW().PostURL(WebServerEnvironment.Host.MakeSecurePath("screenshots/upload?session_id={0}", LoginInfo.Instance.session), screenshot.EncodeToPNG(), www => {
			if (string.IsNullOrEmpty(www.error)) { onSuccess(new JSONObject(www.text)["url"].str); } else if (onError != null) { onError(www.error); }
		});
	}
}
