// The player's builder for scene 7 (the friends list: FriendController) and for the FindFriendPopup prefab the list and the
// title open, with the friend cells both fill: the objects, components and fields a scene file would set, with blank art.
using UnityEngine;
using static GameScene;

public static class FriendScene {
	public static void RegisterPrefabs() {
		Loop.Prefabs["FindFriendPopup"] = FindFriendPopup;
	}

	public static void Build() {
		GameObject ui = UiRoot("UI Root");
		Camera cam = UiCamera(ui);
		GameObject panel = Panel("Panel", ui, 0);
		GameObject ctl = Go("FriendController", ui);
		UIAnchor anchor = Go("Anchor", ui).AddComponent<UIAnchor>();
		anchor.uiCamera = cam;
		Sound();

		// Following / Followers: a SwitchButton whose sprite marks the list shown.
		SwitchButton follow = Go("FollowSwitch", panel).AddComponent<SwitchButton>();
		follow.onSprite = Sprite("FollowingOnSprite", follow.gameObject, -300, 380, 260, 80, 1).gameObject;
		follow.offSprite = Sprite("FollowerOnSprite", follow.gameObject, 0, 380, 260, 80, 1).gameObject;
		Button("FollowingButton", panel, -300, 380, 260, 80, "Following", follow.gameObject, "OnClick");
		Button("FollowerButton", panel, 0, 380, 260, 80, "Followers", follow.gameObject, "OffClick");
		Button("FindFriendButton", panel, 700, 380, 200, 80, "Find", ctl, "FindFriend");
		Button("BackButton", panel, -800, 500, 160, 80, "Back", ctl, "Back");

		Set(ctl.AddComponent<FriendController>(), "anchor", anchor, "TitleLabel", Label("TitleLabel", panel, 0, 500, "", 40),
			"NumLabel", Label("NumLabel", panel, 350, 380), "FollowSwitchButton", follow,
			"NoFriendLabel", Label("NoFriendLabel", panel, 0, 0, "", 28, 10, false),
			"FriendDraggablePanel", List(panel, 1, out UIGrid grid), "FriendGrid", grid, "FriendCellPrefab", Loop.AsAsset(FriendCell),
			"LoadingObjects", Label("LoadingLabel", panel, 0, -480, "Loading...", 28, 10, false).gameObject);
	}

	// The scrolled list: a panel over the others, showing 1600 x 600 px, and a grid of cells from the top down.
	static UIDraggablePanel List(GameObject parent, int depth, out UIGrid grid) {
		GameObject list = Panel("FriendList", parent, depth);
		UIPanel view = list.GetComponent<UIPanel>();
		view.clipping = UIPanel.Clipping.AlphaClip;
		view.clipRange = new Vector4(0, -20, 1600, 600);
		grid = Go("FriendGrid", list).AddComponent<UIGrid>();
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = 100;
		return list.AddComponent<UIDraggablePanel>();
	}

	// Each cell's state buttons start hidden: DisplayUserList shows the one the user's state calls for.
	static GameObject FriendCell() {
		GameObject cell = Go("FriendCell", null);
		Set(cell.AddComponent<FriendCell>(), "NameLabel", Label("NameLabel", cell, -300, 0));
		Sprite("Status", cell, 300, 0, 200, 70, 2, false);
		Button("ChallengeButton", cell, 300, 0, 200, 70, "Challenge", cell, "Challenge", 2, false);
		Button("FollowButton", cell, 300, 0, 200, 70, "Follow", cell, "AddFriend", 2, false);
		Button("NowPlayingButton", cell, 300, 0, 200, 70, "Now playing", cell, "NowPlaying", 2, false);
		return cell;
	}

	// ShowFindFriendPopup puts it under the anchor keeping its world size: its own scale is the UI root's.
	static GameObject FindFriendPopup() {
		GameObject box = Go("FindFriendPopup", null);
		box.transform.localScale = Vector3.one * PX;
		FindFriendPopup popup = box.AddComponent<FindFriendPopup>();
		Sprite("FindFriendWindow", box, 0, 0, 1000, 900);
		GameObject name = Go("NameInput", box, -150, 350);
		Box(name, 500, 80);
		UIInput input = name.AddComponent<UIInput>();
		input.label = Label("NameLabel", name, 0, 0, "Name", 28, 2);
		input.eventReceiver = box;
		input.functionName = "Search";
		Button("SearchButton", box, 250, 350, 200, 80, "Search", box, "Search", 2);
		Set(popup, "NameInput", name, "FriendDraggablePanel", List(box, 110, out UIGrid grid), "FriendGrid", grid,
			"FriendCellPrefab", Loop.AsAsset(FriendCell), "LoadingObjects", Label("LoadingLabel", box, 0, -400, "Loading...", 28, 2, false).gameObject);
		return box;
	}
}
