using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	// The game scene as the player builds it (player/GameScene.cs), driven by the player's input calls.
	public class GameSceneTests : LoopTest {
		GameSceneController controller;
		Backgammon game;

		void Start(int type, int seed) {
			// The seed fixes the dice; seed 8 gives White the opening 6-1 that the drag test
			// relies on.
			UnityEngine.Random.InitState(seed);
			var info = new Hashtable { { "type", type }, { "level", 50 } };
			Scenes.Start(3, info);
			Loop.Step(0.1f);
			controller = Object.FindObjectOfType<GameSceneController>();
			// Reads a private field by name, so renaming "backgammon" breaks these tests.
			game = (Backgammon)typeof(GameSceneController).GetField("backgammon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);
		}

		// Until the side on turn can move its checkers.
		void WaitForMoves() {
			// The exact type check leaves out checkers of subclasses of Piece.
			Assert.True(Loop.RunUntil(() => game.Dice != null && Object.FindObjectsOfType<Piece>().Any(p => p.IsBlack == game.IsBlackTurn() && p.Enabled() && p.GetType() == typeof(Piece)), 30));
			Loop.Run(0.5f);
		}

		/// <summary>
		/// Points are numbered from the side on turn.
		/// </summary>
		Vector3 At(int point) { return controller.boardCoordinate.WorldPositionOfAreaCenter(point, game.IsBlackTurn()); }

		void Click(string name) {
			Assert.True(Loop.RunUntil(() => GameObject.Find(name) != null, 10), name + " never showed");
			Assert.True(UICamera.Click(GameObject.Find(name)), name + " took no click");
			Loop.Run(0.5f);
		}

		// Plays the whole roll, one die at a time, by dragging checkers.
		void PlayTurn() {
			while (!game.CanChangeTurn()) {
				// Always plays the first movable checker to its first target, one die per pass,
				// until the roll is used up.
				int from = game.MovableFromPointsWithoutBackMove()[0];
				UICamera.Drag(At(from), At(game.MovableToPointsWithOneDice(from)[0]));
				Loop.Run(1f);
			}
		}

		[Fact]
		public void LocalGameEndsByAPassedDouble() {
			Start(0, 1);
			WaitForMoves();
			PlayTurn();
			Click("ChangeTurnButton");
			Click("DoubleButton");
			Click("PassButton");

			Assert.True(Loop.RunUntil(() => Object.FindObjectOfType<EndModalView>() != null && Labels().Contains("1 point"), 20));
			Assert.Contains("Pass", Labels());
			Assert.Equal(Backgammon.GameState.AfterGame, game.gameState);
			Click("TopButton");
			Assert.Equal(1, SceneManager.Instance.nowSceneID);
		}

		string[] Labels() { return Object.FindObjectsOfType<UILabel>().Where(l => l.gameObject.activeInHierarchy).Select(l => l.text).ToArray(); }

		[Fact]
		public void TapsAndDragsMoveCheckersOnlyWhereTheRulesAllow() {
			Start(0, 8); // White opens with 6-1
			WaitForMoves();
			int[] before = game.turns;

			// a drag from 13 onto 12, which Black holds: the checker goes back, nothing moves
			Assert.True(game.NumberOfPieces(25 - 12, true) >= 2);
			var piece = Object.FindObjectsOfType<Piece>().First(p => p.Enabled() && controller.boardCoordinate.Point(p.transform.position, false) == 13);
			Vector3 home = piece.transform.position;
			UICamera.Drag(home, At(12));
			Loop.Run(1f);
			Assert.Equal(before, game.turns);
			Assert.Equal("move", game.CurrentMoveString());
			Assert.True(Vector3.Distance(home, piece.transform.position) < 0.01f);

			// a drag to a legal point plays it; Undo takes it back
			int from = game.MovableFromPointsWithoutBackMove()[0], to = game.MovableToPointsWithOneDice(from)[0];
			UICamera.Drag(At(from), At(to));
			Loop.Run(1f);
			// A trailing "*" marks a hit and is dropped before comparing.
			Assert.Equal(from + "/" + to, game.CurrentMoveString().TrimEnd('*'));
			Click("UndoButton");
			Assert.Equal(before, game.turns);

			// a tap on a checker with one obvious move plays it
			int dwim = game.MovableFromPointsWithoutBackMove().First(game.HasDwimMove);
			UICamera.Touch(At(dwim));
			Loop.Run(1f);
			Assert.StartsWith(dwim + "/", game.CurrentMoveString());
		}

		[Fact]
		public void TheBotPlaysItsTurnInABotGame() {
			Start(2, 2);
			Assert.True(Loop.RunUntil(() => game.Dice != null, 30));
			int[] blacks = game.Blacks;
			// The bot plays Black; when White opens, the test plays White's turn first.
			if (!game.IsBlackTurn()) {
				WaitForMoves();
				PlayTurn();
				Click("ChangeTurnButton");
			}
			Assert.True(Loop.RunUntil(() => Enumerable.Range(0, game.record.LastIndex + 1).Any(i => game.record.GetAction(i) is Backgammon.Record.Move m && m.IsBlackAction), 60));
			Assert.NotEqual(blacks, game.Blacks);
			// Black still has all 15 checkers, wherever they were moved.
			Assert.Equal(15, game.Blacks.Sum());
		}
	}
}
