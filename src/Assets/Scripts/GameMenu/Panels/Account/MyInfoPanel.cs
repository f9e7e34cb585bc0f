/*
 * Profile page for the player or another user, identified by user_id. ShowPanel stores the id and
 * calls UpdateUIsLoading, which blanks every field and starts three independent requests: the
 * summary JSON that UpdateUIs renders, a radar chart image and the avatar icon. For other users,
 * UpdateUIs also decides which friend button appears, sometimes after a status lookup that lands
 * in UpdateStatus. AddFriend routes its result through update into that same lookup. The edit and
 * shop popups reload the whole page through their callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VelteVia;

public class MyInfoPanel : MyPagePanel {
	/// <summary>
	/// Width of the level progress gauge at 100 percent completion.
	/// </summary>
	const int LevelGageMaxWidth = 180;
	[SerializeField] UILabel NameLabel;
	[SerializeField] AvatarTexture avatarTexture;
	[SerializeField] UILabel GreetingMessage;
	[SerializeField] UITexture TitleIconTexture10min;
	[SerializeField] UILabel TitleLabel10min;
	[SerializeField] UITexture TitleIconTexture3min;
	[SerializeField] UILabel TitleLabel3min;
	[SerializeField] UILabel BacRankLabel;
	[SerializeField] UILabel ErrorRate10minLabel;
	[SerializeField] UILabel ErrorRate3minLabel;
	[SerializeField] UILabel Rating10minLabel;
	[SerializeField] UILabel Rating3minLabel;
	[SerializeField] UILabel ChipsLabel;
	[SerializeField] UILabel LevelLabel;
	[SerializeField] UILabel CompleteLabel;
	[SerializeField] UISprite CompleteGageSprite;
	[SerializeField] UILabel ChartAttackLabel;
	[SerializeField] UILabel ChartDiffenceLabel;
	[SerializeField] UILabel ChartGambleLabel;
	[SerializeField] UILabel ChartTacticsLabel;
	[SerializeField] UILabel ChartSpeedLabel;
	[SerializeField] UIAnchor anchor;
	[SerializeField] GameObject ShopButton;
	[SerializeField] GameObject ProfileEditButton;
	[SerializeField] GameObject LoadingObjects;
	[SerializeField] GameObject RaderChartLoadingObjects;
	[SerializeField] UITexture RaderChartTexture;
	[SerializeField] UILabel PlayStyleLabel;
	[SerializeField] GameObject FriendButtons;
	[SerializeField] GameObject FriendListButton;

	/// <summary>
	/// Set by ShowPanel and read by every request and scene change below. It may be null, since
	/// ShowPanel defaults it to null.
	/// </summary>
	string user_id;
	/// <summary>
	/// Filled from the summary response. Until that response arrives, it holds the previous value
	/// or null.
	/// </summary>
	string user_name;
	/// <summary>
	/// Last game id of a user whom UpdateStatus found in a game. NowPlaying uses it.
	/// </summary>
	string gameId;
	
	public void ShowPanel(bool animated, string user_id = null)
	{
		WebServerEnvironment.GoogleAnalytics.D().TrackAppview("myinfo&user_id=" + user_id);
		base.ShowPanel(false);
		// Hidden until the chart request returns, so an earlier user's chart is not shown.
		RaderChartTexture.gameObject.SetActive(false);
		this.user_id = user_id;
		// The shop and profile edit buttons are offered only on the player's own page.
		ShopButton.SetActive(SingletonMonoBehaviour<LoginInfo>.Instance.IsYourID(user_id));
		ProfileEditButton.SetActive(SingletonMonoBehaviour<LoginInfo>.Instance.IsYourID(user_id));
		UpdateUIsLoading();
	}
	
	public void UpdateUIsLoading()
	{
		NameLabel.text = String.Empty;
		GreetingMessage.text = String.Empty;
		TitleLabel10min.text = String.Empty;
		TitleLabel3min.text = String.Empty;
		TitleIconTexture10min.mainTexture = NGUIUtility.InvisibleTexture();
		TitleIconTexture3min.mainTexture = NGUIUtility.InvisibleTexture();
		BacRankLabel.text = String.Empty;
		ErrorRate10minLabel.text = String.Empty;
		ErrorRate3minLabel.text = String.Empty;
		Rating10minLabel.text = String.Empty;
		Rating3minLabel.text = String.Empty;
		ChipsLabel.text = String.Empty;
		// A level and completion of zero give an empty gauge while loading.
		var level = 0;
		var complete = 0;
		this.LevelLabel.text = String.Empty + level;
		this.CompleteLabel.text = String.Empty + complete;
		this.CompleteGageSprite.transform.localScale = new Vector3((float)(LevelGageMaxWidth * complete / 100.0), CompleteGageSprite.transform.localScale.y, 0);
		ChartAttackLabel.text = String.Empty;
		ChartDiffenceLabel.text = String.Empty;
		ChartGambleLabel.text = String.Empty;
		ChartTacticsLabel.text = String.Empty;
		ChartSpeedLabel.text = String.Empty;

		// Hidden until UpdateUIs decides which friend controls apply.
		FriendButtons.SetActive(false);

		new HTTPWWW().SetIndicator(LoadingObjects).
			SimpleGetURL(WebServerEnvironment.API.UserAppSummary(user_id), (WWW www) => {
				this.UpdateUIs(new JSONObject(www.text));
			});
		// The chart is requested at the texture's current scale, truncated to whole numbers.
		var size = RaderChartTexture.gameObject.transform.localScale;
		// The three responses can arrive in any order. Each callback touches only its own widgets.
		new HTTPWWW().SetIndicator(RaderChartLoadingObjects).
			SimpleGetURL(WebServerEnvironment.BGAPI.RaderChart((int)size.x, (int)size.y, user_id), (WWW www) => {
				RaderChartTexture.gameObject.SetActive(true);
				RaderChartTexture.mainTexture = www.texture;
			});
		avatarTexture.LoadUserIcon(user_id);
	}

	public void UpdateUIs(JSONObject json) {
		user_name = json["name"].str;
		NameLabel.text = json["name"].str;
		GreetingMessage.text = json["greeting_message"].str;
		// Keys "t600:0" and "t180:0" hold the 10-minute and 3-minute mode values here and in the
		// rates, ratings and icons below. A missing key leaves the blank set while loading.
		if (json["titles"].HasField("t600:0")) {
			TitleLabel10min.text = json["titles"]["t600:0"].str; 
		}
		if (json["titles"].HasField("t180:0")) {
			TitleLabel3min.text = json["titles"]["t180:0"].str; 
		}
		BacRankLabel.text = json["format_bac_ranking"].str;
		if (json["performance_rates"].HasField("t600:0")) {
			// Error rates show three decimals, and ratings show none.
			ErrorRate10minLabel.text = json["performance_rates"]["t600:0"].n.ToString("F3"); 
		}
		if (json["performance_rates"].HasField("t180:0")) {
			ErrorRate3minLabel.text = json["performance_rates"]["t180:0"].n.ToString("F3"); 
		}
		if (json["ratings"].HasField("t600:0")) {
			Rating10minLabel.text = json["ratings"]["t600:0"].n.ToString("F0"); 
		}
		if (json["ratings"].HasField("t180:0")) {
			Rating3minLabel.text = json["ratings"]["t180:0"].n.ToString("F0"); 
		}
		ChipsLabel.text = json["priced_money"].str;
		var level = (int)json["level"].n;
		// The level carries progress in its fraction. For example, 12.37 gives level 12 and
		// completion 1237 % 100 = 37, so the gauge is 180 * 37 / 100 = 66.6 wide.
		var complete = (int)(json["level"].n * 100) % 100;
		this.LevelLabel.text = String.Empty + level;
		this.CompleteLabel.text = String.Empty + complete;
		this.CompleteGageSprite.transform.localScale = new Vector3((float)(LevelGageMaxWidth * complete / 100.0), CompleteGageSprite.transform.localScale.y, 0);
		ChartAttackLabel.text = String.Empty + json["play_style"]["attack"].n;
		ChartDiffenceLabel.text = String.Empty + json["play_style"]["defense"].n;
		ChartGambleLabel.text = String.Empty + json["play_style"]["gamble"].n;
		// The tactics label is filled from the "brave" value.
		ChartTacticsLabel.text = String.Empty + json["play_style"]["brave"].n;
		ChartSpeedLabel.text = String.Empty + json["play_style"]["speed"].n;
		PlayStyleLabel.text = json["play_style"]["name"].str;
		// The same play-style text and link are set on both share buttons.
		var description = "My Backgammon play style is " + json["play_style"]["name"].str + ". AI analyzes your strength.Let's try! ";
		var url = "http://share.example/app";
		TwitterButton.SetMessage(description, url, true);
		FacebookButton.SetMessage(description, url, true);
		if (json["title_icons"].HasField("t600:0")) {
			new HTTPWWW().
				Cache(true).
				Relative(true).
				GetImage(json["title_icons"]["t600:0"].str, (Texture2D texture2d) => {
				TitleIconTexture10min.mainTexture = texture2d;
			});			
		}
		if (json["title_icons"].HasField("t180:0")) {
			new HTTPWWW().
				Cache(true).
				Relative(true).
				GetImage(json["title_icons"]["t180:0"].str, (Texture2D texture2d) => {
				TitleIconTexture3min.mainTexture = texture2d;
			});			
		}

		// The friend list button uses a different sprite on the player's own profile and on other
		// profiles.
		if (SingletonMonoBehaviour<LoginInfo>.Instance.IsYourID(user_id)) {
			FriendListButton.transform.FindChild("Button-FriendList_Sprite").GetComponent<UISprite>().spriteName = "myp_btn_friendslist_my";
		}
		else {
			FriendListButton.transform.FindChild("Button-FriendList_Sprite").GetComponent<UISprite>().spriteName = "myp_btn_friendslist_other";
		}
		FriendListButton.SetActive(true);

		// Friend controls apply only to other users, and not when no_challenge is true.
		if (!SingletonMonoBehaviour<LoginInfo>.Instance.IsYourID(user_id)) {
			if (!json.HasField("no_challenge") || !json["no_challenge"].b) {
				FriendButtons.SetActive(true);
				// An already followed user gets live status buttons through UpdateStatus.
				if (json.HasField("follow") && json["follow"].b) {
					SingletonMonoBehaviour<NoticeManager>.Instance.SearchUsersInfoByIDs(new string[]{user_id}, UpdateStatus, null);
				}
				else {
					var statusButtonTransform = FriendButtons.transform.FindChild("Status");
					var challengeButtonTransform = FriendButtons.transform.FindChild("ChallengeButton");
					var followButtonTransform = FriendButtons.transform.FindChild("FollowButton");
					
					// A missing allow_add_as_friend counts as allowed and shows the follow button.
					// Only an explicit false shows the cannot-follow status.
					if (json.HasField("allow_add_as_friend") && !json["allow_add_as_friend"].b) {
						statusButtonTransform.gameObject.SetActive(true);
						statusButtonTransform.GetComponent<UISprite>().spriteName = "btn_follow_cannot";
						challengeButtonTransform.gameObject.SetActive(false);
						followButtonTransform.gameObject.SetActive(false);
					}
					else {
						statusButtonTransform.gameObject.SetActive(false);
						challengeButtonTransform.gameObject.SetActive(false);
						followButtonTransform.gameObject.SetActive(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Result callback of AddFriend. On success the status is looked up, so the follow button gives
	/// way to status buttons. On failure the first error message is shown.
	/// </summary>
	public void update(JSONObject json)
	{
		if (json["result"].b) {
			SingletonMonoBehaviour<NoticeManager>.Instance.SearchUsersInfoByIDs(new string[]{user_id}, UpdateStatus, null);
		}
		else
		{
			new Alert().Show("Error", json["errors"].list[0].str, new string[]{"OK"}, null);
		}
	}

	/// <summary>
	/// Only entries whose user_id matches are used. The listed menu and idle states offer a
	/// challenge, "game" offers watching and records the game id, and any other state shows
	/// offline.
	/// </summary>
	void UpdateStatus(List<JSONObject> list) {
		var statusButtonTransform = FriendButtons.transform.FindChild("Status");
		var challengeButtonTransform = FriendButtons.transform.FindChild("ChallengeButton");
		var followButtonTransform = FriendButtons.transform.FindChild("FollowButton");
		var nowPlayingButtonTransform = FriendButtons.transform.Find("NowPlayingButton");
		
		foreach (var u in list) {
			if (user_id == u["user_id"].str) {
				switch (u["state"].str) {
				case "opening":
				case "mypage":
				case "option":
				case "practice":
				case "watch":
				case "ranking":
				case "web":
				case "game_end":
					statusButtonTransform.gameObject.SetActive(false);
					challengeButtonTransform.gameObject.SetActive(true);
					followButtonTransform.gameObject.SetActive(false);
					nowPlayingButtonTransform.gameObject.SetActive(false);
					break;
				case "game":
					statusButtonTransform.gameObject.SetActive(false);
					challengeButtonTransform.gameObject.SetActive(false);
					followButtonTransform.gameObject.SetActive(false);
					nowPlayingButtonTransform.gameObject.SetActive(true);
					gameId = u["last_game_id"].str;
					break;
				default:
					statusButtonTransform.gameObject.SetActive(true);
					statusButtonTransform.GetComponent<UISprite>().spriteName = "btn_offline";
					challengeButtonTransform.gameObject.SetActive(false);
					followButtonTransform.gameObject.SetActive(false);
					nowPlayingButtonTransform.gameObject.SetActive(false);
					break;
				}
			}
		}
	}

	public void Challenge() {
		var alert = new Alert();
		// Button 0 picks the 10-minute mode, and any other index picks the 3-minute mode.
		alert.Show("", "Choose a time mode", new string[]{"10min", "3min"}, (int i) => {
			if (i == 0) {
				SingletonMonoBehaviour<NoticeManager>.Instance.Challenge(user_id, "bg_t600:0");
			}
			else {
				SingletonMonoBehaviour<NoticeManager>.Instance.Challenge(user_id, "bg_t180:0");
			}
		});
		alert.SetButtonBackground(new string[]{"alert_ok02", "alert_ok02"});
	}

	public void AddFriend() {
		new HTTPWWW().SimpleJSONGetURL(WebServerEnvironment.API.Follow(user_id), update);
	}
	
	public void NowPlaying() {
		// Opens the game scene in watch mode for the game id recorded by UpdateStatus.
		SingletonMonoBehaviour<SceneManager>.Instance.LoadNewScene(BackgammonSceneID.GameSceneID(SingletonMonoBehaviour<SceneManager>.Instance), new object[]{GameSceneSwitcher.SceneTypeKey, GameSceneSwitcher.SceneType.WATCH, GameSceneSwitcher.GameIDKey, gameId});
	}

	public void GoEdit() {
		GameBGM.SoundEffect().PlayOK();
		// The current greeting is passed as the initial text, and the callback reloads the page.
		MyInfoSettingPanel.ShowPopup(anchor,
		                             GreetingMessage.text,
		                             ()=>{
			UpdateUIsLoading();
		});
	}
	
	public void GoShop() {
		GameBGM.SoundEffect().PlayOK();
		// The callback reloads the page, which refreshes values such as chips.
		ShopPopup.ShowShopPopup(anchor,
		                        () => {
			UpdateUIsLoading();
		});
	}
	
	/// <summary>
	/// Error-rate rankings use the "average_pr" category and rating rankings use "rating", with the
	/// same time mode keys as the summary.
	/// </summary>
	public void GoRankingErrorRate10min() {
		SingletonMonoBehaviour<SceneManager>.Instance.LoadNewScene(BackgammonSceneID.RankingSceneID(SingletonMonoBehaviour<SceneManager>.Instance), new object[]{"category", "average_pr", "timeMode", "t600:0"});
	}

	public void GoRankingErrorRate3min() {
		SingletonMonoBehaviour<SceneManager>.Instance.LoadNewScene(BackgammonSceneID.RankingSceneID(SingletonMonoBehaviour<SceneManager>.Instance), new object[]{"category", "average_pr", "timeMode", "t180:0"});
	}

	public void GoRankingRating10min() {
		SingletonMonoBehaviour<SceneManager>.Instance.LoadNewScene(BackgammonSceneID.RankingSceneID(SingletonMonoBehaviour<SceneManager>.Instance), new object[]{"category", "rating", "timeMode", "t600:0"});
	}

	public void GoRankingRating3min() {
		SingletonMonoBehaviour<SceneManager>.Instance.LoadNewScene(BackgammonSceneID.RankingSceneID(SingletonMonoBehaviour<SceneManager>.Instance), new object[]{"category", "rating", "timeMode", "t180:0"});
	}

	public void GoFriendsList() {
		// user_name comes from the last summary response.
		SingletonMonoBehaviour<SceneManager>.Instance.LoadNewScene(BackgammonSceneID.FriendSceneID(SingletonMonoBehaviour<SceneManager>.Instance), new object[]{"user_id", user_id, "user_name", user_name});
	}
}
