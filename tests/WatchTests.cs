/*
 * Tests the watch scene, scene 3, with this process as the watcher, while seeded users play over
 * raw TCP against the in-process game server. A Player signs in by RSA-encrypting the server's
 * nonce joined to its session, registers for a game mode, and drains server lines on a background
 * thread. Watch writes a login to PlayerPrefs and starts scene 3 with a type and an optional game
 * id. Match waits for the server to pair two Players.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	// Watching through the game server stand-in (scene 3, WATCH): this process is the watcher; the players of a live game
	// speak the game server's protocol directly.
	public class WatchTests : ServerTest {
		static readonly BindingFlags Field = BindingFlags.NonPublic | BindingFlags.Instance;

		// A player signed in on the game server and registered for a ten-minute game.
		sealed class Player : IDisposable {
			readonly TcpClient tcp;
			readonly StreamWriter writer;

			public Player(BackgammonServer.Server server, string session) {
				var rsa = RSA.Create();
				rsa.FromXmlString((string)server.Environment["public_key"]);
				tcp = new TcpClient("127.0.0.1", (int)server.Environment["tcpip_port"]);
				var reader = new StreamReader(tcp.GetStream());
				writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" };
				// The server's first line carries the nonce, and it must be read before register
				// because the encrypted session embeds it.
				string nonce = new JSONObject(reader.ReadLine())["nonce"].str;
				// The nonce plus session is encrypted with the server's public key using PKCS#1
				// padding and sent as base64 in session_id.
				Send("{\"cmd\":\"register\",\"session_id\":\"" + Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(nonce + session), RSAEncryptionPadding.Pkcs1)) + "\",\"game_mode_name\":\"bg_t600:0\",\"reconnect\":false}");
				// Reading every later line stops unread server output from piling up. The
				// IOException raised when Dispose closes the socket ends the thread.
				new Thread(() => { try { while (reader.ReadLine() != null) { } } catch (IOException) { } }) { IsBackground = true }.Start();
			}

			public void Send(string line) { writer.WriteLine(line); }

			public void Dispose() { tcp.Close(); }
		}

		static string Label(string name) {
			var go = GameObject.Find(name);
			return go == null ? null : go.GetComponent<UILabel>().text;
		}

		static void Click(string name) {
			// Waits up to twenty seconds for the button, since it may appear only after server
			// messages are processed.
			Assert.True(Until(() => GameObject.Find(name) != null, 20), name + " never showed");
			Assert.True(UICamera.Click(GameObject.Find(name)), name + " took no click");
			Loop.Run(1);
		}

		void Watch(string userId, string session, string gameId) {
			// Writing the login before the scene starts makes the client load it as its stored
			// login.
			PlayerPrefs.SetString("login_info_id", userId);
			PlayerPrefs.SetString("login_info_session", session);
			var info = new Hashtable { { "type", 3 } };
			if (gameId != null) { info["game_id"] = gameId; }
			Scenes.Start(3, info);
		}

		// Alice and Bob in a running game: white is who the server paired first.
		BackgammonServer.GameRecord Match(out Player white, out Player black) {
			var alice = new Player(Server, "alice-session");
			var bob = new Player(Server, "bob-session");
			// Both Players register when they are constructed, and the game is running once the
			// server pairs them.
			Assert.True(Until(() => Server.Store.games.Any(g => g.running), 10));
			var game = Server.Store.games.Last();
			// The user with id 1 is the first Player made, and game.white names the user the
			// server put on white.
			white = game.white == "1" ? alice : bob;
			black = game.white == "1" ? bob : alice;
			return game;
		}

		[Fact]
		public void AFinishedGameIsReplayedStepByStepToItsLastBoardAndBack() {
			Watch("3", "carol-session", "seed-1");
			Assert.True(Until(() => Label("YourMoveLabel") == "8/3 6/3", 20));
			var watch = Object.FindObjectOfType<TCPWatchGameSceneController>();
			var game = (Backgammon)typeof(GameSceneController).GetField("backgammon", Field).GetValue(watch);
			// Starting at index 0, the tap plus last-1 clicks of the next button make last steps,
			// which end on the final action.
			int last = game.record.LastIndex;

			// a tap on the inner half of the board steps forward, as the next button does, to the end
			Assert.NotNull(UICamera.Touch(GameObject.Find("Board(White_Upper)").transform.position));
			Loop.Run(1);
			Assert.Equal("roll", Label("YourMoveLabel"));
			Assert.Equal("roll", Label("BestMoveLabel"));
			for (int i = 1; i < last; i++) { Click("NextBoardButton"); }
			Assert.Equal("", Label("YourMoveLabel"));
			Assert.Equal(new[] { "147", "154" }, new[] { Label("WhitePipLabel"), Label("BlackPipLabel") });
			var end = game.record.GetAction(last);
			foreach (bool black in new[] { true, false }) {
				var board = (ArrayList[])typeof(GameSceneController).GetField(black ? "mBlackPiecesOnBoard" : "mWhitePiecesOnBoard", Field).GetValue(watch);
				// Only points 1 to 24 are compared, because Skip(1).Take(24) drops the first entry
				// and anything after point 24.
				Assert.Equal((black ? end.Blacks : end.Whites).Skip(1).Take(24), board.Select(p => p.Count));
			}

			// back by a tap on the outer half and the previous button, to the start, then the slider to its end
			Assert.NotNull(UICamera.Touch(GameObject.Find("Board(Black_Upper)").transform.position));
			Loop.Run(1);
			Assert.Equal("pass", Label("YourMoveLabel"));
			Assert.Equal("take", Label("BestMoveLabel"));
			Click("PrevBoardButton");
			Assert.Equal("double", Label("YourMoveLabel"));
			Click("StartBoardButton");
			Assert.Equal(new[] { "8/3 6/3", "167", "167" }, new[] { Label("YourMoveLabel"), Label("WhitePipLabel"), Label("BlackPipLabel") });
			Click("NextBoardButton");
			Bounds slider = GameObject.Find("ReplaySlider").GetComponent<Collider>().bounds;
			// Dragging from the slider's center by its full width moves it to the far end, which
			// gives the last board.
			UICamera.Drag(slider.center, slider.center + new Vector3(slider.size.x, 0, 0));
			Assert.Equal(new[] { "", "147", "154" }, new[] { Label("YourMoveLabel"), Label("WhitePipLabel"), Label("BlackPipLabel") });
		}

		[Fact]
		public void AnUnknownGameEndsAtTheDisconnectScreen() {
			Watch("4", "dave-session", "no-such-game");
			Assert.True(Until(() => GameObject.Find("DisconnectSprite") != null, 20));
		}

		[Fact]
		public void AWatcherOfARunningGameSeesEachNewMoveAndTheEnd() {
			var g = Match(out Player white, out Player black);
			using (white)
			using (black) {
				Watch("4", "dave-session", g.id);
				Assert.True(Until(() => Label("WhitePipLabel") == "167" && Label("BlackNameLabel") == Server.Store.ById(g.black).name, 20));
				var start = JsonNode.Parse(g.records[0])["data"];
				// The first dice come from the game_start record, keyed by user id, and the side
				// with the higher die moves.
				int whiteDie = (int)start[g.white]["first_dice"], blackDie = (int)start[g.black]["first_dice"];
				bool whiteMoves = whiteDie > blackDie;
				int die = whiteMoves ? whiteDie : blackDie;
				(whiteMoves ? white : black).Send("{\"cmd\":\"tmpmove\",\"move\":\"8/" + (8 - die) + "\"}");
				Assert.True(Until(() => Label(whiteMoves ? "WhitePipLabel" : "BlackPipLabel") == (167 - die).ToString(), 10));

				black.Send("{\"cmd\":\"lose\",\"timelimit\":600,\"reason\":\"resign\"}");
				Assert.True(Until(() => Object.FindObjectOfType<EndModalView>() != null, 20));
				Assert.Equal(g.white, g.winner);
			}
		}

		[Fact]
		public void ABetOnTheWinnerIsPaidWhenTheGameEnds() {
			var g = Match(out Player white, out Player black);
			using (white)
			using (black) {
				Watch("4", "dave-session", null);
				Click("Player1Button");
				Assert.Equal("Betting on the white", Label("BettingStateLabel"));
				Assert.True(Until(() => Label("WhiteBetNumberLabel") == "1", 10));

				black.Send("{\"cmd\":\"lose\",\"timelimit\":600,\"reason\":\"resign\"}");
				// Black's resignation makes the bet on white win, so the watcher's chips end at
				// 10500 with a change of +500.
				Assert.True(Until(() => Label("BookmakerChipsLabel") == "10500", 20));
				Assert.Equal("+500", Label("BookmakerChipsChangeLabel"));
				Assert.Equal(10500, Server.Store.ById("4").money);
			}
		}
	}
}
