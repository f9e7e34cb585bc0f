// Scene 5: the ranking of a category ("rating" or "average_pr") and a time mode from the scene info, as API.Ranking answers
// it around this user, one line per player; Back returns to the scene before.
using UnityEngine;
using VelteVia;

public class RankingController : MonoBehaviour {
	[SerializeField] UILabel TitleLabel;
	[SerializeField] UILabel RankingLabel;
	[SerializeField] GameObject LoadingObjects;

	string category = "rating";
	string timeMode = "t600:0";

	void Start() {
		NoticeManager.Instance.SetState("ranking");
		var sceneInfo = SceneManager.Instance.nowSceneInfo;
		if (sceneInfo != null && sceneInfo.ContainsKey("category")) {
			category = (string)sceneInfo["category"];
			timeMode = (string)sceneInfo["timeMode"];
		}
		TitleLabel.text = category + " " + timeMode;
		new HTTPWWW().SetIndicator(LoadingObjects).SimpleJSONGetURL(WebServerEnvironment.API.Ranking(category, timeMode), (JSONObject json) => {
			var text = string.Empty;
			foreach (JSONObject user in json.list) {
				text += user["rank"].n + ". " + user["name"].str + " " + user["value"].str + "\n";
			}
			RankingLabel.text = text;
		});
	}

	public void Back() {
		GameBGM.SoundEffect().PlayCancel();
		SceneManager.Instance.LoadOldScene();
	}
}
