// Stands in for Stan's Assets "Android Native Plugin" (older API): AndroidNative's native popup, logged instead.
using UnityEngine;

public static class AndroidNative {
	public static void showMessage(string title, string message) { Debug.Log("AndroidNative.showMessage: " + title + ": " + message); }
}
