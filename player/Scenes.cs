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
		managers.AddComponent<SceneManager>();
		// Singletons the game scene reaches from any scene (its per-scene ones, as GameBGM, are in its builder).
		managers.AddComponent<LoginInfo>();
		managers.AddComponent<CurrentUser>();
		managers.AddComponent<PollingInformation>();
		GameScene.Set(managers.AddComponent<NoticeManager>(), "tcpip", managers.AddComponent<NoticeGameTCPIP>());
		managers.AddComponent<Adverse>();
		managers.AddComponent<FacebookPlugin>();
		managers.AddComponent<TwitterPlugin>();
		SceneManager.Instance.LoadNewScene(scene, info);
	}

	public static void Register() {
		Loop.Scenes[3] = GameScene.Build;
		GameScene.RegisterPrefabs();
		Loop.Scenes[6] = OptionScene.Build;
		Loop.Prefabs["ShopPopup"] = OptionScene.ShopPopup;
	}
}
