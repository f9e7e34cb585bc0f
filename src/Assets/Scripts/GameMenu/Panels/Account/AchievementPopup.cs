/*
 * A modal popup that shows one achievement's title, description, reward message and an optional
 * icon. Show builds it from a resource prefab under the anchor and stores the callback. Submit
 * plays the OK sound and hands the popup to that callback, which then decides when to call Close.
 */
using UnityEngine;
using System;

public class AchievementPopup : MonoBehaviour {
	[SerializeField] UILabel TitleLabel;
	[SerializeField] UILabel DescriptionLabel;
	[SerializeField] UILabel RewardMessageLabel;
	[SerializeField] UITexture IconTexture;
	
	public Action<AchievementPopup> OKAction;

	public ModalPopup modalPopup;

	public static AchievementPopup Show(UIAnchor anchor, Action<AchievementPopup> OKAction) {
		var go = GameObject.Instantiate(Resources.Load("AchievementPopup")) as GameObject;
		go.transform.parent = anchor.gameObject.transform;
		var modalPopup = ModalPopup.Show(anchor, go, null, null);
		modalPopup.HideBackground();
		go.GetComponent<AchievementPopup>().modalPopup = modalPopup;
		go.GetComponent<AchievementPopup>().OKAction = OKAction;
		return go.GetComponent<AchievementPopup>();
	}

	public void SetData(JSONObject json) {
		TitleLabel.text = json["title"].str;
		DescriptionLabel.text = json["description"].str;
		RewardMessageLabel.text = json["reward_message"].str;
		// Without an icon_url the icon texture is left as the prefab set it. A relative path is
		// resolved against the server host, and the image is cached.
		if (json.HasField("icon_url")) {
			var url = WebServerEnvironment.Host.MakePath(json["icon_url"].str);
			new HTTPWWW().
				Cache(true).
				GetImage(url, (Texture2D texture2d) => {
				IconTexture.mainTexture = texture2d;
				IconTexture.MakePixelPerfect();
			});
		}
	}
	
	public void Close() {
		modalPopup.Close();
	}
	
	public void Submit() {
		GameBGM.SoundEffect().PlayOK();
		OKAction(this);
	}
}
