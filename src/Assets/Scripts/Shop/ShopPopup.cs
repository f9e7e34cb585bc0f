// The chip shop: the "ShopPopup" prefab shown in a modal popup; onClosed lets the caller refresh what the shop changed.
using System;
using UnityEngine;

public class ShopPopup : MonoBehaviour {
	public static void ShowShopPopup(UIAnchor anchor, Action onClosed) {
		ModalPopup.Show(anchor, (GameObject)Resources.Load("ShopPopup"), null, onClosed);
	}
}
