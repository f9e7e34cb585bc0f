/*
 * Alert that keeps at most one open dialog per instance. Show tears down the previous one first.
 * SetMessage rewrites the text while a dialog is open.
 */
using UnityEngine;

public class NoticeAlert : Alert {
	private GameObject go;
	
	private string id;
	
	public override void Show(string title, string message, string[] buttonTitles, System.Action<int> callback) {
		inactivate();
		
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
	/// This clears Id too, so assign Id after calling Show.
	/// </summary>
	public void inactivate(){
		alert = null;
		if (go != null) {
			go.SetActive (false);
			Object.Destroy (go);
		}
		
		id = null;
	}
	
	public void SetMessage(string m){
		if(alert != null){
			alert.messageLabel.text = m;
		}
	}
		
	public string Id{
		get{ return id; }
		set { id = value; }
	}
}
