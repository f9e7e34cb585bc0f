/*
 * Drives the opening screen. Start fetches server information, reopens a popup recorded in the
 * scene's state, and starts a once-per-second Polling loop that copies PollingInformation values
 * into labels, badges and buttons. Update handles the Android back key, scrolls the news ticker
 * and refreshes name, rating and money every frame. Button handlers either load other scenes
 * through SceneManager, often after the OK sound and a login check, or open modal popups for
 * practice, live games, search, shop, settings and debug. GoLive writes "state" and Search writes
 * "search_name" into nowSceneInfo, and a later Start reads these keys back.
 */
using System;
using System.Collections;
using UnityEngine;
using VelteVia;
using ExtensionsDelayAction;

public class OpeningController : MonoBehaviour
{
	[SerializeField] AvatarTexture avatarTexture;
	[SerializeField] GameObject VersionLabel;
	[SerializeField] GameObject NameLabel;
	[SerializeField] GameObject LevelLabel;
	[SerializeField] GameObject MoneyLabel;
	[SerializeField] GameObject VisitorsLabel;
	[SerializeField] GameObject NewsLabel;
	[SerializeField] GameObject NextSlotLabel;
	[SerializeField] GameObject badge;
	[SerializeField] GameObject TopBackgroundTexture;
	[SerializeField] GameObject TopLinkButton;
	[SerializeField] GameObject SoundOnOffButton;
	[SerializeField] GameObject SoundOnOffBackgroundButton;
	[SerializeField] UIAnchor anchor;
	[SerializeField] GameObject PracticePopupContent;
	[SerializeField] GameObject DebugPopupContent;
	[SerializeField] GameObject ShopPopupContent;
	[SerializeField] GameObject LivePoopupContent;
	[SerializeField] UIDraggablePanel LiveDraggablePanel;
	[SerializeField] UIGrid LiveGrid;
	[SerializeField] GameObject LiveCellPrefab;
	[SerializeField] GameObject SearchPoopupContent;
	[SerializeField] UIDraggablePanel SearchDraggablePanel;
	[SerializeField] UIGrid SearchGrid;
	[SerializeField] GameObject SearchCellPrefab;
	[SerializeField] UIInput SearchNameInput;
	[SerializeField] GameObject SettingScrollPanel;
	[SerializeField] GameObject NewsBadgeObjects;
	[SerializeField] UILabel NewsBadgeLabel;
	[SerializeField] TodayBonusSceneManager todayBonusSceneManager;
	[SerializeField] GameObject MochyButton;
	[SerializeField] GameObject MochyBack;
	[SerializeField] GameObject MochyText;
	[SerializeField] GameObject TopButtons;
	[SerializeField] GameObject GameModeButtons;

	ModalPopup modalPopup;
	/// <summary>
	/// One-shot callback: CompleteSignUp runs it if set and then clears it.
	/// </summary>
	Action afterCompleteAction;

	/// <summary>
	/// Seconds between Polling calls scheduled in Start.
	/// </summary>
	static float INVOKE_SPAN = 1f;

    TwitterPlugin tp{
        get{
            return TwitterPlugin.Instance;
        }
    }
    FacebookPlugin fb{
        get{
            return FacebookPlugin.Instance;
        }
    }
    PollingInformation info{
        get{ return PollingInformation.Instance; }
    }
	/// <summary>
	/// Static, so after the first Start it stays false for later loads of this scene in the same
	/// run. Only that first Start goes through GetInformationOnStart with its retry and first-login
	/// popup.
	/// </summary>
	static bool isFirstGetInformation = true;


	#region NotificationURL
	OpeningToUnityURLNavigator navigator = null;

	/// <summary>
	/// Builds the navigator on first use and reuses it for every later sign-in call.
	/// </summary>
	OpeningToUnityURLNavigator Navigator() {
		if (navigator == null) {
			navigator = new OpeningToUnityURLNavigator (this);
		}
		return navigator;
	}

	#endregion

	#region Start

	/// <summary>
	/// The random tag pairs this attempt's ShowIndicator with its DismissIndicator. The today-bonus
	/// object stays hidden until information arrives. On a first login whose response has
	/// first_login_info, it stays hidden until the achievement popup is closed.
	/// </summary>
	void GetInformationOnStart() {
		int tag = UnityEngine.Random.Range (0, 9999999);
		Indicator.ShowIndicator (tag);
		todayBonusSceneManager.gameObject.SetActive (false);
		PollingInformation.Instance.GetInformation (delegate(bool flag) {
			if (flag) {
				var info_json = PollingInformation.Instance.currentJSON;
				Indicator.DismissIndicator (tag);
				// firstLogin is cleared before the popup is shown, so this branch runs at most
				// once per login flag.
				if (CurrentUser.Instance.firstLogin && info_json.HasField ("first_login_info")) {
					CurrentUser.Instance.firstLogin = false;
					var popup = AchievementPopup.Show(anchor, delegate(AchievementPopup popup0){
						popup0.Close();
						TodayBonusSceneManager.GoTodayBonusSlotIfEnable();
						todayBonusSceneManager.gameObject.SetActive(true);
					});
					popup.SetData(info_json["first_login_info"]);
				}
				else{
					todayBonusSceneManager.gameObject.SetActive (true);
				}
                AchievementCheck();
                WebServerEnvironment.App.LoadSource ();
			} else {
				// On failure it waits 2 seconds, dismisses this attempt's indicator and calls
				// itself again, which shows a new indicator under a new tag. This repeats until a
				// request succeeds.
				this.Delay (() => {
					Indicator.DismissIndicator (tag);
					GetInformationOnStart ();
				}, 2f);
			}
		});
	}

    /// <summary>
    /// Fetches the achievement list and, if the request has no error, shows unread messages. Once
    /// they are dealt with, it asks PollingInformation to refresh, with no callback.
    /// </summary>
    void AchievementCheck() {
        new HTTPWWW().GetURL(WebServerEnvironment.API.Achievement(), delegate(WWW www) {
            if (string.IsNullOrEmpty(www.error)) {
                var achievementListResponse = new AchievementListResponse(www.text);
                achievementListResponse.ShowUnreadMessage(anchor, delegate(){
                    PollingInformation.Instance.GetInformation(null);
                });
            }
        });
    }


	/// <summary>
	/// Order matters here: the information request and the Polling schedule are set up before the
	/// state switch, so a popup reopened from nowSceneInfo sees the same refresh cycle as one
	/// opened by a button.
	/// </summary>
	void Start(){

        Adverse.Instance.SetUserId(LoginInfo.Instance.id);

        // 一日前のキャッシュは捨てる
        HTTPWWW.RemoveOldCache (DateTime.UtcNow.AddDays (-1));

        WebServerEnvironment.GoogleAnalytics.D().TrackSession (true).TrackAppview("opening");

        NoticeManager.Instance.SetState ("opening");

        // The live and search panels start hidden. GoLive's callbacks show the live list and hide
        // it again on close.
        LivePoopupContent.gameObject.SetActive (false);
        LiveDraggablePanel.gameObject.SetActive (false);
        SearchDraggablePanel.gameObject.SetActive (false);
        SearchPoopupContent.gameObject.SetActive (false);

        // Later visits skip the retry loop: they request information without a callback and run
        // LoadSource and AchievementCheck straight away.
        if (isFirstGetInformation)
            GetInformationOnStart ();
        else {
            PollingInformation.Instance.GetInformation (null);
        	WebServerEnvironment.App.LoadSource ();
            AchievementCheck();
        }
        isFirstGetInformation = false;


		// Polling first runs after 0.01 s and then repeats every INVOKE_SPAN (1 s).
		InvokeRepeating ("Polling", 0.01f, INVOKE_SPAN);

		// Keeps the screen from dimming. The setting is global and this class never resets it.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// About 0.02 s later, reads the stored sound preference, sets the toggle sprite to match,
		// and either starts the title music or stops music.
		this.Delay (() => {
			bool on = GameConfig.GetSoundOn();
			SoundOnOffBackgroundButton.GetComponent<UISprite>().spriteName = on ? "tb_sound_on" : "tb_sound_off";
			if (on) {
				BackgammonBGM.PlayTitle (GameBGM.Instance);
			} else {
				GameBGM.Instance.StopMusic ();
			}
		}, 0.02f);

		// The ticker's layout position, which Update uses both as its baseline and as the point it
		// snaps back to.
		currentNewsStartPosition = NewsLabel.transform.localPosition;

		VersionLabel.GetComponent<UILabel> ().text = "Version " + WebServerEnvironment.App.BundleVersion ();
		
        string message = "BackgammonAce is a exciting online backgammon game! Let's play and enjoy together!";
        TwitterButton.SetMessage(message, "http://goo.gl/lCpi3g", false);
        FacebookButton.SetMessage(message, "http://goo.gl/lCpi3g", false);


        var scene_info = SceneManager.Instance.nowSceneInfo;

        // Reopens what was open when the scene was left: "live" opens the live popup, "shop" opens
        // the shop, and "search" first restores the last query text. A null or unknown value
        // matches no case and opens nothing.
        if (scene_info.ContainsKey("state")) {
			switch (scene_info["state"] as string) {
				case "live":
				GoLive();
				break;
				case "shop":
				GoSlot();
				break;
				case "search":
				if (scene_info.ContainsKey("search_name")) SearchNameInput.text = scene_info["search_name"] as string;
				GoSearch();
				break;
			}
		}
		
		// The main buttons are shown and the game-mode choice is hidden. GoNetworkGame and
		// BackFromSelectGameMode swap these two.
		TopButtons.SetActive (true);
		GameModeButtons.SetActive (false);
	}

	#endregion

	#region Update

	/// <summary>
	/// True while the quit confirmation is open, so repeated back presses don't stack alerts.
	/// </summary>
	bool showQuitAlert = false;
	
	void Update(){
        if (Application.platform == RuntimePlatform.Android) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                if (showQuitAlert)
                    return;
                showQuitAlert = true;
                new Alert().Show("Confirm", "Are you sure you want to quit?", new string[] { "Quit", "Cancel" }, delegate(int i) {
                    showQuitAlert = false;
                    // Button index 0 is "Quit". Any other choice just closes the alert and allows
                    // the next back press.
                    if (i == 0) Application.Quit();
                });
            }
        }

        // The ticker moves left 1.5 units each frame, so its speed depends on frame rate. Once its
        // right edge (x plus scaled width) passes left of the start x, it jumps back to the start.
        // For example, with start x 0 and width 300, the reset comes at x -301. Y and z always
        // come from the start position.
        if (NewsLabel.activeSelf) {
            var newsWidth = NewsLabel.transform.localScale.x * NewsLabel.GetComponent<UILabel>().relativeSize.x;
            var newsAreaMaxX = NewsLabel.transform.localPosition.x + newsWidth;
            var nextX = NewsLabel.transform.localPosition.x - 1.5f;
            if (newsAreaMaxX < currentNewsStartPosition.x)
                nextX = currentNewsStartPosition.x;
            var newPosition = currentNewsStartPosition;
            newPosition.x = nextX;
            NewsLabel.transform.localPosition = newPosition;
        }



        var texture = CurrentUser.Instance.AvatorTexture;
        // The icon is loaded only when the user's texture exists and the avatar component still
        // asks for it.
        if (texture && avatarTexture.needLoad){
            avatarTexture.LoadUserIcon(LoginInfo.Instance.id, texture);
        }
		
		NameLabel.GetComponent<UILabel>().text = CurrentUser.Instance.Name;
		
        if(CurrentUser.Instance.Level >= 0)
            LevelLabel.GetComponent<UILabel>().text = "Rating " + CurrentUser.Instance.Rating;

		// A negative Money leaves the label unchanged. "#,0" groups thousands, so 1234567 is shown
		// as "$1,234,567".
		if(CurrentUser.Instance.Money >= 0)
 			MoneyLabel.GetComponent<UILabel>().text = string.Format("${0:#,0}", CurrentUser.Instance.Money);
	}

	#endregion
	
	#region Polling

	/// <summary>
	/// Called by InvokeRepeating once a second. Each UI element here is driven only by the current
	/// PollingInformation state, so it shows or hides itself as server data changes.
	/// </summary>
	void Polling(){
		if (info.HasVisitors ()) {
			VisitorsLabel.SetActive (true);
			NextSlotLabel.SetActive (true);
			// In the debug environment the visitor count gets a "debug " prefix.
			var debug = WebServerEnvironment.App.IsDebugEnvironment () ? "debug " : string.Empty;
			VisitorsLabel.GetComponent<UILabel> ().text = debug + info.Visitors;
			NextSlotLabel.GetComponent<UILabel> ().text = info.NextTodayBonusTimeSpanString ();
		} else {
			VisitorsLabel.SetActive (false);
			NextSlotLabel.SetActive (false);
		}

		var checkBadge = badge.GetComponent<Badge> ();
		if (info.HasBadge ()) {
			checkBadge.SetHidden (false);
			checkBadge.SetText (info.Badge);
		} else {
			checkBadge.SetHidden (true);
		}

		if (!string.IsNullOrEmpty (info.Message)) {
			NewsLabel.SetActive (true);
			// The label text is rewritten only when the message changes. The ticker position is
			// left alone, so it carries on from where it is.
			if (currentNews != info.Message) {
				currentNews = info.Message;
				NewsLabel.GetComponent<UILabel> ().text = currentNews;
			}
		} else {
			NewsLabel.SetActive (false);
		}

		NewsBadgeObjects.SetActive (info.NewsCount > 0);
		// The text is always set, but the whole badge is hidden when the count is 0 or below.
		NewsBadgeLabel.text = string.Empty + info.NewsCount;

		if (info.HasTopLinkButton ()) {
			TopLinkButton.SetActive (true);
			var t = TopLinkButton.GetComponentInChildren<UITexture> ();
			t.mainTexture = info.TopButtonTexture;
		} else {
			TopLinkButton.SetActive (false);
		}

		// The button, its back and its text are shown or hidden together. GoMochyGame needs the
		// game id that shows them.
		if (info.HasMochyGameId ()) {
			MochyButton.SetActive (true);
			MochyBack.SetActive (true);
			MochyText.SetActive (true);
		} else {
			MochyButton.SetActive (false);
			MochyBack.SetActive (false);
			MochyText.SetActive (false);
		}
	}

	void TopLink () {
		var pi = PollingInformation.Instance;
		pi.TopLinkAction ();
	}

	#endregion
	
	#region SnsLogin

	/// <summary>
	/// Signs in through the navigator with the fixed name "hoge0" and the device uuid passed in
	/// both remaining arguments.
	/// </summary>
	public void SimleCreate(){
		Navigator().Signin(WebServerEnvironment.API.SimpleCreate(), "hoge0", WebServerEnvironment.App.uuid(),  WebServerEnvironment.App.uuid());
	}
	
	/// <summary>
	/// Facebook and Twitter sign-in differ only in the plugin instance they hand to SigninWithSNS.
	/// </summary>
	public void FBSignin()
	{
		Navigator().SigninWithSNS(WebServerEnvironment.API.SimpleCreateWithSNS(), FacebookPlugin.Instance, WebServerEnvironment.App.uuid(), WebServerEnvironment.App.uuid());
	}
	public void TWSignin()
	{
		Navigator().SigninWithSNS(WebServerEnvironment.API.SimpleCreateWithSNS(), TwitterPlugin.Instance, WebServerEnvironment.App.uuid(),  WebServerEnvironment.App.uuid());
	}
	public void GPGSSignin(){
        
	}
    /// <summary>
    /// Runs the action only when already logged in. Otherwise it loads the sign-up scene and drops
    /// the action.
    /// </summary>
    public void SignupCheck(Action action) {
        if (LoginInfo.Instance.IsLogin()) {
            action.Invoke();
        }
        else {
            SceneManager.Instance.LoadNewScene (BackgammonSceneID.SignUpSceneID (SceneManager.Instance));
        }
    }


	/// <summary>
	/// Called by the nested navigator when sign-up completes. The pending action runs once and is
	/// then cleared.
	/// </summary>
	public void CompleteSignUp( bool create_user, Hashtable query){
		if (afterCompleteAction != null)
			afterCompleteAction ();
		afterCompleteAction = null;
	}
	#endregion
	
	#region GameMode
	public void GoNetworkGame() {
		TopButtons.SetActive(false);
		GameModeButtons.SetActive(true);
	}
	/// <summary>
	/// The two timed modes each pass a fixed setting string to PlayClass.PlayGame; they differ only
	/// in that string.
	/// </summary>
	public void GoNetworkGame10min() {
		PlayClass.PlayGame("t600:0");
	}
	public void GoNetworkGame3min() {
		PlayClass.PlayGame("t180:0");
	}
	public void BackFromSelectGameMode() {
		GameModeButtons.SetActive(false);
		TopButtons.SetActive(true);
	}

	public void GoLocalGame()
	{
		// The OK sound plays even when the debug check below returns early.
		GameBGM.SoundEffect().PlayOK();
		// 対戦モードはdebug版のみ
		if (!WebServerEnvironment.App.IsDebugEnvironment()) {
			return;
		}

		SceneManager.Instance.LoadNewScene (BackgammonSceneID.GameSceneID (SceneManager.Instance), GameSceneSwitcher.SceneTypeKey, GameSceneSwitcher.SceneType.LOCAL);
	}

	public void PresentChooseBotLevelModalPopup()
	{
		GameBGM.SoundEffect().PlayOK();
		ModalPopup.Show(anchor, PracticePopupContent);
	}
	
	/// <summary>
	/// The three practice difficulties differ only in the "level" value passed to the game scene:
	/// 100, 50 or 0.
	/// </summary>
	public void GoBotGameHard()
	{
		Adverse.Instance.SendEvent(Adverse.MyCustomEvent.Practice);
		GameBGM.SoundEffect().PlayOK();
		SceneManager.Instance.LoadNewScene (BackgammonSceneID.GameSceneID (SceneManager.Instance), 
		                                    GameSceneSwitcher.SceneTypeKey, GameSceneSwitcher.SceneType.BOT,
		                                    "level", 100);
	}
	public void GoBotGameNormal()
	{
		Adverse.Instance.SendEvent(Adverse.MyCustomEvent.Practice);
		GameBGM.SoundEffect().PlayOK();
		SceneManager.Instance.LoadNewScene (BackgammonSceneID.GameSceneID (SceneManager.Instance), 
		                                    GameSceneSwitcher.SceneTypeKey, GameSceneSwitcher.SceneType.BOT,
		                                    "level", 50);
	}
	public void GoBotGameEasy()
	{
		Adverse.Instance.SendEvent(Adverse.MyCustomEvent.Practice);
		GameBGM.SoundEffect().PlayOK();
		SceneManager.Instance.LoadNewScene (BackgammonSceneID.GameSceneID (SceneManager.Instance), 
		                                    GameSceneSwitcher.SceneTypeKey, GameSceneSwitcher.SceneType.BOT,
		                                    "level", 0);
	}
	public void GoWatch(){
		GameBGM.SoundEffect().PlayOK();
		SceneManager.Instance.LoadNewScene (BackgammonSceneID.GameSceneID (SceneManager.Instance), 
		                                    GameSceneSwitcher.SceneTypeKey, GameSceneSwitcher.SceneType.WATCH);

	}
	#endregion

	#region GoScence
	public void GoFriend()
	{

		SceneManager.Instance.LoadNewScene (BackgammonSceneID.FriendSceneID (SceneManager.Instance));
	}
    /// <summary>
    /// Requires login: without it, SignupCheck sends the user to the sign-up scene instead.
    /// </summary>
    public void GoMyPage() {
        GameBGM.SoundEffect().PlayOK();
        SignupCheck(delegate() {
            SceneManager.Instance.LoadNewScene (BackgammonSceneID.MyPageSceneID (SceneManager.Instance));
        });
	}

	public void GoLive() {
		WebServerEnvironment.GoogleAnalytics.D().TrackAppview("live");
		GameBGM.SoundEffect().PlayOK();
		var scene_info = SceneManager.Instance.nowSceneInfo;
		// This "state" key lets Start reopen the live popup on a return to this scene. The close
		// callback clears it and hides the list panel.
		scene_info["state"] = "live";
		ModalPopup.Show(anchor, LivePoopupContent, delegate() {
			UpdateLive();
		}, delegate() {
			LiveDraggablePanel.gameObject.SetActive(false);
			scene_info["state"] = null;
		});
	}

	public void GoSearch() {
		// Opens the find-friend popup with no callback. The inline search panel below is driven by
		// Search.
		FindFriendPopup.ShowFindFriendPopup(anchor, null);
	}

	public void Search() {

		// Old result cells are destroyed before each new request.
		NGUIUtility.DestroyAllChildren(SearchGrid.gameObject);

		var search_name = SearchNameInput.text;

		var scene_info = SceneManager.Instance.nowSceneInfo;
		// The query is stored in nowSceneInfo so that Start can put it back in the input when the
		// "search" state is restored.
		scene_info["search_name"] = search_name;
		
		// The loading indicator comes from the currently open modal popup, so this expects one to
		// be open.
		new HTTPWWW().SetIndicator(ModalPopup.Current().LoadingObjects)
			.SimpleGetURL(WebServerEnvironment.API.NameSearch(search_name), delegate(WWW www) {
			var search_response = new JSONObject(www.text);
			// When result is false, the first error message is shown and no cells are built.
			if (!search_response["result"].b) {
				new Alert().Show("Error", search_response["errors"].list[0].str, new string[]{"OK"}, null);
				return;
			}
			int index = 0;
			foreach (var user in search_response["users"].list) {
				// Cells are fetched by position index in response order, then the grid is laid out
				// and the scroll position reset.
				var cell = NGUIUtility.GetCell(SearchCellPrefab, SearchGrid.gameObject, index);
				var searchCell = cell.GetComponent<SearchCell>();
				searchCell.SetJson(user);
				index++;
			}
			SearchGrid.Reposition();
			SearchDraggablePanel.ResetPosition();
		});
	}

	public void GoRanking()
	{
		GameBGM.SoundEffect().PlayOK();
		SceneManager.Instance.LoadNewScene (BackgammonSceneID.RankingSceneID (SceneManager.Instance));
	}
	public void GoHelp()
	{
		GameBGM.SoundEffect().PlayOK();
		// Help opens as a page through BGPage instead of loading a scene.
		WebServerEnvironment.BGPage.OpenTrivialURL (WebServerEnvironment.Page.Help());
	}
	public void GoBac()
	{
		GameBGM.SoundEffect().PlayOK();
		SceneManager.Instance.LoadNewScene (BackgammonSceneID.WebSceneID (SceneManager.Instance), "url", WebServerEnvironment.Page.BacSchedule());
	}
	public void GoOption()
	{
		GameBGM.SoundEffect().PlayOK();
        SignupCheck(delegate() {
            SceneManager.Instance.LoadNewScene (BackgammonSceneID.OptionSceneID (SceneManager.Instance));
        });
	}
	public void GoSlot()
	{
		Adverse.Instance.SendEvent(Adverse.MyCustomEvent.ShopShow);
		GameBGM.SoundEffect().PlayOK();
		// On close it refreshes the polling information and clears "state", so Start won't reopen
		// the shop later.
		ShopPopup.ShowShopPopup(anchor, delegate {//close
			PollingInformation.Instance.GetInformation(null);
			var scene_info = SceneManager.Instance.nowSceneInfo;
			scene_info["state"] = null;
		});
	}
	public void GoDebug()
	{

		GameBGM.SoundEffect().PlayOK();
		
		SceneManager.Instance.LoadNewScene (BackgammonSceneID.WebSceneID (SceneManager.Instance), "url", WebServerEnvironment.Page.DebugPage());
	}
	public void GoNews()
	{
		GameBGM.SoundEffect().PlayOK();
		
		SceneManager.Instance.LoadNewScene (BackgammonSceneID.WebSceneID (SceneManager.Instance), "url",  WebServerEnvironment.Page.NewsPage());
	}
	public void ToggleSoundOnOff()
	{
		// Only the stored setting and the sprite change here; music is started or stopped in
		// Start, after its 0.02 s delay.
		GameConfig.ToggleSoundOnOff ();
		SoundOnOffBackgroundButton.GetComponent<UISprite>().spriteName = GameConfig.GetSoundOn() ? "tb_sound_on" : "tb_sound_off";
	}

	public void GoSetting()
	{
        GameBGM.SoundEffect().PlayOK();
        ModalPopup.Show(anchor, SettingScrollPanel);
	}

	public void GoMochyGame(){
		// Opens the game scene in watch mode for the game id last reported by polling.
		SceneManager.Instance.LoadNewScene (BackgammonSceneID.GameSceneID (SceneManager.Instance),
		                                    GameSceneSwitcher.SceneTypeKey, GameSceneSwitcher.SceneType.WATCH,
		                                    GameSceneSwitcher.GameIDKey, info.MochyGameId);
	}

	#endregion


	#region Exit

	/// <summary>
	/// Confirmation before quitting: button index 0 ("OK") quits, and "Cancel" does nothing.
	/// </summary>
	void Exit(){
		Alert alert = new Alert();
		alert.Show("Confirm", "Are You Sure?", new string[]{"OK", "Cancel"}, delegate(int index) {
			if(index == 0)  Application.Quit();
		});
	}

	public void ShowDebugPopup() {
		if (!WebServerEnvironment.App.IsDebugEnvironment ())
			return;

		ModalPopup.Show(anchor, DebugPopupContent);
	}

	/// <summary>
	/// Works only in the debug environment: all PlayerPrefs are wiped, then the login info is
	/// deleted.
	/// </summary>
	public void DeleteUserData() {
		if (!WebServerEnvironment.App.IsDebugEnvironment ())
			return;
		// LoginInfoを削除する。
		PlayerPrefs.DeleteAll ();
		LoginInfo.Instance.DeleteLoginInfo ();
	}

	#endregion

	#region Live
	/// <summary>
	/// Shows the list panel before filling it. Called from the live popup's open callback.
	/// </summary>
	void UpdateLive()
	{
		LiveDraggablePanel.gameObject.SetActive(true);
		UpdateLiveData();
	}

	public void UpdateLiveData()
	{
		// The response's top-level list becomes one ReplayCell per entry. Old cells are destroyed
		// first, so a refresh doesn't append duplicates.
		NGUIUtility.DestroyAllChildren(LiveGrid.gameObject);
		new HTTPWWW().SetIndicator(ModalPopup.Current().LoadingObjects)
			.SimpleGetURL(WebServerEnvironment.API.Live(), delegate(WWW www) {
				JSONObject json = new JSONObject (www.text);

				int index = 0;
				foreach (var cellData in json.list) {
					var cell = NGUIUtility.GetCell(LiveCellPrefab, LiveGrid.gameObject, index);
					var replayCell = cell.GetComponent<ReplayCell> ();
				
					replayCell.SetData (cellData);
					index++;
				}
				LiveGrid.Reposition();
				LiveDraggablePanel.ResetPosition();
			});
	}
	#endregion

	/// <summary>
	/// Adapts sign-in callbacks to this controller. On completion it forwards only create_user and
	/// the query, and the id, password and session id are not used here.
	/// </summary>
	private class OpeningToUnityURLNavigator : BackgammonToUnityURLNavigator {
		OpeningController controller;

		public OpeningToUnityURLNavigator (OpeningController controller) : base() {
			this.controller = controller;
		}

		protected override void CompleteSignUp (bool create_user, string id, string password, string session_id, Hashtable query) {
			controller.CompleteSignUp (create_user, query);
		}

		protected override void ReinputNameInSignUp (bool sns, string[] suggested_names) {

		}


		protected override void CompleteGetProductData(string callback_url, string productsJson) {
			// The product data text is shown in an alert titled "Error".
			new Alert ().Show ("Error", productsJson, new string[]{ "OK" }, null);
		}
    }

    #region NewsTickerShouldMove
    /// <summary>
    /// Filled in by Start from the label's layout position.
    /// </summary>
    Vector3 currentNewsStartPosition;
	/// <summary>
	/// The message now on the ticker, compared in Polling so the text is set only when it changes.
	/// </summary>
	string currentNews = string.Empty;
	#endregion

}
