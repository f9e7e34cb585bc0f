/*
 * Drives SceneManager's history on the engine loop. Scene ids 0 to 7 each get a factory that makes
 * a GameObject named after the id. The test then loads, replaces and pops scenes, stepping the
 * loop after each call so the load finishes before the asserts run.
 */
using System;
using UnityEngine;
using VelteVia;
using Xunit;
using Assert = Xunit.Assert;

namespace Tests {
	public class SceneManagerTests : LoopTest {
		[Fact]
		public void HistoryLoadsScenesThroughTheRegistry() {
			Scenes.Start(1, new System.Collections.Hashtable());
			for (int id = 0; id < 8; id++) {
				int scene = id;
				Loop.Scenes[scene] = () => new GameObject("Scene" + scene);
			}
			var sceneManager = SceneManager.Instance;
			Loop.Step(0.1f);

			sceneManager.LoadNewScene(sceneManager.MyPageSceneID(), "user_id", "u1");
			Loop.Step(0.1f);
			Assert.Equal(sceneManager.MyPageSceneID(), Application.loadedLevel);
			Assert.NotNull(GameObject.Find("Scene4"));
			Assert.Null(GameObject.Find("Scene1"));
			Assert.Equal("u1", sceneManager.nowSceneInfo["user_id"]);

			sceneManager.LoadNewSceneWithReplacing(sceneManager.RankingSceneID());
			Loop.Step(0.1f);
			// Replacing swaps the current entry instead of pushing. Scene 4 leaves the history, so
			// it reads [5,1,] with the new scene above the starting scene 1.
			Assert.Equal("[5,1,]", sceneManager.HistoryString());

			sceneManager.LoadOldScene();
			Loop.Step(0.1f);
			Assert.Equal(1, Application.loadedLevel);
			Assert.True(sceneManager.IsCurrentSceneFromLoadOldScene());
			Assert.Same(sceneManager, SceneManager.Instance);

			sceneManager.LoadOldScene(); // no history left: the root scene, the title, anew
			Loop.Step(0.1f);
			Assert.Equal(1, Application.loadedLevel);
			Assert.False(sceneManager.IsCurrentSceneFromLoadOldScene());
		}
	}
}
