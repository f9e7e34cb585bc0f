// The home status the web server is polled for (user_info): the user's name and unique name, rating, level and money (into CurrentUser)
// and avatar, the news line and count, the number of players online, the badge, the banner, the featured game to watch
// and the time to the next today bonus. Once signed in it polls by itself; GetInformation asks at once.
using System;
using UnityEngine;
using VelteVia;

public class PollingInformation : SingletonMonoBehaviour<PollingInformation> {
	public string Message = string.Empty;
	public int Visitors;
	public int NewsCount;
	public string Badge;
	public string MochyGameId;
	public Texture TopButtonTexture;
	public JSONObject currentJSON;
	string topLinkURL;
	DateTime nextTodayBonusTime;
	bool onLaunch = true;
	const float PollingSpan = 30f;

	void Start() {
		InvokeRepeating("Polling", PollingSpan, PollingSpan);
	}

	void Polling() {
		if (LoginInfo.Instance.IsLogin()) { GetInformation(null); }
	}

	public void GetInformation(Action<bool> callback) {
		WWWForm form = new WWWForm();
		form.AddField("password", LoginInfo.Instance.password);
		new HTTPWWW().PostURL(WebServerEnvironment.API.UserInfo(onLaunch), form.data, delegate(WWW www) {
			bool ok = string.IsNullOrEmpty(www.error);
			if (ok) {
				onLaunch = false;
				SetInformation(new JSONObject(www.text));
			}
			if (callback != null) { callback(ok); }
		});
	}

	void SetInformation(JSONObject json) {
		currentJSON = json;
		var user = CurrentUser.Instance;
		user.Name = json["name"].str;
		user.UniqueName = json["unique_name"].str;
		user.Money = (int)json["money"].n;
		user.Rating = (int)json["rating"].n;
		user.Level = json["level"].n;
		if (user.AvatorTexture == null) {
			new HTTPWWW().GetImage(WebServerEnvironment.API.UserIcon(), delegate(Texture2D texture) { user.AvatorTexture = texture; });
		}
		Message = json["message"].str;
		Visitors = (int)json["visitors"].n;
		NewsCount = (int)json["news_count"].n;
		Badge = json.HasField("badge") ? json["badge"].str : null;
		MochyGameId = json.HasField("mochy_game_id") ? json["mochy_game_id"].str : null;
		nextTodayBonusTime = DateTime.UtcNow.AddSeconds(json["next_today_bonus"].n);
		if (json.HasField("top_link")) {
			topLinkURL = json["top_link"]["url"].str;
			new HTTPWWW().Cache(true).Relative(true).GetImage(json["top_link"]["image_url"].str, delegate(Texture2D texture) { TopButtonTexture = texture; });
		} else {
			TopButtonTexture = null;
		}
	}

	public bool HasVisitors() { return Visitors > 0; }

	public bool HasBadge() { return !string.IsNullOrEmpty(Badge); }

	public bool HasTopLinkButton() { return TopButtonTexture != null; }

	public bool HasMochyGameId() { return !string.IsNullOrEmpty(MochyGameId); }

	public string NextTodayBonusTimeSpanString() {
		var span = nextTodayBonusTime - DateTime.UtcNow;
		return span > TimeSpan.Zero ? span.ToString(@"hh\:mm\:ss") : "00:00:00";
	}

	public void TopLinkAction() {
		WebServerEnvironment.BGPage.OpenTrivialURL(topLinkURL);
	}
}
