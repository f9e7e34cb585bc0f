/*
 * One selectable avatar choice in a grid. SetData keeps the JSON and a selection callback, loads
 * the icon from url, marks Twitter or Facebook entries with a badge, and sets the enabled and
 * highlight state. Select reports the JSON and the cell back to the owner.
 */
using UnityEngine;
using System;


public class AvatarCell : MonoBehaviour {

	[SerializeField] UITexture texture;
	[SerializeField] UISprite BGSprite;
	[SerializeField] GameObject TWSprite;
	[SerializeField] GameObject FBSprite;
	Action<JSONObject, AvatarCell> action;
	JSONObject json;
	public string url;

	public string GetIconId() {
		return json["id"].str;
	}

	/// <summary>
	/// url must be assigned before this runs. The texture stays hidden when the id is "none" or
	/// when the download fails.
	/// </summary>
	public void LoadIcon() {
		texture.gameObject.SetActive(false);
		if (GetIconId() != "none") {
			new HTTPWWW().
				Cache(true).
				GetURL(url, (www) => {
				if (string.IsNullOrEmpty(www.error)) {
					texture.gameObject.SetActive(true);
					texture.mainTexture = www.texture;
				}
			});
		}
	}

	public void ReloadIcon() {
		// Drops the cached copy so that the next download fetches the icon again.
		HTTPWWW.RemoveCache(url);
		LoadIcon();
	}
	
	public void SetData(JSONObject json, Action<JSONObject, AvatarCell> action) {
		this.action = action;
		this.json = json;
		LoadIcon();
		switch (json["id"].str) {
		case "twitter":
			TWSprite.SetActive(true);
			FBSprite.SetActive(false);
			break;
		case "facebook":
			TWSprite.SetActive(false);
			FBSprite.SetActive(true);
			break;
		default:
			TWSprite.SetActive(false);
			FBSprite.SetActive(false);
			break;
		}
		// A missing "enabled" field counts as enabled. A disabled cell is never highlighted, even
		// when "selected" is true.
		var enable = json.HasField("enabled") ? json["enabled"].b : true;
		SetEnable(enable);
		SetBGOn(enable && json["selected"].b);
	}

	public void SetBGOn(bool on) {
		BGSprite.spriteName = on ? "icon_select" : "icon_base";
	}

	public void SetEnable(bool on) {
		GetComponent<UIButton>().isEnabled = on;
		gameObject.collider.enabled = on;
	}

	public void Select() {
		if (action != null) {
			action.Invoke(json, this);
		}
	}
}
