// The player's scene registry: one builder per scene id (and per prefab Resources.Load asks for),
// creating the GameObjects a scene file would hold with the real components and fields.
using System.Collections;
using UnityEngine;

public static class Scenes {
	// Builds the objects that live across scenes, registers the builders and loads the first scene.
	public static void Start(int scene, Hashtable info) {
		Register();
		var managers = new GameObject("Managers");
		Object.DontDestroyOnLoad(managers);
		managers.AddComponent<SceneManager>().RootSceneID = 1; // as the scenes set it: Back with no history reaches the title
		// Singletons the game scene reaches from any scene (its per-scene ones, as GameBGM, are in its builder).
		managers.AddComponent<LoginInfo>();
		managers.AddComponent<CurrentUser>();
		managers.AddComponent<PollingInformation>();
		// The device's country, as a phone's native plug-in reports it.
		managers.AddComponent<SystemDataPlugin>().SetCountryCode(System.Globalization.RegionInfo.CurrentRegion.ThreeLetterISORegionName);
		GameScene.Set(managers.AddComponent<NoticeManager>(), "tcpip", managers.AddComponent<NoticeGameTCPIP>());
		managers.AddComponent<Adverse>();
		// The web view that outlives its scenes, and the SNS sign-ins (TwitterPlugin also runs the sign-up requests).
		managers.AddComponent<SingleWebViewObject>();
		managers.AddComponent<FacebookPlugin>();
		managers.AddComponent<TwitterPlugin>();
		SceneManager.Instance.LoadNewScene(scene, info);
	}

	public static void Register() {
		Loop.Scenes[1] = OpeningScene.Build;
		Loop.Scenes[0] = Loop.Scenes[2] = WebScene.Build;
		Loop.Scenes[3] = GameScene.Build;
		Loop.Scenes[7] = FriendScene.Build;
		GameScene.RegisterPrefabs();
		OpeningScene.RegisterPrefabs();
		MyPageScene.Register();
		FriendScene.RegisterPrefabs();
		Loop.Scenes[6] = OptionScene.Build;
		Loop.Prefabs["ShopPopup"] = OptionScene.ShopPopup;
	}
}
