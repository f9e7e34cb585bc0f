/*
 * A list cell showing one country's name, which passes its JSON back to the owner when selected.
 */
using UnityEngine;
using System;

public class CountryCell : MonoBehaviour {
	Action<JSONObject> action;
	JSONObject json;
	[SerializeField] UILabel Label;
	public void Select() {
		if (action != null) {
			action.Invoke(json);
		}
	}
	
	public void SetData(JSONObject json, Action<JSONObject> action) {
		this.action = action;
		this.json = json;
		Label.text = json["name"].str;
	}
}
