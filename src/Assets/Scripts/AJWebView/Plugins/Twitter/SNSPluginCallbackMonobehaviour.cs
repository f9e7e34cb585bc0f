// The GameObject the native Twitter plug-in sends its answers to (UnitySendMessage(goName, method, json)); each answer goes to its callback.
using System;
using UnityEngine;

public class SNSPluginCallbackMonobehaviour : MonoBehaviour {
	public Action<string> twGetGrantedCallback;
	public Action<string> twGetAccountDataCallback;
	public Action<string> twUserInfoCallback;

	public static SNSPluginCallbackMonobehaviour CreateCallbackObject(string goName, GameObject parent) {
		GameObject go = new GameObject(goName);
		if (parent != null) { go.transform.parent = parent.transform; }
		return go.AddComponent<SNSPluginCallbackMonobehaviour>();
	}

	// Receivers named by the native side.
	public void TwGetGranted(string json) { Call(twGetGrantedCallback, json); }
	public void TwGetAccountData(string json) { Call(twGetAccountDataCallback, json); }
	public void TwUserInfo(string json) { Call(twUserInfoCallback, json); }

	static void Call(Action<string> callback, string json) { if (callback != null) { callback(json); } }
}
