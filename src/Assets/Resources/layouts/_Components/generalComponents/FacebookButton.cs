/*
 * Static message, link and screenshot flag are shared by all button instances and must be set
 * through SetMessage before Click, which reads them to open the plugin's share view, uploading an
 * image first when the flag is set.
 */
using System.Collections.Generic;
using UnityEngine;
using VelteVia;

//Facebook共有ボタン
//SetMessage()で設定したメッセージを使う
//targetは不要
public class FacebookButton : MonoBehaviour
{
	static bool isScreenShot;
	
	public FacebookButton ()
	{
	}
	
	static string msg = string.Empty;
	
	static string url = string.Empty;
	
	public static void SetMessage(string _msg, string _url = "", bool _isScreenShot = false)
	{
		msg = _msg;
		url = _url;
		isScreenShot = _isScreenShot;
	}
	
	public static void SetMessageWithDefaultURL(string _msg, Dictionary<string,string> _info, bool _isScreenShot = false)
	{
		// The link is built from _info instead of passed directly.
		SetMessage(_msg, WebServerEnvironment.Page.SharedLink(_info), _isScreenShot);
	}
	
	public void Click()
	{
		if(isScreenShot) {
			// The share view opens from the success callback, with the uploaded photo's URL.
			ImageUploader.UpdateImage((photoUrl) => {
				SingletonMonoBehaviour<FacebookPlugin>.Instance.PresentTweetView (msg, url, photoUrl);
			},(error) => {
			});
		}else {
			SingletonMonoBehaviour<FacebookPlugin>.Instance.PresentTweetView (msg, url, string.Empty);
		}
	}
}
