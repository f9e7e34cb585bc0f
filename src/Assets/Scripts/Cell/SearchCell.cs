/*
 * Fills one search-result row from a user JSON object (name, status and an avatar fetched uncached
 * by user_id), and on click opens the my-page scene for that user_id.
 */
using VelteVia;
using UnityEngine;

public class SearchCell : MonoBehaviour{
	[SerializeField] UITexture AvatarTexture;
	[SerializeField] UILabel NameLabel;
	[SerializeField] UILabel StatusLabel;
	JSONObject json;

	public void SetJson(JSONObject _json){
		json = _json;
		NameLabel.text = json["name"].str;
		StatusLabel.text = json["status"].str;
		new HTTPWWW().Cache(false).GetImage(WebServerEnvironment.API.UserIcon(json["user_id"].str), delegate (Texture2D texture2d) {
			this.AvatarTexture.mainTexture = texture2d;
		});
	}

	public void Click(){
		SceneManager.Instance.LoadNewScene (BackgammonSceneID.MyPageSceneID (SceneManager.Instance), "user_id", json["user_id"].str);
	}
	
}
