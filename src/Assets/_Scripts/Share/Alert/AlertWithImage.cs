/*
 * Alert variant that loads the "AlertWithImage" prefab and adds SetTexture. This go field is
 * separate from the private one in Alert.
 */
using UnityEngine;

public class AlertWithImage : Alert {
	private GameObject go;

	/// <summary>
	/// The cast needs the component from this class's Show, and alert is null once a button has
	/// been pressed.
	/// </summary>
	public void SetTexture(Texture texture) {
		((AlertWithImageMonoBehavior)alert).SetTexture(texture);
	}

	public override void Show(string title, string message, string[] buttonTitles, System.Action<int> callback) {
		go = Object.Instantiate(Resources.Load("AlertWithImage")) as GameObject;
		GeneralAlert.SetDepth (go);
		alert = go.GetComponent<AlertWithImageMonoBehavior>();
		alert.Init(title, message, buttonTitles, (index) => {
			if (callback != null) {
				callback(index);
			}

			alert = null;
			Object.Destroy(go);
		});
	}
}
