/*
 * Modal dialog built from the "Alert" prefab in Resources. Show instantiates it, sets its depth,
 * and wraps the callback so that the chosen button index is passed on before the reference is
 * cleared and the object destroyed.
 */
using UnityEngine;

public class Alert {
	protected AlertMonoBehavior alert;
	private GameObject go;

	public AlertMonoBehavior alertMonoBehavior() {
		return alert;
	}

	public virtual void Show(string title, string message, string[] buttonTitles,
							 System.Action<int> callback) {

		go = Object.Instantiate(Resources.Load("Alert")) as GameObject;
		GeneralAlert.SetDepth (go);
		alert = go.GetComponent("AlertMonoBehavior") as AlertMonoBehavior;
		alert.Init(title, message, buttonTitles, (index) => {
			if (callback != null) {
				callback(index);
			}

			alert = null;
			Object.Destroy(go);
		});
	}
	/// <summary>
	/// The alert only exists between Show and a button press, so call this inside that window.
	/// </summary>
	public void SetButtonBackground(string[] spriteNames) {
		if (spriteNames != null) {
			alert.setSprite (spriteNames);
		}
	}
}
