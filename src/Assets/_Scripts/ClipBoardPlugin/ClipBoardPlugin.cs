/*
 * Copies text to the Android clipboard. Copy gets the current activity through UnityPlayer, then
 * posts a runnable to the UI thread that builds a plain-text ClipData and sets it as the primary
 * clip.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class ClipBoardPlugin : MonoBehaviour {
	[DllImport ("__Internal")]
	static extern void _get_clipboard (string go);

	/// <summary>
	/// Exceptions thrown while finding the activity or posting the runnable are dropped here. The
	/// runnable itself runs later on the UI thread, outside this try block.
	/// </summary>
	public static void Copy (string inviteCode)
	{
		try {
			AndroidJavaClass      unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject	  activity    = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			
			activity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
				AndroidJavaObject clipboard = activity.Call<AndroidJavaObject>("getSystemService","clipboard");
				AndroidJavaClass clipClass = new AndroidJavaClass("android.content.ClipData");
				AndroidJavaObject org = clipClass.CallStatic<AndroidJavaObject>("newPlainText","simple text",inviteCode);
				clipboard.Call("setPrimaryClip",org);
			}));
		} catch (System.Exception) {}
	}
}
