// Base of the SNS plug-in components (FacebookPlugin, TwitterPlugin): a singleton that forwards every call to its backend, Plugin().
using System;
using UnityEngine;

/// <summary>
/// Plugin() is called anew on every forwarded call, so a subclass chooses which backend answers
/// each one.
/// </summary>
public abstract class SNSPluginMonoBehaviour<T> : VelteVia.SingletonMonoBehaviour<T> where T : MonoBehaviour {
	protected abstract SNSPluginImp Plugin();

	public bool IsLogin() { return Plugin().IsLogin(); }
	public bool IsAvailable() { return Plugin().IsAvailable(); }
	public void UserInfo(Action<SNSUserData> userdataCallback, Action<string> errorCallback) { Plugin().UserInfo(userdataCallback, errorCallback); }
	public string GetSNSName() { return Plugin().GetSNSName(); }
	public bool CanGetAccessToken() { return Plugin().CanGetAccessToken(); }
	public string GetAccessToken() { return Plugin().GetAccessToken(); }
	public void Logout() { Plugin().Logout(); }
	/// <summary>
	/// Login is declared by SNSPluginImp rather than SNSPlugin, so only the backend type returned
	/// by Plugin() exposes it.
	/// </summary>
	public void Login(Action<string> successCallback, Action<string> failureCallback, Action<string> cancelCallback) { Plugin().Login(successCallback, failureCallback, cancelCallback); }
}
