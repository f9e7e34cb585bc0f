// Stand-in for Unity's engine: the Android Java bridge. This is not Android: only the Java objects the game reaches are here,
// as plain C#, and any other class throws as Unity does off-device. UnityPlayer.currentActivity runs runOnUiThread at once,
// lends its "clipboard" service (it keeps the last ClipData set) and records the activities started (e.g. a share Intent);
// an Intent keeps its package, type and extras. com.onevcat.uniwebview.StorePluginObject stands in for the game's Google
// Play billing plug-in: it answers its GameObject (as UnitySendMessage) with the prices of the products in its catalogue,
// in the shape ShopCell reads, and answers every purchase unpaid: no payment can be made here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable {
		const string Activity = "android.app.Activity", Clipboard = "android.content.ClipboardManager", Intent = "android.content.Intent";
		const string Billing = "com.onevcat.uniwebview.StorePluginObject";
		/// <summary>The text on the clipboard, and the activities started (newest last).</summary>
		public static string ClipboardText;
		public static readonly List<AndroidJavaObject> StartedActivities = new List<AndroidJavaObject>();
		/// <summary>The app's in-app products on Google Play and their prices.</summary>
		static readonly Dictionary<string, string> catalogue = new Dictionary<string, string> {
			{ "jp.co.ixvorio.backgammon.chip10000", "¥120" }, { "jp.co.ixvorio.backgammon.chip60000", "¥600" }, { "jp.co.ixvorio.backgammon.beginner_pack", "¥360" } };

		public readonly string className;
		public readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		public AndroidJavaObject(string className, params object[] args) : this(className, className == Intent || className == Billing) { }
		internal AndroidJavaObject(string className, bool known) {
			if (!known) throw Fail(className);
			this.className = className;
		}
		internal static Exception Fail(string what) { return new Exception("AndroidJavaObject: Java (" + what + ") is only available on Android"); }
		public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return (T)Invoke(methodName, args); }
		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)Invoke(methodName, args); }
		public T GetStatic<T>(string fieldName) { return (T)Invoke(fieldName, new object[0]); }
		public void Dispose() { }

		object Invoke(string method, object[] args) {
			switch (className + "." + method) {
			case "com.unity3d.player.UnityPlayer.currentActivity": return new AndroidJavaObject(Activity, true);
			case Activity + ".runOnUiThread": ((AndroidJavaRunnable)args[0])(); return null;
			case Activity + ".getSystemService": return new AndroidJavaObject(Clipboard, (string)args[0] == "clipboard");
			case Activity + ".startActivity":
				StartedActivities.Add((AndroidJavaObject)args[0]);
				Debug.Log("startActivity: " + args[0]);
				return null;
			case "android.content.ClipData.newPlainText": return With(new AndroidJavaObject("android.content.ClipData", true), "label", args[0], "text", args[1]);
			case Clipboard + ".setPrimaryClip":
				ClipboardText = (string)((AndroidJavaObject)args[0]).fields["text"];
				Debug.Log("clipboard: " + ClipboardText);
				return null;
			case Intent + ".setPackage": case Intent + ".setType": return With(this, method.Substring(3).ToLowerInvariant(), args[0]);
			case Intent + ".putExtra": return With(this, (string)args[0], args[1]);
			case Intent + ".createChooser": return With(new AndroidJavaObject(Intent, true), "action", "android.intent.action.CHOOSER", "android.intent.extra.INTENT", args[0], "android.intent.extra.TITLE", args[1]);
			case Billing + ".Initialize": fields["gameObject"] = args[0]; return null;
			case Billing + ".GetProduct":
				var products = JsonSerializer.Deserialize<string[]>((string)args[0]).Where(catalogue.ContainsKey)
					.Select(id => new Dictionary<string, string> { { "productIdentifier", id }, { "formatPrice", catalogue[id] } });
				GameObject.Find((string)fields["gameObject"]).SendMessage("CallFromSKRequestSuccess", JsonSerializer.Serialize(products));
				return null;
			case Billing + ".Purchase":
				GameObject.Find((string)fields["gameObject"]).SendMessage("CallFromPaymentTransactionFail", "Payment declined: " + args[0] + " was not paid for.");
				return null;
			default: throw Fail(className + "." + method);
			}
		}

		static AndroidJavaObject With(AndroidJavaObject o, params object[] nameValues) {
			for (int i = 0; i < nameValues.Length; i += 2) o.fields[(string)nameValues[i]] = nameValues[i + 1];
			return o;
		}

		public override string ToString() { return className + " {" + string.Join(", ", fields.Select(f => f.Key + "=" + f.Value)) + "}"; }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className, className == "com.unity3d.player.UnityPlayer" || className == "android.content.ClipData") { }
	}
}
