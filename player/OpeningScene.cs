// The player's builder for scene 1 (the title, OpeningController) and the prefabs it loads ("AchievementPopup", "Indicator"):
// the objects the controller binds and the buttons of its jobs, with blank art; BGEffect in the background, sound as in scene 3.
// Layout in UI pixels (the UI root scales 1152 of them to 2 world units): the user's status on top, then the news ticker,
// three rows of buttons in the middle, the featured game and the banner below.
using System.Collections.Generic;
using UnityEngine;
using static GameScene;

public static class OpeningScene {
	public static void RegisterPrefabs() {
		Loop.Prefabs["AchievementPopup"] = AchievementPopupPrefab;
		Loop.Prefabs["Indicator"] = IndicatorPrefab;
	}

	public static void Build() {
		GameObject ctl = Go("OpeningController", null); // its script is added last, after what it uses
		GameObject ui = UiRoot("UI Root");
		Camera cam = UiCamera(ui);
		GameObject panel = Panel("Panel", ui, 1);
		GameObject anchor = Go("Anchor", panel);
		anchor.AddComponent<UIAnchor>().uiCamera = cam;
		var o = new List<object> { "anchor", anchor.GetComponent<UIAnchor>() };

		// The user's status and the news ticker.
		o.AddRange(new object[] { "avatarTexture", Avatar("AvatarTexture", panel, -780, 500, 100).GetComponent<AvatarTexture>(),
			"NameLabel", Label("NameLabel", panel, -680, 525).gameObject, "LevelLabel", Label("LevelLabel", panel, -680, 480, "", 24).gameObject,
			"MoneyLabel", Label("MoneyLabel", panel, -350, 500).gameObject, "VisitorsLabel", Label("VisitorsLabel", panel, 600, 525, "", 24).gameObject,
			"NextSlotLabel", Label("NextSlotLabel", panel, 600, 480, "", 24).gameObject, "NewsLabel", Label("NewsLabel", panel, -300, 400, "", 24).gameObject,
			"VersionLabel", Label("VersionLabel", panel, 700, -540, "", 20).gameObject });

		// The buttons into every mode; the badge on My Page, the news count on News.
		GameObject top = Go("TopButtons", panel), modes = Go("GameModeButtons", panel);
		string[] names = { "NetworkGame", "Practice", "LocalGame", "Watch", "Live", "Search", "MyPage", "Friend", "Ranking", "Option", "Help", "News",
			"Bac", "Setting", "Shop", "Sound", "Debug" };
		string[] fns = { "GoNetworkGame", "PresentChooseBotLevelModalPopup", "GoLocalGame", "GoWatch", "GoLive", "GoSearch", "GoMyPage", "GoFriend",
			"GoRanking", "GoOption", "GoHelp", "GoNews", "GoBac", "GoSetting", "GoSlot", "ToggleSoundOnOff", "ShowDebugPopup" };
		var buttons = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++) {
			buttons[i] = Button(names[i] + "Button", top, -750 + 300 * (i % 6), 250 - 150 * (i / 6), 260, 100, names[i], ctl, fns[i]).gameObject;
		}
		GameObject badge = Go("Badge", buttons[6], 110, 40), newsBadge = Go("NewsBadge", buttons[11], 110, 40);
		Sprite("BadgeSprite", badge, 0, 0, 40, 40, 22);
		Set(badge.AddComponent<Badge>(), "label", Label("BadgeLabel", badge, 0, 0, "", 20, 23));
		Sprite("NewsBadgeSprite", newsBadge, 0, 0, 40, 40, 22);
		o.AddRange(new object[] { "TopButtons", top, "GameModeButtons", modes, "badge", badge, "NewsBadgeObjects", newsBadge,
			"NewsBadgeLabel", Label("NewsBadgeLabel", newsBadge, 0, 0, "", 20, 23), "SoundOnOffButton", buttons[15],
			"SoundOnOffBackgroundButton", buttons[15].transform.Find("Background").gameObject });
		Button("TenMinutesButton", modes, -300, 250, 260, 100, "10 min", ctl, "GoNetworkGame10min");
		Button("ThreeMinutesButton", modes, 0, 250, 260, 100, "3 min", ctl, "GoNetworkGame3min");
		Button("BackButton", modes, 300, 250, 260, 100, "Back", ctl, "BackFromSelectGameMode");

		// The featured game, the banner and the today bonus.
		GameObject topLink = Button("TopLinkButton", panel, 0, -420, 600, 120, "", ctl, "TopLink").gameObject;
		Widget<UITexture>(Go("TopLinkTexture", topLink), 600, 120, 21);
		o.AddRange(new object[] { "MochyButton", Button("MochyButton", panel, 0, -250, 400, 100, "Watch!", ctl, "GoMochyGame").gameObject,
			"MochyBack", Sprite("MochyBack", panel, 0, -250, 440, 130, 19).gameObject, "MochyText", Label("MochyText", panel, 0, -190, "Featured game", 24).gameObject,
			"TopLinkButton", topLink, "todayBonusSceneManager", Go("TodayBonus", panel, 600, 440).AddComponent<TodayBonusSceneManager>() });

		// Popup contents, shown by ModalPopup: practice levels, the live list; debug, search and the settings panel.
		GameObject practice = Go("PracticePopupContent", panel, 0, 0, false), debug = Go("DebugPopupContent", panel, 0, 0, false);
		Button("EasyButton", practice, -300, 0, 260, 100, "Easy", ctl, "GoBotGameEasy", 101);
		Button("NormalButton", practice, 0, 0, 260, 100, "Normal", ctl, "GoBotGameNormal", 101);
		Button("HardButton", practice, 300, 0, 260, 100, "Hard", ctl, "GoBotGameHard", 101);
		Button("GoDebugButton", debug, -150, 0, 260, 100, "Debug page", ctl, "GoDebug", 101);
		Button("DeleteUserDataButton", debug, 150, 0, 260, 100, "Delete data", ctl, "DeleteUserData", 101);
		GameObject live = Go("LivePopupContent", panel, 0, 0, false), search = Go("SearchPopupContent", panel, 0, 0, false);
		UIDraggablePanel liveList = Scroll("LiveDraggablePanel", live), searchList = Scroll("SearchDraggablePanel", search);
		GameObject input = Go("SearchNameInput", search, 0, 300);
		Box(input, 400, 60);
		input.AddComponent<UIInput>().label = Label("SearchNameLabel", input, 0, 0, "", 28, 101);
		GameObject settings = Go("SettingScrollPanel", panel, 0, 0, false);
		OptionScene.SettingPanel(settings);
		o.AddRange(new object[] { "PracticePopupContent", practice, "DebugPopupContent", debug, "LivePoopupContent", live,
			"LiveDraggablePanel", liveList, "LiveGrid", Grid("LiveGrid", liveList.gameObject), "LiveCellPrefab", Loop.AsAsset(LiveCell),
			"SearchPoopupContent", search, "SearchDraggablePanel", searchList, "SearchGrid", Grid("SearchGrid", searchList.gameObject),
			"SearchNameInput", input.GetComponent<UIInput>(), "SettingScrollPanel", settings });

		ShareButtons(panel, 540, -420);
		Sound();
		BoardEffects();
		Set(Go("BGEffect", null).AddComponent<BGEffect>(), "effectPrefabs", new List<BGEffectBase> {
			Loop.AsAsset(() => Background<BGEffectClassic>(BGEffect.Type.Classic)), Loop.AsAsset(() => Background<BGEffectCube>(BGEffect.Type.Cube)),
			Loop.AsAsset(() => Background<BGEffectLine>(BGEffect.Type.Electro)) });
		Set(ctl.AddComponent<OpeningController>(), o.ToArray());
	}

	// A list scrolled up and down in a 1100 x 700 view.
	static UIDraggablePanel Scroll(string name, GameObject parent) {
		UIPanel view = Panel(name, parent, 102).GetComponent<UIPanel>();
		view.clipping = UIPanel.Clipping.SoftClip;
		view.clipRange = new Vector4(0, 0, 1100, 700);
		UIDraggablePanel scroll = view.gameObject.AddComponent<UIDraggablePanel>();
		scroll.scale = new Vector3(0, 1, 0);
		return scroll;
	}

	static UIGrid Grid(string name, GameObject parent) {
		UIGrid grid = Go(name, parent, 0, 250).AddComponent<UIGrid>();
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = 130;
		return grid;
	}

	static T Background<T>(BGEffect.Type type) where T : BGEffectBase {
		GameObject g = Go(typeof(T).Name, null);
		Particle("Particle", g);
		return Set(g.AddComponent<T>(), "_type", type, "_load", 1);
	}

	// A live game: both players with their avatars; a tap watches it.
	static GameObject LiveCell() {
		GameObject g = Go("LiveCell", null);
		Box(g, 1000, 120);
		Message(g, g, "GoReplay");
		ReplayCell cell = g.AddComponent<ReplayCell>();
		Set(cell, "LeftNameLabel", Label("LeftNameLabel", g, -250, 20, "", 26, 103), "LeftRatingLabel", Label("LeftRatingLabel", g, -250, -20, "", 22, 103),
			"LeftAvatarTexture", Avatar("LeftAvatarTexture", g, -420, 0, 90).GetComponent<AvatarTexture>(), "LeftWinLoseSprite", Sprite("LeftWinLoseSprite", g, -420, -50, 80, 30, 104),
			"RightNameLabel", Label("RightNameLabel", g, 250, 20, "", 26, 103), "RightRatingLabel", Label("RightRatingLabel", g, 250, -20, "", 22, 103),
			"RightAvatarTexture", Avatar("RightAvatarTexture", g, 420, 0, 90).GetComponent<AvatarTexture>(), "RightWinLoseSprite", Sprite("RightWinLoseSprite", g, 420, -50, 80, 30, 104),
			"TimeLabel", Label("TimeLabel", g, 0, -40, "", 20, 103), "VsSprite", Sprite("VsSprite", g, 0, 10, 60, 40, 103));
		return g;
	}

	static GameObject AchievementPopupPrefab() {
		GameObject g = Go("AchievementPopup", null);
		g.transform.localScale = Vector3.one * PX; // Show parents it under the anchor keeping its world size
		Sprite("AchievementWindow", g, 0, 0, 800, 520, 110);
		Button("AchievementOKButton", g, 0, -180, 220, 80, "OK", g, "Submit", 112);
		return Set(g.AddComponent<AchievementPopup>(), "TitleLabel", Label("TitleLabel", g, 0, 200, "", 36, 111),
			"DescriptionLabel", Label("DescriptionLabel", g, 0, 100, "", 26, 111), "RewardMessageLabel", Label("RewardMessageLabel", g, 0, 40, "", 26, 111),
			"IconTexture", Widget<UITexture>(Go("IconTexture", g, 0, -60), 100, 100, 111)).gameObject;
	}

	// Over everything, taking every tap while shown.
	static GameObject IndicatorPrefab() {
		GameObject root = UiRoot("Indicator");
		GameObject panel = Panel("IndicatorPanel", root, 200);
		Box(Sprite("IndicatorBackground", panel, 0, 0, 1800, 1152).gameObject, 1, 1);
		Label("IndicatorLabel", panel, 0, 0, "Loading...", 32, 1);
		return root;
	}
}
