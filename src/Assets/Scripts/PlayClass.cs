// Starting games: a video ad may be due before one; no video ad service runs here, so the game goes straight on.
// PlayGame starts a ranked network game of a time mode ("t600:0", "t180:0") in the game scene.
using System;
using VelteVia;

public static class PlayClass {
	public static void PlayGame(string timeMode) {
		showVideoBeforeGameIfNeeded(() => SceneManager.Instance.LoadNewScene(BackgammonSceneID.GameSceneID(SceneManager.Instance),
			GameSceneSwitcher.SceneTypeKey, GameSceneSwitcher.SceneType.NETWORK, "game_mode", "bg_" + timeMode));
	}

	public static void showVideoBeforeGameIfNeeded(Action then) {
		then();
	}
}
