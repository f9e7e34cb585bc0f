/*
 * Extension methods on SceneManager that give each backgammon screen a fixed scene number from 0
 * to 7, without reading the SceneManager argument. Callers pass these numbers to LoadNewScene.
 */
using UnityEngine;

namespace VelteVia {
	public static class BackgammonSceneID {
		public static int SignUpSceneID(this SceneManager sceneManager) { return 0; }
		public static int OpeningSceneID(this SceneManager sceneManager) { return 1; }
		public static int WebSceneID(this SceneManager sceneManager) { return 2; }
		public static int GameSceneID(this SceneManager sceneManager) { return 3; }
		public static int MyPageSceneID(this SceneManager sceneManager) { return 4; }
		public static int RankingSceneID(this SceneManager sceneManager) { return 5; }
		public static int OptionSceneID(this SceneManager sceneManager) { return 6; }
		public static int FriendSceneID(this SceneManager sceneManager) { return 7; }
	}
}
