/*
 * Bridges in-app store calls to a native plugin and routes its replies back to C# callbacks.
 * Initialize picks an implementation and hands it this GameObject's name. The native side later
 * calls the CallFrom* methods on that object by name, and those invoke the callback stored by the
 * latest GetProduct or Purchase. Only one callback of each kind is held, so a new request replaces
 * any still waiting. The dummy implementations skip native code and send canned replies straight
 * back through SendMessage.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

 public class StorePlugin : MonoBehaviour {

 	/*
	 * =====================
	 * === インタフェース ===
	 * =====================
	 */
	public interface StorePluginInterface {
		/// <summary>
		/// gameObjectName names the object that will receive the CallFrom* messages.
		/// </summary>
		void Initialize(string gameObjectName, string playerID, string callbackURL);
		void GetProduct (string json);
		void Purchase(string productID);
	}

 	/*
	 * ===========================
	 * === インタフェースの実装 ===
	 * ===========================
	 */
	public class StorePluginIOS : StorePluginInterface {
		
		[DllImport("__Internal")] private static extern void _StorePlugin_Init(string go, string uid, string callbackURL);
		public void Initialize(string go, string playerID, string callbackURL) {
			_StorePlugin_Init(go, playerID, callbackURL);
		}

		[DllImport("__Internal")] private static extern void _StorePlugin_GetProduct(string json);
		public void GetProduct(string json) {
			_StorePlugin_GetProduct (json);
		}

		[DllImport("__Internal")] private static extern int _StorePlugin_Purchase(string productID);
		public void Purchase(string productID) {
			_StorePlugin_Purchase (productID);
		}
	}

	/// <summary>
	/// Stands in for iOS without native code: it stores the object name and answers every request
	/// at once through SendMessage with fixed JSON.
	/// </summary>
	public class StorePluginIOSDummy : StorePluginInterface {
		string gameObjectName;

		/// <summary>
		/// Looked up by name on each use; if no object has that name, Find returns null and the
		/// SendMessage call throws.
		/// </summary>
		GameObject gameObject { get {return GameObject.Find(gameObjectName); }}

		public void Initialize(string go, string playerID, string callbackURL) {
			gameObjectName = go;
		}

		public void GetProduct(string json) {
			// Sent back as the product list reply, whatever json was requested.
			string productsJson = "[{\"localizedTitle\":\"afdsfdaadfssdfasdsfafds\",\"price\":85000,\"priceLocale\":\"ja_JP@currency=JPY\",\"localizedDescription\":\"afdsfdaadfssdfasdsfafds\",\"formatPrice\":\"￥85,000\",\"productIdentifier\":\"jp.co.ixvorio.backgammon.ace20000\"},{\"localizedTitle\":\"dsafdfsaafsdassdf\",\"price\":85,\"priceLocale\":\"ja_JP@currency=JPY\",\"localizedDescription\":\"dsafdfsaafsdassdf\",\"formatPrice\":\"￥85\",\"productIdentifier\":\"jp.co.ixvorio.backgammon.ace600\"},{\"localizedTitle\":\"afdsfdaadfssdfasdsfafds\",\"price\":85000,\"priceLocale\":\"ja_JP@currency=JPY\",\"localizedDescription\":\"afdsfdaadfssdfasdsfafds\",\"formatPrice\":\"￥85,000\",\"productIdentifier\":\"jp.co.ixvorio.backgammon.beginner_pack\"}]";
			gameObject.SendMessage("CallFromSKRequestSuccess", productsJson);
		}

		public void Purchase(string productID) {
			// Reports success every time, so purchaseCallback receives Success with
			// {"result":true}.
			gameObject.SendMessage("CallFromPaymentTransactionSuccess", "{\"result\":true}");
		}
	}

	public class StorePluginAndroid : StorePluginInterface {
		private AndroidJavaObject storePlugin;

		/// <summary>
		/// Initialize must run before GetProduct or Purchase, because both call the Java object
		/// created here.
		/// </summary>
		public void Initialize(string go, string playerID, string callbackURL) {
			storePlugin = new AndroidJavaObject("com.onevcat.uniwebview.StorePluginObject");
			storePlugin.Call ("Initialize", new object[]{go, playerID, callbackURL});
		}

		public void GetProduct (string json) {
			storePlugin.Call("GetProduct", new object[]{json});
		}

		public void Purchase(string productID) {
			storePlugin.Call("Purchase", productID);
		}
	}

	public class StorePluginAndroidDummy : StorePluginInterface {
		string gameObjectName;

		GameObject gameObject { get {return GameObject.Find(gameObjectName); }}

		public void Initialize(string go, string playerID, string callbackURL) {
			gameObjectName = go;
		}

		public void GetProduct(string json) {
			string productsJson = "[{\"localizedTitle\":\"afdsfdaadfssdfasdsfafds\",\"priceLocale\":\"ja_JP@currency=JPY\",\"localizedDescription\":\"afdsfdaadfssdfasdsfafds\",\"price\":\"¥85,000\",\"productId\":\"jp.co.ixvorio.backgammon.ace100\"}]";
			gameObject.SendMessage("CallFromSKRequestSuccess", productsJson);
		}

		public void Purchase(string productID) {
			gameObject.SendMessage("CallFromPaymentTransactionSuccess", "{\"result\":true}");
		}
	}

	public enum PurchaseCallbackReult { Success, Failure, Cancel }

	/// <summary>
	/// Set by GetProduct and Purchase and called from the CallFrom* handlers; a reply that arrives
	/// before any request finds it null.
	/// </summary>
	Action<bool,string> getProductCallback;
	Action<PurchaseCallbackReult, string> purchaseCallback;

	StorePluginInterface storePlugin;

	public void Initialize(string playerID, string callbackURL) {
		// The Android implementation is used here regardless of platform.
		storePlugin = new StorePluginAndroid ();
		// name is this component's GameObject name, which becomes the target of the native
		// replies.
		storePlugin.Initialize (name, playerID, callbackURL);
	}

	public void GetProduct(string json, Action<bool, string> callback) {
		getProductCallback = callback;
		storePlugin.GetProduct(json);
	}

	public void Purchase(string productID, Action<PurchaseCallbackReult, string> callback) {
		purchaseCallback = callback;
		storePlugin.Purchase(productID);
	}


	/*
	 * =====================
	 * === コールバック処理 ===
	 * =====================
	 */
	void CallFromSKRequestSuccess(string json) {
		// Invoked by message name from the native side or a dummy; the json string is passed on
		// unparsed.
		getProductCallback (true, json);
	}

	void CallFromSKRequestError(string error) {
		getProductCallback (false, error);
	}


	void CallFromPaymentTransactionSuccess(string response) {
		purchaseCallback (PurchaseCallbackReult.Success, response);
	}

	void CallFromPaymentTransactionFail(string error) {
		purchaseCallback (PurchaseCallbackReult.Failure, error);
	}

	/// <summary>
	/// Cancel passes the native string on as is, and the caller decides what to do with it.
	/// </summary>
	void CallFromPaymentTransactionCancel(string cancel) {
		purchaseCallback (PurchaseCallbackReult.Cancel, cancel);
	}
}
