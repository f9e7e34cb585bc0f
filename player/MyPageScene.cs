// The player's builders for scene 4 (my page: MyPageController and its four panels), scene 5 (the ranking) and the
// MyInfoSetting prefab: the objects their code looks up or binds and the buttons of their jobs, with blank art.
// Same layout as the game scene: the UI root scales 1152 UI pixels to 2 world units; tabs on top, the panel below.
using UnityEngine;
using static GameScene;

/// <summary>
/// Builds scenes 4 and 5 and the pop-ups they use entirely in code, on top of the shared helpers
/// imported from GameScene; every builder returns or binds the objects whose names and fields the
/// scene scripts expect.
/// </summary>
public static class MyPageScene {
	/// <summary>
	/// Only records the builders under scene numbers 4 and 5 and under the prefab name
	/// "MyInfoSetting"; nothing is built until those entries are called.
	/// </summary>
	public static void Register() {
		Loop.Scenes[4] = Build;
		Loop.Scenes[5] = BuildRanking;
		Loop.Prefabs["MyInfoSetting"] = MyInfoSetting;
	}

	/// <summary>
	/// Shared by Build and BuildRanking: makes the UI root and its camera, an anchor tied to that
	/// camera, the sound objects, and returns the depth-0 panel that everything else in the scene
	/// hangs under; the anchor goes back through the out parameter so panels and controllers can be
	/// bound to it.
	/// </summary>
	static GameObject Root(out UIAnchor anchor) {
		GameObject ui = UiRoot("UI Root");
		Camera cam = UiCamera(ui);
		anchor = Go("Anchor", ui).AddComponent<UIAnchor>();
		anchor.uiCamera = cam;
		Sound();
		return Panel("Panel", ui, 0);
	}

	/// <summary>
	/// The controller object is made with no parent, outside the UI root, and its MyPageController
	/// is added only in the last statement, once all four panels and both tab rows exist, so Set
	/// can hand it finished objects.
	/// </summary>
	public static void Build() {
		GameObject panel = Root(out UIAnchor anchor);
		GameObject ctl = Go("MyPageController", null);
		Button("BackButton", panel, -780, 520, 160, 70, "Back", ctl, "Back");
		// Both tab rows sit at the same height and positions: the own-page row has four tabs and
		// the other-user row three, and MyPageController receives both and decides which to show.
		TabSprites mine = Tabs("MyTabs", panel, ctl, "MyInfo", "Record", "Achievement", "Replay");
		TabSprites others = Tabs("OtherTabs", panel, ctl, "OtherInfo", "OtherRecord", "OtherReplay");
		Set(ctl.AddComponent<MyPageController>(), "myTabSprites", mine, "otherTabSprites", others, "ActiveObjects", new GameObject[0],
			"myInfoPanel", MyInfo(panel, anchor, ctl), "recordPanel", Record(panel, anchor), "achievementPanel", Achievements(panel, anchor), "replayPanel", Replays(panel));
	}

	// One button per tab, each with its tab sprite ("..._off" / "..._on").
	static TabSprites Tabs(string name, GameObject parent, GameObject ctl, params string[] tabs) {
		GameObject g = Go(name, parent);
		var sprites = new UISprite[tabs.Length];
		// Each tab is a button named after the tab plus "Tab" that sends the tab's own name to the
		// controller, placed 300 px apart from x -450, so four tabs land at -450, -150, 150 and
		// 450.
		for (int i = 0; i < tabs.Length; i++) {
			// The true argument lets GetComponentInChildren also find the button's sprite when it
			// is inactive.
			sprites[i] = Button(tabs[i] + "Tab", g, -450 + 300 * i, 520, 280, 70, tabs[i], ctl, tabs[i]).GetComponentInChildren<UISprite>(true);
			// Sprite names follow the index, not the tab, so the three other-user tabs reuse
			// "tab0_off" to "tab2_off".
			sprites[i].spriteName = "tab" + i + "_off";
		}
		return Set(g.AddComponent<TabSprites>(), "tabs", sprites);
	}

	/// <summary>
	/// Puts a caption 220 px left of the value label and returns only the value label; the caption
	/// is never bound to anything.
	/// </summary>
	static UILabel Field(GameObject parent, string name, string caption, float x, float y) {
		Label(name + "Caption", parent, x - 220, y, caption, 24);
		return Label(name, parent, x, y, "", 24);
	}

	/// <summary>
	/// Returns the GameObject rather than the label because the panels take their loading
	/// indicators as objects.
	/// </summary>
	static GameObject Loading(string name, GameObject parent, float x, float y) { return Label(name, parent, x, y, "Loading...", 24, 30, false).gameObject; }

	/// <summary>
	/// Four rank buttons stacked 50 px apart downward from y, each sending its own function name to
	/// target; from y 100 they land at 100, 50, 0 and -50.
	/// </summary>
	static void Ranking(GameObject parent, GameObject target, float x, float y) {
		string[] fns = { "GoRankingRating10min", "GoRankingRating3min", "GoRankingErrorRate10min", "GoRankingErrorRate3min" };
		for (int i = 0; i < 4; i++) Button(fns[i], parent, x, y - 50 * i, 110, 44, "Rank", target, fns[i]);
	}

	static MyInfoPanel MyInfo(GameObject parent, UIAnchor anchor, GameObject ctl) {
		// Created with the false flag, as are the other three panel roots.
		GameObject g = Go("MyInfoPanel", parent, 0, 0, false);
		MyInfoPanel p = g.AddComponent<MyInfoPanel>();
		// Status, Challenge, Follow and Now playing all share one spot under FriendButtons; which
		// of them MyInfoPanel shows is left to that script.
		GameObject friends = Go("FriendButtons", g, 500, 380);
		Sprite("Status", friends, 0, 0, 200, 60, 2);
		Button("ChallengeButton", friends, 0, 0, 200, 60, "Challenge", g, "Challenge");
		Button("FollowButton", friends, 0, 0, 200, 60, "Follow", g, "AddFriend");
		Button("NowPlayingButton", friends, 0, 0, 200, 60, "Now playing", g, "NowPlaying", 20, false);
		// Every Field here is the value label returned by Field, so the panel writes only the
		// values and its captions stay fixed.
		Set(p, "NameLabel", Label("NameLabel", g, -400, 400, "", 36), "avatarTexture", Avatar("AvatarTexture", g, -700, 360, 160).GetComponent<AvatarTexture>(),
			"GreetingMessage", Label("GreetingMessage", g, -400, 340, "", 26), "anchor", anchor,
			"TitleIconTexture10min", Widget<UITexture>(Go("TitleIconTexture10min", g, -80, 260), 40, 40, 10), "TitleLabel10min", Field(g, "TitleLabel10min", "Title 10min", -300, 260),
			"TitleIconTexture3min", Widget<UITexture>(Go("TitleIconTexture3min", g, -80, 210), 40, 40, 10), "TitleLabel3min", Field(g, "TitleLabel3min", "Title 3min", -300, 210),
			"BacRankLabel", Field(g, "BacRankLabel", "BAC rank", -300, 160),
			"Rating10minLabel", Field(g, "Rating10minLabel", "Rating 10min", -300, 100), "Rating3minLabel", Field(g, "Rating3minLabel", "Rating 3min", -300, 50),
			"ErrorRate10minLabel", Field(g, "ErrorRate10minLabel", "Error rate 10min", -300, 0), "ErrorRate3minLabel", Field(g, "ErrorRate3minLabel", "Error rate 3min", -300, -50),
			"ChipsLabel", Field(g, "ChipsLabel", "Chips", -300, -110), "LevelLabel", Field(g, "LevelLabel", "Level", -300, -160),
			"CompleteLabel", Field(g, "CompleteLabel", "Complete %", -300, -210), "CompleteGageSprite", Sprite("CompleteGageSprite", g, -100, -210, 0, 20),
			"ChartAttackLabel", Field(g, "ChartAttackLabel", "Attack", 500, 200), "ChartDiffenceLabel", Field(g, "ChartDiffenceLabel", "Defense", 500, 160),
			"ChartGambleLabel", Field(g, "ChartGambleLabel", "Gamble", 500, 120), "ChartTacticsLabel", Field(g, "ChartTacticsLabel", "Brave", 500, 80),
			"ChartSpeedLabel", Field(g, "ChartSpeedLabel", "Speed", 500, 40), "PlayStyleLabel", Field(g, "PlayStyleLabel", "Play style", 500, 0),
			"RaderChartTexture", Widget<UITexture>(Go("RaderChartTexture", g, 400, -200), 300, 300, 10),
			"LoadingObjects", Loading("LoadingObjects", g, 0, 0), "RaderChartLoadingObjects", Loading("RaderChartLoadingObjects", g, 400, -200),
			"ShopButton", Button("ShopButton", g, -600, -380, 200, 70, "Shop", g, "GoShop").gameObject,
			"ProfileEditButton", Button("ProfileEditButton", g, -600, -300, 200, 70, "Edit", g, "GoEdit").gameObject,
			"FriendButtons", friends, "FriendListButton", Button("FriendListButton", g, -350, -380, 200, 70, "Friends", g, "GoFriendsList", 20, false, "Button-FriendList_Sprite").gameObject);
		// The rank buttons and the rank panel both use g as target, so their clicks reach
		// MyInfoPanel; the three BAC buttons below go to the page controller instead.
		Ranking(g, g, 0, 100);
		Button("BacHistoryButton", g, -100, -380, 200, 70, "BAC history", ctl, "BacHistory");
		Button("OtherBacHistoryButton", g, 150, -380, 200, 70, "Their BAC", ctl, "OtherBacHistory");
		Button("BacRankingButton", g, 400, -380, 200, 70, "BAC ranking", ctl, "BacRanking");
		ShareButtons(g, 600, -300);
		return p;
	}

	static RecordPanel Record(GameObject parent, UIAnchor anchor) {
		GameObject g = Go("RecordPanel", parent, 0, 0, false);
		RecordPanel p = g.AddComponent<RecordPanel>();
		GameObject collection = Go("CollectionPanel", g, 0, -250);
		// A hard-clipped 1000 x 300 window centred 250 px below the panel; the page buttons at x
		// -600 and 600 sit just outside its 500 px half width.
		UIPanel clip = collection.AddComponent<UIPanel>();
		clip.clipping = UIPanel.Clipping.HardClip;
		clip.clipRange = new Vector4(0, 0, 1000, 300);
		// A drag scale of (1, 0, 0) lets the collection move only sideways.
		collection.AddComponent<UIDraggablePanel>().scale = new Vector3(1, 0, 0);
		Set(p, "GameLabel", Field(g, "GameLabel", "Games", -300, 400),
			"RatingLabel10min", Field(g, "RatingLabel10min", "Rating 10min", -300, 350), "BestRatingLabel10min", Field(g, "BestRatingLabel10min", "Best 10min", -300, 300),
			"RatingLabel3min", Field(g, "RatingLabel3min", "Rating 3min", -300, 250), "BestRatingLabel3min", Field(g, "BestRatingLabel3min", "Best 3min", -300, 200),
			"ErrorRateLabel10min", Field(g, "ErrorRateLabel10min", "Error rate 10min", -300, 150), "ErrorRateLabel3min", Field(g, "ErrorRateLabel3min", "Error rate 3min", -300, 100),
			"LevelLabel", Field(g, "LevelLabel", "Level", 400, 400), "ChipsLabel", Field(g, "ChipsLabel", "Chips", 400, 350),
			"BestChipsLabel", Field(g, "BestChipsLabel", "Best chips", 400, 300), "EarnedChipsLabel", Field(g, "EarnedChipsLabel", "Earned", 400, 250),
			"EffectGetCountLabel", Field(g, "EffectGetCountLabel", "Collection", 400, -60), "CollectionPanel", collection.GetComponent<UIDraggablePanel>(),
			"GridPrefab", Loop.AsAsset(CollectionGridPrefab), "anchor", anchor, "DicePrefabs", Loop.AsAsset(DicePrefab), "DoublePrefabs", Loop.AsAsset(DoublePrefab),
			"LoadingObjectsUp", Loading("LoadingObjectsUp", g, 0, 300), "LoadingObjectsDown", Loading("LoadingObjectsDown", g, 0, -250),
			"collectionPopupPanel", CollectionPopup(g));
		// From y 350 the rank buttons fall at 350, 300, 250 and 200, in the middle column beside
		// the two rating field columns.
		Ranking(g, g, 0, 350);
		Button("DiceButton", g, 400, 150, 240, 60, "Dice", g, "OpenDiceProbabilities");
		Button("DoubleButton", g, 400, 80, 240, 60, "Doubles", g, "OpenDoubleGraph");
		Button("PrevPageButton", g, -600, -250, 80, 80, "<", g, "GoPrevPage");
		Button("NextPageButton", g, 600, -250, 80, 80, ">", g, "GoNextPage");
		return p;
	}

	// 14 buttons in 2 rows, each with its texture and lock sprite; a tap sends ButttonMessageN to the grid.
	static GameObject CollectionGridPrefab() {
		GameObject g = Go("CollectionGridPage", null);
		var buttons = new GameObject[14];
		for (int i = 0; i < 14; i++) {
			// Column i % 7 gives x from -420 to 420 in 140 px steps, and row i / 7 gives y 70 or
			// -70; for i = 9 that is column 2, row 1, at (-140, -70).
			GameObject b = Button("CollectionButton" + i, g, -420 + 140 * (i % 7), 70 - 140 * (i / 7), 120, 120, "", g, "ButttonMessage" + i).gameObject;
			Widget<UITexture>(Go("Texture", b), 120, 120, 22);
			// The lock sprite sits under its own child object at depth 23, one above the texture's
			// 22, so it draws over the picture.
			Sprite("Sprite (lock)", Go("GameObject", b), 0, 0, 60, 60, 23);
			buttons[i] = b;
		}
		Set(g.AddComponent<CollectionGrid>(), "Buttons", buttons);
		return g;
	}

	static CollectionPopupPanel CollectionPopup(GameObject parent) {
		GameObject g = Go("CollectionPopupPanel", parent, 0, 0, false);
		var labels = new UILabel[4][];
		// Each labels[i] holds a title and value pair on one row, rows 50 px apart from y 100 down
		// to -50; pair 0 becomes Param1Labels and so on.
		for (int i = 0; i < 4; i++) labels[i] = new[] { Label("ParamTitle" + i, g, 100, 100 - 50 * i, "", 24, 110), Label("ParamValue" + i, g, 350, 100 - 50 * i, "", 24, 110) };
		Button("PrevButton", g, -450, 0, 80, 80, "<", g, "Prev", 110);
		Button("NextButton", g, 450, 0, 80, 80, ">", g, "Next", 110);
		return Set(g.AddComponent<CollectionPopupPanel>(), "Param1Labels", labels[0], "Param2Labels", labels[1], "Param3Labels", labels[2], "Param4Labels", labels[3],
			"DescriptionLabel", Label("DescriptionLabel", g, 0, -200, "", 24, 110), "TitleTexture", Widget<UITexture>(Go("TitleTexture", g, 0, 250), 300, 60, 110),
			"IconTexture", Widget<UITexture>(Go("IconTexture", g, -250, 250), 60, 60, 110), "MainTexture", Widget<UITexture>(Go("MainTexture", g, -200, 0), 300, 200, 110));
	}

	static GameObject DicePrefab() {
		GameObject g = Go("DiceGraph", null);
		var labels = new UILabel[36];
		// Label i is named for the die pair (i / 6 + 1, i % 6 + 1) and placed row by row: i = 13
		// gives "Dice32" at (-180, 110).
		for (int i = 0; i < 36; i++) labels[i] = Label("Dice" + (i / 6 + 1) + (i % 6 + 1), g, -300 + 120 * (i % 6), 250 - 70 * (i / 6), "", 24, 110);
		Set(g.AddComponent<DiceGraph>(), "labels", labels, "DescriptionLabel", Label("DescriptionLabel", g, 0, -200, "", 24, 110));
		return g;
	}

	static GameObject DoublePrefab() {
		GameObject g = Go("DoubleGraph", null);
		Set(g.AddComponent<DoubleGraph>(), "DescriptionLabel", Label("DescriptionLabel", g, 0, -200, "", 24, 110), "GraphTexture", Widget<UITexture>(Go("GraphTexture", g, 0, 50), 400, 300, 110));
		return g;
	}

	static AchievementPanel Achievements(GameObject parent, UIAnchor anchor) {
		GameObject g = Go("AchievementPanel", parent, 0, 0, false);
		GameObject drag = Go("AchievementList", g, 0, 0);
		// Only the clip range is set on this panel; the grid below starts at its top left corner
		// and stacks cells 100 px apart downward.
		drag.AddComponent<UIPanel>().clipRange = new Vector4(0, 0, 1400, 800);
		UIGrid grid = Go("AchievementGrid", drag, -600, 350).AddComponent<UIGrid>();
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = 100;
		return Set(g.AddComponent<AchievementPanel>(), "achievementPrefab", Loop.AsAsset(AchievementCellPrefab), "draggablePanel", drag.AddComponent<UIDraggablePanel>(),
			"anchor", anchor, "Grid", grid, "TitleLabel", Label("AchievementCount", g, 600, 450, "", 28), "LoadingObjects", Loading("LoadingObjects", g, 0, 0));
	}

	static GameObject AchievementCellPrefab() {
		GameObject g = Go("AchievementCell", null);
		Set(g.AddComponent<AchievementCell>(), "starSprite", Sprite("Star", g, 0, 0, 40, 40, 11), "iconTexture", Widget<UITexture>(Go("Icon", g, 60, 0), 60, 60, 11),
			"TitleLabel", Label("Title", g, 300, 20, "", 26), "DescriptionLabel", Label("Description", g, 300, -20, "", 22), "RewardLabel", Label("Reward", g, 800, 0, "", 22));
		return g;
	}

	static ReplayPanel Replays(GameObject parent) {
		GameObject g = Go("ReplayPanel", parent, 0, 0, false);
		GameObject drag = Go("ReplayList", g, 0, 0);
		// A drag scale of (0, 1, 0) allows only vertical scrolling of the replay list.
		drag.AddComponent<UIDraggablePanel>().scale = new Vector3(0, 1, 0);
		drag.AddComponent<UIPanel>().clipRange = new Vector4(0, 0, 1400, 700);
		UIGrid grid = Go("ReplayGrid", drag, 0, 280).AddComponent<UIGrid>();
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = 140;
		// With sorted set, NGUI's UIGrid orders its cells by object name when it repositions them.
		grid.sorted = true;
		GameObject mins = Go("MinTabs", g);
		UISprite ten = Button("Click10min", mins, -150, 430, 200, 60, "10min", g, "Click10min").GetComponentInChildren<UISprite>(true);
		UISprite three = Button("Click3min", mins, 150, 430, 200, 60, "3min", g, "Click3min").GetComponentInChildren<UISprite>(true);
		// The 10 min tab starts drawn as selected and the 3 min tab as not; the same two sprites
		// go to ReplayPanel as its minTabSprites.
		ten.spriteName = "tab0_on";
		three.spriteName = "tab1_off";
		string[] pages = { "FirstPage", "PrevPage", "NextPage", "LastPage" };
		// The four paging buttons are 200 px apart from x -300 and each sends its own name to the
		// panel.
		for (int i = 0; i < 4; i++) Button(pages[i], g, -300 + 200 * i, -450, 180, 60, pages[i], g, pages[i]);
		return Set(g.AddComponent<ReplayPanel>(), "ReplayPrefab", Loop.AsAsset(ReplayCellPrefab), "GamePanel", drag.GetComponent<UIDraggablePanel>(), "Grid", grid,
			"LoadingObjects", Loading("LoadingObjects", g, 0, 0), "minTabSprites", Set(mins.AddComponent<TabSprites>(), "tabs", new[] { ten, three }));
	}

	// A played game: white on the left, black on the right; their avatars open their pages, the button the replay.
	internal static GameObject ReplayCellPrefab() {
		GameObject g = Go("ReplayCell", null);
		// Both avatars are built first so they can get tap targets and then be bound below by
		// their AvatarTexture components.
		GameObject left = Avatar("LeftAvatarTexture", g, -550, 0, 100), right = Avatar("RightAvatarTexture", g, 550, 0, 100);
		// Box gives each avatar a tappable area, and Message routes that tap to GoLeftUser or
		// GoRightUser on the cell itself.
		Message(Box(left, 1, 1).gameObject, g, "GoLeftUser");
		Message(Box(right, 1, 1).gameObject, g, "GoRightUser");
		Button("ReplayButton", g, 0, -40, 160, 50, "Replay", g, "GoReplay");
		Set(g.AddComponent<ReplayCell>(), "LeftAvatarTexture", left.GetComponent<AvatarTexture>(), "RightAvatarTexture", right.GetComponent<AvatarTexture>(),
			"LeftNameLabel", Label("LeftNameLabel", g, -380, 20, "", 26), "LeftRatingLabel", Label("LeftRatingLabel", g, -380, -20, "", 22),
			"LeftWinLoseSprite", Sprite("LeftWinLoseSprite", g, -250, 0, 80, 40, 11), "RightNameLabel", Label("RightNameLabel", g, 380, 20, "", 26),
			"RightRatingLabel", Label("RightRatingLabel", g, 380, -20, "", 22), "RightWinLoseSprite", Sprite("RightWinLoseSprite", g, 250, 0, 80, 40, 11),
			"TimeLabel", Label("TimeLabel", g, 0, 30, "", 22), "VsSprite", Sprite("VsSprite", g, 0, 0, 60, 40, 11));
		return g;
	}

	// Hung under the anchor keeping its world size: its own scale is the UI root's.
	static GameObject MyInfoSetting() {
		GameObject g = Go("MyInfoSetting", null);
		// PX is applied to the pop-up's own root, so it keeps the UI root's scale when placed
		// under the anchor.
		g.transform.localScale = Vector3.one * PX;
		Sprite("MyInfoSettingBackground", g, 0, 0, 1400, 1000, 100);
		GameObject input = Go("CommentInput", g, -100, 350);
		Box(input, 600, 60);
		Label("Label", input, 0, 0, "", 26, 110);
		// Both lists are panels at depth 110 so their cells draw over the pop-up's depth 100
		// background.
		UIDraggablePanel avatars = Scroll("Avatars", g, -600, 200), countries = Scroll("Countries", g, 400, 150);
		UIGrid avatarGrid = Go("AvatarGrid", avatars.gameObject).AddComponent<UIGrid>(), frameGrid = Go("IconFrameGrid", g, -600, -50).AddComponent<UIGrid>();
		UIGrid countryGrid = Go("CountryGrid", countries.gameObject).AddComponent<UIGrid>();
		// The chained assignment gives the avatar and frame grids the same 130 px cell width; only
		// the country grid runs vertically.
		avatarGrid.cellWidth = frameGrid.cellWidth = 130;
		countryGrid.arrangement = UIGrid.Arrangement.Vertical;
		countryGrid.cellHeight = 50;
		Button("CommentOKButton", g, 350, 350, 160, 60, "OK", g, "CommentOK", 110);
		Button("EditCountryButton", g, 100, 150, 200, 60, "Country", g, "EditCountry", 110);
		Button("CountryOKButton", g, 100, 80, 200, 60, "OK", g, "CountryOK", 110);
		Set(g.AddComponent<MyInfoSettingPanel>(), "CountryLabel", Label("CountryLabel", g, -300, 150, "", 26, 110), "CountryTexture", Widget<UITexture>(Go("CountryTexture", g, -450, 150), 48, 32, 110),
			"CommentInput", input.AddComponent<UIInput>(), "CountryDrragablePanel", countries, "CountryGrid", countryGrid, "CountryCellPrefab", Loop.AsAsset(CountryCellPrefab),
			"AvatarDrragablePanel", avatars, "AvatarGrid", avatarGrid, "AvatarCellPrefab", Loop.AsAsset(AvatarCellPrefab),
			"IconFrameLabel", Label("IconFrameLabel", g, -300, -50, "No frames yet", 24, 110, false).gameObject, "IconFrameGrid", frameGrid);
		// The bonus code row is added after the settings panel is bound and is not one of its
		// fields; PromotionCodeCell owns it.
		PromotionCode(g);
		return g;
	}

	static UIDraggablePanel Scroll(string name, GameObject parent, float x, float y) {
		GameObject g = Go(name, parent, x, y);
		g.AddComponent<UIPanel>().depth = 110; // over the popup's background
		return g.AddComponent<UIDraggablePanel>();
	}

	static GameObject AvatarCellPrefab() {
		// Button is given no target because the cell does not exist yet; the next line points its
		// message back at the cell so Select reaches AvatarCell.
		UIButton b = Button("AvatarCell", null, 0, 0, 120, 120, "", null, "Select", 110);
		GameObject g = b.gameObject;
		g.GetComponent<UIButtonMessage>().target = g;
		// Arguments are evaluated left to right, so the UISprite lookup runs before the Twitter
		// and Facebook sprites are created and finds the button's own background sprite.
		Set(g.AddComponent<AvatarCell>(), "texture", Widget<UITexture>(Go("Texture", g), 100, 100, 112), "BGSprite", g.GetComponentInChildren<UISprite>(true),
			"TWSprite", Sprite("TwitterSprite", g, 40, -40, 30, 30, 113).gameObject, "FBSprite", Sprite("FacebookSprite", g, 40, -40, 30, 30, 113).gameObject);
		return g;
	}

	static GameObject CountryCellPrefab() {
		UIButton b = Button("CountryCell", null, 0, 0, 400, 46, "", null, "Select", 110);
		// Same target rebinding as the avatar cell, so Select reaches CountryCell.
		b.GetComponent<UIButtonMessage>().target = b.gameObject;
		// The bound label is the button's own caption label, looked up with inactive children
		// included.
		Set(b.gameObject.AddComponent<CountryCell>(), "Label", b.GetComponentInChildren<UILabel>(true));
		return b.gameObject;
	}

	// A bonus code's row, as the code list shows it: its title and description, the code's input, and "entered" once used.
	static void PromotionCode(GameObject parent) {
		GameObject g = Go("PromotionCodeCell", parent, 0, -350);
		// The input group starts active and the "Entered" group is created with the false flag;
		// PromotionCodeCell gets both objects to switch between them.
		GameObject inputs = Go("InputObjects", g), entered = Go("EnteredObjects", g, 0, 0, false);
		Label("Entered", entered, 300, 0, "Entered", 26, 110);
		GameObject field = Go("PromotionCodeInput", inputs, 300, 0);
		Box(field, 300, 60);
		Label("Label", field, 0, 0, "", 26, 110);
		UIInput input = field.AddComponent<UIInput>();
		// Submitting the field calls OnInputSubmit on the row, where PromotionCodeCell is
		// attached.
		input.eventReceiver = g;
		input.functionName = "OnInputSubmit";
		Set(g.AddComponent<PromotionCodeCell>(), "TitleLabel", Label("PromotionTitle", g, -300, 20, "Bonus code", 26, 110),
			"DescriptionLabel", Label("PromotionDescription", g, -300, -20, "", 22, 110), "InputObjects", inputs, "EnteredObjects", entered, "Input", input);
	}

	// Scene 5: the ranking the scene info asks for, and Back.
	public static void BuildRanking() {
		// Uses the same root, camera, sound and depth-0 panel as scene 4; the controller again has
		// no parent and is built only after its labels exist.
		GameObject panel = Root(out UIAnchor anchor);
		GameObject ctl = Go("RankingController", null);
		Button("BackButton", panel, -780, 520, 160, 70, "Back", ctl, "Back");
		Set(ctl.AddComponent<RankingController>(), "TitleLabel", Label("RankingTitle", panel, 0, 450, "", 36), "RankingLabel", Label("RankingLabel", panel, 0, 0, "", 28),
			"LoadingObjects", Loading("LoadingObjects", panel, 0, -400));
	}
}
