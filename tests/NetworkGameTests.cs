/*
 * Plays ranked matches end to end through the in-process game server: this process runs the
 * networked game scene as user 1, while StartBob launches a second player process signed in as
 * user 2 and steers it by writing commands such as drag, click and screen to its standard input.
 * Everything that process prints is gathered in bobSays, and Bob repeats a command until its
 * effect is seen. Other tests skip the second process and open raw BGGameTCPIP clients whose
 * Client delegate registers them and keeps every line they receive, or replace the server's
 * private random generator with a seeded one so the opening roll is known. Dispose ends the child
 * process, then runs the base cleanup, then deletes the child's data folder.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	// Ranked matches through the game server stand-in: this process plays Alice; Bob is a child player process on stdin.
	public class NetworkGameTests : ServerTest {
		/// <summary>
		/// The child process; null in tests that never start it, which Dispose checks.
		/// </summary>
		Process bob;
		/// <summary>
		/// Output lines are appended on the process's reader thread and read by the test thread, so
		/// both sides lock it.
		/// </summary>
		readonly StringBuilder bobSays = new StringBuilder();
		/// <summary>
		/// Created once per test and reused when the child is started again, so a restarted child
		/// reads its prefs from the same folder.
		/// </summary>
		string bobData;
		/// <summary>
		/// Both are set by StartAlice; game is the model behind this process's scene, queried
		/// directly for turns, dice and state.
		/// </summary>
		TCPGameSceneController controller;
		Backgammon game;

		void SignIn(string id, string session) {
			PlayerPrefs.SetString("login_info_id", id);
			PlayerPrefs.SetString("login_info_session", session);
		}

		/// <summary>
		/// Scene type 1 is the networked game with the given mode; the model is read from the
		/// private backgammon field declared on GameSceneController, the base class, because the
		/// field is not public.
		/// </summary>
		void StartAlice(string mode = "bg_t600:0") {
			Scenes.Start(3, new Hashtable { { "type", 1 }, { "game_mode", mode } });
			Loop.Step(0.1f);
			controller = Object.FindObjectOfType<TCPGameSceneController>();
			game = (Backgammon)typeof(GameSceneController).GetField("backgammon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);
		}

		/// <summary>
		/// Each start writes a new session for user 2 into the child's PlayerPrefs.json, then runs
		/// Player.dll on scene 3 with the same networked info as this process. BACKGAMMONACE_DATA
		/// points the child at that folder, and its output is read line by line as it arrives.
		/// </summary>
		void StartBob() {
			bobData = bobData ?? Path.Combine(Path.GetTempPath(), "backgammonace-bob-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(bobData);
			File.WriteAllText(Path.Combine(bobData, "PlayerPrefs.json"), "{\"login_info_id\":\"s:2\",\"login_info_session\":\"s:" + Server.Store.NewSession(Server.Store.ById("2")) + "\"}");
			var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
			foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--scene", "3", "--info", "type=1", "--info", "game_mode=bg_t600:0" }) { start.ArgumentList.Add(a); }
			start.Environment["BACKGAMMONACE_DATA"] = bobData;
			bob = Process.Start(start);
			bob.OutputDataReceived += (s, e) => { lock (bobSays) { bobSays.AppendLine(e.Data); } };
			bob.BeginOutputReadLine();
		}

		/// <summary>
		/// The whole process tree is killed and awaited before the base cleanup, and the folder is
		/// deleted last, once the child can no longer hold files in it.
		/// </summary>
		public override void Dispose() {
			if (bob != null) {
				bob.Kill(true);
				bob.WaitForExit();
			}
			base.Dispose();
			if (bobData != null) { Directory.Delete(bobData, true); }
		}

		static bool Shown(string name) { return GameObject.Find(name) != null; }

		// Repeats a line to Bob until what it should do shows here.
		void Bob(string line, Func<bool> done) {
			// Each try writes the line again and waits up to 4 s for done; after 60 s the
			// assertion fails with the line as its message. A command may therefore reach the
			// child several times, so done must hold only once its effect has happened.
			Assert.True(Until(() => {
				bob.StandardInput.WriteLine(line);
				return Until(done, 4);
			}, 60), line);
		}

		/// <summary>
		/// Coordinates are computed with the flag false for both players, and the child's drag
		/// command is given these same x and y values.
		/// </summary>
		Vector3 At(int point) { return controller.boardCoordinate.WorldPositionOfAreaCenter(point, false); }

		// The player on turn plays one die at a time (Bob's points are the mover's, as on his screen), then ends the turn.
		void PlayTurn(bool black) {
			// For the child, its screen is requested until it lists UndoButton/Label; for this
			// process, an enabled white piece shows the turn can be played.
			if (black) { Bob("screen", () => { lock (bobSays) { return bobSays.ToString().Contains("UndoButton/Label"); } }); }
			else { Assert.True(Until(() => Object.FindObjectsOfType<Piece>().Any(p => !p.IsBlack && p.Enabled()), 30)); }
			while (!game.CanChangeTurn()) {
				// moved is the count on the source point before the move; a drop confirms the move
				// landed whichever side made it. With 2 there, the wait ends when turns[from]
				// reads 1.
				int from = game.MovableFromPointsWithoutBackMove()[0], to = game.MovableToPointsWithOneDice(from)[0], moved = game.turns[from];
				if (black) {
					// The invariant culture keeps dots as the decimal separator, whatever the
					// machine's locale.
					Bob(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", At(from).x, At(from).y, At(to).x, At(to).y), () => game.turns[from] < moved);
				} else {
					// Each drag attempt waits 2 s for the count to drop and the drag is repeated
					// for up to 20 s.
					Assert.True(Until(() => UICamera.Drag(At(from), At(to)) != null && Until(() => game.turns[from] < moved, 2), 20));
				}
			}
			// The turn ends when the child clicks ChangeTurnButton and the model shows White on
			// turn, or when this process's own click on the button is taken.
			if (black) { Bob("click ChangeTurnButton", () => !game.IsBlackTurn()); }
			else { Assert.True(Until(() => Shown("ChangeTurnButton") && UICamera.Click(GameObject.Find("ChangeTurnButton")), 5)); }
		}

		[Fact]
		public void TwoPlayersPlayAMatchThatEndsByAPassedDouble() {
			var alice = Server.Store.ById("1");
			// Both users' money and rating are kept from before the match to check the settlement
			// after it.
			var before = new[] { alice.money, alice.rating, Server.Store.ById("2").money, Server.Store.ById("2").rating };
			SignIn("1", Server.Store.NewSession(alice));
			StartAlice();
			StartBob();
			Assert.True(Until(() => game.gameState != Backgammon.GameState.None, 60));
			Assert.Equal("Bob", GameObject.Find("BlackNameLabel").GetComponent<UILabel>().text);
			Assert.True(Until(() => game.Dice != null, 20));

			// the first mover plays its opening roll; the other doubles at once and the first passes
			bool bobFirst = game.IsBlackTurn();
			// The opener plays one turn; the other side then doubles through its own button and
			// the opener passes, so the opener loses.
			PlayTurn(bobFirst);
			if (bobFirst) {
				Assert.True(Until(() => Shown("DoubleButton") && UICamera.Click(GameObject.Find("DoubleButton")), 20));
				Bob("click PassButton", () => Object.FindObjectOfType<EndModalView>() != null);
			} else {
				Bob("click DoubleButton", () => Shown("PassButton"));
				Assert.True(UICamera.Click(GameObject.Find("PassButton")));
			}
			// Both screens must show the pass: this process's labels, and the child's screen
			// output with Pass after WinNameLabel.
			Assert.True(Until(() => Object.FindObjectsOfType<UILabel>().Any(l => l.text == "Pass" && l.gameObject.activeInHierarchy), 20));
			Bob("screen", () => { lock (bobSays) { return Regex.IsMatch(bobSays.ToString(), "WinNameLabel .* \"Pass\""); } });

			var record = Server.Store.games.Last();
			Assert.False(record.running);
			Assert.Equal(bobFirst ? "1" : "2", record.winner);
			Assert.StartsWith("{\"cmd\":\"game_start\"", record.records[0]);
			Assert.Contains("\"reason\":\"pass\"", record.records.Last());
			// sign is +1 when user 1 wins, that is when the child opened and passed. 100 chips
			// come off each side and 500 go from loser to winner: a win takes user 1 from 50000 to
			// 50400. Ratings move by equal and opposite amounts, in the winner's favor.
			int sign = bobFirst ? 1 : -1;
			Assert.Equal(new[] { before[0] - 100 + sign * 500, before[2] - 100 - sign * 500 }, new[] { alice.money, Server.Store.ById("2").money });
			Assert.Equal(sign, Math.Sign(alice.rating - before[1]));
			Assert.Equal(before[1] - alice.rating, Server.Store.ById("2").rating - before[3]);
		}

		[Fact]
		public void APlayerStartedAgainIsTakenBackIntoHisGameAndPlaysOn() {
			SignIn("1", Server.Store.NewSession(Server.Store.ById("1")));
			StartAlice();
			StartBob();
			Assert.True(Until(() => game.Dice != null, 60));
			var record = Server.Store.games.Last();
			// When user 1 opens, that turn is played first and its end awaited in the record, so
			// the child's restart falls on the child's own turn.
			if (!game.IsBlackTurn()) {
				PlayTurn(false);
				Assert.True(Until(() => { lock (Server.Store) { return record.records.Any(r => r.Contains("change_turn")); } }, 10)); // Alice's turn is over at the server, so Bob comes back to move
			}
			// The child is killed and started again with a new session; its old output is cleared
			// so the name check below reads only the restarted screen.
			bob.Kill(true);
			bob.WaitForExit();
			lock (bobSays) { bobSays.Clear(); }
			StartBob();
			Bob("screen", () => { lock (bobSays) { return Regex.IsMatch(bobSays.ToString(), "BlackNameLabel .* \"Alice\""); } });
			PlayTurn(true);
			// The same record object, still running, means the restarted child was put back into
			// the existing game rather than paired into a new one.
			Assert.Same(record, Server.Store.games.Last());
			Assert.True(record.running);
		}

		// Alice's and Bob's game clients, registered; each one's lines.
		StringBuilder[] Connect(BGGameTCPIP[] clients) {
			// Client i signs in as user i+1, so index 0 is user 1; each delegate appends to
			// lines[i] and registers on the nonce. The wait ends once both have seen game_start,
			// meaning the server has paired them.
			var lines = new[] { new StringBuilder(), new StringBuilder() };
			for (int i = 0; i < 2; i++) {
				var user = Server.Store.ById((i + 1).ToString());
				clients[i] = new GameObject("tcpip" + i).AddComponent<BGGameTCPIP>();
				clients[i].Delegate = new Client(clients[i], Server.Store.NewSession(user), (string)Server.Environment["public_key"], lines[i]);
				clients[i].Initialize();
			}
			Assert.True(Until(() => lines.All(l => l.ToString().Contains("game_start")), 20));
			return lines;
		}

		[Fact]
		public void TheServerDropsALineSentAgainWithTheSameReconnectId() {
			var clients = new BGGameTCPIP[2];
			var lines = Connect(clients);
			// The game_start line seen by user 1 gives both dice; the higher die opens, so mover
			// is 0 when user 1's die is larger.
			var start = new TCPIPRGameStart(new JSONObject(lines[0].ToString().Split('\n').First(l => l.Contains("game_start"))), "1");
			int mover = start.MyDice > start.HisDice ? 0 : 1;

			clients[mover].Send(new TCPIPSTmpMove(new Backgammon.MoveInfo("24/23", null), 10, null));
			clients[mover].ResendAll(); // as after a reconnect: the same line with the same reconnect_id
			clients[mover].Send(new TCPIPSTmpMove(new Backgammon.MoveInfo("23/22", null), 10, null));
			// The opponent receives exactly two tmpmove lines and the record stores 24/23 then
			// 23/22, so the resent copy of 24/23 was dropped once.
			Assert.True(Until(() => lines[1 - mover].ToString().Contains("23/22"), 10));
			Assert.Equal(new[] { "24/23", "23/22" }, Server.Store.games.Last().records.Where(r => r.Contains("tmpmove")).Select(r => new TCPIPRTmpMove(new JSONObject(r)).MoveStrings[0]));
			Assert.Equal(2, lines[1 - mover].ToString().Split('\n').Count(l => l.Contains("tmpmove")));
			// Each client's process is stopped so no connection outlives the test.
			foreach (var c in clients) { c.StopProcess(); }
		}

		[Fact]
		public void TheBestActionOfAnOpeningIsItsBestPlayAndAWorsePlayIsGradedLower() {
			// Reaches the server's private game part and replaces its random generator with one
			// seeded with 30, which fixes the opening roll.
			var part = typeof(BackgammonServer.Server).GetField("game", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Server);
			part.GetType().GetField("random", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(part, new System.Random(30)); // the opening roll: 3-1, best 8/5 6/5
			var clients = new BGGameTCPIP[2];
			var lines = Connect(clients);
			Assert.True(Until(() => lines[0].ToString().Contains("best_action"), 10));
			// The best_action line names the best play and grades others; three plays are matched
			// and must grade from best to worst.
			var best = new TCPIPRBestAction(new JSONObject(lines[0].ToString().Split('\n').First(l => l.Contains("best_action"))));
			Assert.Equal("8/5 6/5", best.BestAction);
			Assert.Equal(new[] { Backgammon.BestActionResult.EXCELLENT, Backgammon.BestActionResult.GOOD, Backgammon.BestActionResult.BLUNDER },
				new[] { "8/5 6/5", "24/21 24/23", "8/5 8/7" }.Select(m => best.BestMoves.Single(b => b.move == m).result));
			foreach (var c in clients) { c.StopProcess(); }
		}

		/// <summary>
		/// A minimal delegate: it keeps every received line, answers a nonce by registering, and
		/// ignores the connection callbacks.
		/// </summary>
		class Client : GameTCPIPDelegate {
			readonly BGGameTCPIP tcpip;
			readonly string session, key;
			readonly StringBuilder lines;
			public Client(BGGameTCPIP tcpip, string session, string key, StringBuilder lines) { this.tcpip = tcpip; this.session = session; this.key = key; this.lines = lines; }
			public void DidReceiveLine(string s) {
				lines.AppendLine(s);
				// The nonce followed by the session is encrypted with the server's RSA public key,
				// given as XML, using PKCS#1 padding, and sent Base64-encoded in a register for
				// the 3-minute mode.
				if (TCPIPRNonce.IsYourJson(new JSONObject(s))) {
					var rsa = System.Security.Cryptography.RSA.Create();
					rsa.FromXmlString(key);
					byte[] code = rsa.Encrypt(Encoding.UTF8.GetBytes(new TCPIPRNonce(new JSONObject(s)).nonce + session), System.Security.Cryptography.RSAEncryptionPadding.Pkcs1);
					tcpip.Send(new TCPIPSRegister(Convert.ToBase64String(code), "bg_t180:0", false), false);
				}
			}
			public void StartConnect() { }
			public void DidConnect() { }
			public void DidDisconnect() { }
			public void DidFailFirstConnect() { }
			public void WillReconnect() { }
			public void DidReconnect() { }
		}

		[Fact]
		public void AGameThatEndsWhileTheOpeningRollsEndsAfterTheMoveBeforeIt() {
			var part = typeof(BackgammonServer.Server).GetField("game", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Server);
			// Seed 3 fixes the opening roll, so the child side opens.
			part.GetType().GetField("random", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(part, new System.Random(3)); // the opening roll: Bob's 6 against Alice's 2
			SignIn("1", Server.Store.NewSession(Server.Store.ById("1")));
			StartAlice("bg_t180:0");
			Assert.True(Until(() => ((IList)part.GetType().GetField("waiting", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(part)).Count == 1, 20)); // Alice waits at the server first, so she is White
			var bob = new GameObject("bob").AddComponent<BGGameTCPIP>();
			var lines = new StringBuilder();
			bob.Delegate = new Client(bob, Server.Store.NewSession(Server.Store.ById("2")), (string)Server.Environment["public_key"], lines);
			bob.Initialize();
			Assert.True(Until(() => lines.ToString().Contains("game_start"), 20));
			// A freshly initialised board goes with the resignation; the 13/7 tmpmove sent just
			// before it is the move the game must end after.
			var resigned = new Backgammon();
			resigned.InitGames();
			bob.Send(new TCPIPSTmpMove(new Backgammon.MoveInfo("13/7", null), 10, null));
			bob.Send(new TCPIPSLose(resigned, 0, TCPIPSLose.Kind.Resign));
			Assert.True(Until(() => Object.FindObjectOfType<EndModalView>() != null, 30));
			// Four black checkers on the 13 point, one fewer than the opening position's five,
			// show the 13/7 move was applied before the game ended.
			Assert.Equal(4, game.NumberOfPieces(13, true));
			bob.StopProcess();
		}

		[Fact]
		public void ARegisterRefusedForAnUnknownSessionOpensTheSignUpPage() {
			// With a session the server doesn't know, the register is refused and the web scene
			// (2) opens on the signup page.
			SignIn("1", "no-such-session");
			StartAlice();
			Assert.True(Until(() => SceneManager.Instance.nowSceneID == 2, 20));
			Assert.Contains("/signup?", (string)SceneManager.Instance.nowSceneInfo["url"]);
		}

		[Fact]
		public void AUserWithNoChipsIsSentToTheShopOrTheTop() {
			var alice = Server.Store.ById("1");
			// 50 chips is too few for a match here, so the alert appears; AlertButton0 leads to
			// the title in its shop state.
			alice.money = 50;
			SignIn("1", Server.Store.NewSession(alice));
			StartAlice();
			Assert.True(Until(() => Object.FindObjectsOfType<UILabel>().Any(l => l.text.StartsWith("You don't have enough chips")), 20));
			Assert.True(UICamera.Click(GameObject.Find("AlertButton0")));
			Assert.True(Until(() => SceneManager.Instance.nowSceneID == 1, 5));
			Assert.Equal("shop", SceneManager.Instance.nowSceneInfo["state"]);
		}

		[Fact]
		public void ARegisterCancelledBeforeAPartnerComesGoesBackToTheTop() {
			SignIn("1", Server.Store.NewSession(Server.Store.ById("1")));
			StartAlice();
			// Cancel is clicked while still matching; the title must come back within 3 s.
			Assert.True(Until(() => Object.FindObjectsOfType<UILabel>().Any(l => l.text == "Now Matching..."), 20));
			Assert.True(UICamera.Click(GameObject.Find("CancelButton")));
			Assert.True(Until(() => SceneManager.Instance.nowSceneID == 1, 3)); // the server's answer, before the client's own 5 s
		}
	}
}
