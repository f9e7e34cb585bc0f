/*
 * Fills one achievement row from a JSON record: title, description and reward text, a star set
 * from "possession", and a downloaded icon. SetData stores the record that SetIconSprite later
 * reads icon_url from, so SetIconSprite must not run before it.
 */
using UnityEngine;

public class AchievementCell : MonoBehaviour {
	
	[SerializeField]
	private UISprite starSprite;
	
	[SerializeField]
	private UITexture iconTexture;
	
	[SerializeField]
	private UILabel TitleLabel;
	
	[SerializeField]
	private UILabel DescriptionLabel;
	
	[SerializeField]
	private UILabel RewardLabel;

	private JSONObject json;

	public void SetStarSprite(bool on) {
		starSprite.spriteName = on ? "achi_star_on" : "achi_star_off";
	}
	
	public void SetIconSprite(bool on) {
		if (!on) return;
		// icon_url is passed through Host.MakePath before the cached HTTP image request.
		string url = WebServerEnvironment.Host.MakePath ((json["icon_url"].str));
		new HTTPWWW().Cache(true).GetImage(url, texture2d => {
			iconTexture.mainTexture = texture2d;
			iconTexture.MakePixelPerfect();
		});
	}


	public void SetData(JSONObject _json) {
		
		json = _json;
		TitleLabel.text = json ["title"].str;
		DescriptionLabel.text = json ["description"].str;
		RewardLabel.text = json ["reward_description"].str;
		// The icon is fetched only for possessed achievements that have an icon_url; otherwise the
		// texture is left unchanged.
		SetIconSprite(json["possession"].b && json.HasField("icon_url"));
		SetStarSprite(json["possession"].b);
	}
}
