// The player's builder for scene 6 (Option: the settings panel) and for the "ShopPopup" prefab, with blank art.
// A switch shows its ON or OFF button; a tap on it flips the switch.
using UnityEngine;

public static class OptionScene {
	public static void Build() {
		GameObject ui = GameScene.UiRoot("UI Root");
		Camera cam = GameScene.UiCamera(ui);
		GameObject anchor = GameScene.Go("Anchor", GameScene.Panel("Panel", ui, 0));
		anchor.AddComponent<UIAnchor>().uiCamera = cam;
		GameScene.Sound(); // first: its Start reads the sound settings the panel shows
		SettingPanel(anchor);
		GameScene.Button("BackButton", anchor, -780, 520, 160, 70, "Back", SceneManager.Instance.gameObject, "LoadOldScene");
	}

	// SettingPanel and what it binds and its buttons reach (the title's settings popup holds the same).
	internal static SettingPanel SettingPanel(GameObject parent) {
		GameObject g = GameScene.Go("SettingPanel", parent);
		var panel = g.AddComponent<SettingPanel>();
		UIInput url = Input("PersonalWebUrlInput", g, -120, "");
		url.eventReceiver = g;
		url.functionName = "MyPageUrlSubmit";
		GameScene.Set(panel, "MusicSwitchButton", Switch("MusicSwitch", g, 420), "SESwitchButton", Switch("SESwitch", g, 340),
			"EmailInput", Input("EmailInput", g, 240, "E-mail"), "PasswordInput", Input("PasswordInput", g, 170, "Password"),
			"PasswordConfirmInput", Input("PasswordConfirmInput", g, 100, "Confirm password"), "PersonalWebUrlInput", url);
		GameScene.Button("RegisterButton", g, 0, 20, 240, 70, "Register", g, "RegisterButton");
		string[,] buttons = { { "FacebookShareButton", "Facebook", "SharePersonalUrlFacebook" }, { "TwitterShareButton", "Twitter", "SharePersonalUrlTwitter" },
			{ "MailShareButton", "Mail", "SharePersonalUrlMail" }, { "CopyUrlButton", "Copy", "ClickPersonalUrlCopy" } };
		for (int i = 0; i < 4; i++) GameScene.Button(buttons[i, 0], g, -375 + 250 * i, -200, 220, 70, buttons[i, 1], g, buttons[i, 2]);
		GameScene.Button("LogoutButton", g, 0, -320, 240, 70, "Logout", g, "LogoutButton");
		return panel;
	}

	static SwitchButton Switch(string name, GameObject parent, float y) {
		GameObject g = GameScene.Go(name, parent, 0, y);
		var s = g.AddComponent<SwitchButton>();
		s.onSprite = GameScene.Button(name + "On", g, 0, 0, 160, 60, "ON", g, "OffClick").gameObject;
		s.offSprite = GameScene.Button(name + "Off", g, 0, 0, 160, 60, "OFF", g, "OnClick").gameObject;
		return s;
	}

	static UIInput Input(string name, GameObject parent, float y, string placeholder) {
		GameObject g = GameScene.Go(name, parent, 0, y);
		GameScene.Box(g, 600, 60);
		var input = g.AddComponent<UIInput>();
		input.label = GameScene.Label("Label", g, 0, 0, placeholder);
		input.isPassword = name.StartsWith("Password");
		return input;
	}

	// The shop: ShopPopup fills its grid with ShopCells, each with a Buy button.
	internal static GameObject ShopPopup() {
		GameObject g = GameScene.Go("ShopPopup", null);
		var grid = GameScene.Go("ShopGrid", g, -300, 200).AddComponent<UIGrid>();
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = 130;
		GameScene.Set(g.AddComponent<ShopPopup>(), "ShopGrid", grid, "ShopCellPrefab", Loop.AsAsset(ShopCell));
		return g;
	}

	static GameObject ShopCell() {
		GameObject g = GameScene.Go("ShopCell", null);
		GameScene.Set(g.AddComponent<ShopCell>(), "IconTexture", Texture("IconTexture", g, -100), "CurtainTexture", Texture("CurtainTexture", g, 0),
			"BonusTexture", Texture("BonusTexture", g, 100), "ValueLabel", GameScene.Label("ValueLabel", g, 0, 0), "ValueLabel0", GameScene.Label("ValueLabel0", g, 0, 0),
			"PriceLabel", GameScene.Label("PriceLabel", g, 300, 0));
		GameScene.Button("BuyButton", g, 500, 0, 160, 70, "Buy", g, "Purchase");
		return g;
	}

	static UITexture Texture(string name, GameObject parent, float x) {
		return GameScene.Widget<UITexture>(GameScene.Go(name, parent, x, 0), 100, 100, 1);
	}
}
