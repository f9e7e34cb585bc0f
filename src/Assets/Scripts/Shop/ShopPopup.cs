// The chip shop: the "ShopPopup" prefab shown in a modal popup; onClosed lets the caller refresh what the shop changed.
// It lists the server's products with the store's prices, one ShopCell each, and buys through the store plug-in.
using System;
using System.Collections;
using UnityEngine;

public class ShopPopup : MonoBehaviour {
	[SerializeField] GameObject ShopCellPrefab;
	[SerializeField] UIGrid ShopGrid;
	ShopToUnityURLNavigator navigator;
	JSONObject productInfos;

	public static void ShowShopPopup(UIAnchor anchor, Action onClosed) {
		ModalPopup.Show(anchor, (GameObject)Resources.Load("ShopPopup"), null, onClosed);
	}

	void Start() {
		navigator = new ShopToUnityURLNavigator(this);
		// The indicator belongs to the current modal popup, so this must run after ModalPopup.Show
		// has made this popup current.
		new HTTPWWW().SetIndicator(ModalPopup.Current().LoadingObjects)
			.SimpleGetURL(WebServerEnvironment.API.ProductInfos("chip"), delegate(WWW www) {
				productInfos = new JSONObject(www.text);
				// A body that is not a JSON array counts as a server error even when the request
				// itself succeeded.
				if (!string.IsNullOrEmpty(www.error) || productInfos.type != JSONObject.Type.ARRAY) {
					new Alert().Show("Error", string.IsNullOrEmpty(www.error) ? "Server error" : "Network error : " + www.error, new string[]{ "OK" }, null);
					return;
				}
				ArrayList product_ids = new ArrayList();
				foreach (JSONObject info in productInfos.list) {
					product_ids.Add(info["product_id"].str);
				}
				// The store plug-in answers through CompleteGetProductData, which fills the grid
				// in SetProducts.
				navigator.OpenStore(string.Empty, product_ids);
			});
	}

	// The products the store sells, in the server's order, with the store's price.
	void SetProducts(string productsJson) {
		JSONObject products = new JSONObject(productsJson);
		int index = 0;
		foreach (JSONObject info in productInfos.list) {
			// Server products the store does not return get no cell. index advances only for shown
			// cells, so the grid has no gaps.
			JSONObject product = products.list.Find((p) => p["productIdentifier"].str == info["product_id"].str);
			if (product != null) {
				var cell = NGUIUtility.GetCell(ShopCellPrefab, ShopGrid.gameObject, index++);
				cell.GetComponent<ShopCell>().SetData(info, product, navigator.Purchase);
			}
		}
		ShopGrid.Reposition();
	}

	/// <summary>
	/// Routes store plug-in callbacks back to this popup.
	/// </summary>
	private class ShopToUnityURLNavigator : BackgammonToUnityURLNavigator {
		ShopPopup popup;

		public ShopToUnityURLNavigator(ShopPopup popup) : base() {
			this.popup = popup;
		}

		protected override void CompleteGetProductData(string callback_url, string productsJson) {
			popup.SetProducts(productsJson);
		}

		protected override void Alert(string msg) {
			new Alert().Show("Error", msg, new string[]{ "OK" }, null);
		}
	}
}
