/*
 * Checks the client's game-protocol classes without a game server. TCPIPRecord splits a records
 * message into typed receive objects. The send classes serialise a Backgammon state into command
 * lines. BGGameTCPIP numbers lines with reconnect ids and connects again to a local TcpListener.
 * The nested ReconnectIds subclass exposes BGGameTCPIP's protected numbering and parsing to the
 * test.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Tests {
	// The game server's lines, read by the client's classes; and what the client sends.
	public class TCPIPTests : LoopTest {
		/// <summary>
		/// This client is "me" in this game_start line. The receive classes map me to Player0 and
		/// him to Player1, so the opponent's name, dice and time limit come from him.
		/// </summary>
		const string GameStart = "{\"cmd\":\"game_start\",\"game_id\":\"g1\",\"data\":{"
			+ "\"me\":{\"name\":\"Ann\",\"rating\":1500,\"win\":3,\"loss\":2,\"streak\":1,\"level\":2.5,\"greeting_message\":\"hi\",\"type\":\"human\",\"timelimit\":600,\"first_dice\":5,\"turn_timelimit\":30},"
			+ "\"him\":{\"name\":\"Bob\",\"rating\":1400,\"win\":20,\"loss\":9,\"streak\":0,\"level\":4,\"greeting_message\":\"yo\",\"type\":\"human\",\"timelimit\":590,\"first_dice\":2}},"
			+ "\"board\":\"4HPwATDgc/ABMA\",\"cube_value\":2,\"cube_owner\":\"him\"}";

		[Fact]
		public void RecordsReadEachEmbeddedMessage() {
			var records = new TCPIPRecord(new JSONObject("{\"cmd\":\"records\",\"records\":[" + GameStart + ","
				+ "{\"cmd\":\"dice\",\"dice\":[6,1],\"turn\":\"me\"},"
				+ "{\"cmd\":\"tmpmove\",\"move\":\"13/7 8/7\"},"
				+ "{\"cmd\":\"best_action\",\"action_id\":3,\"id\":\"me\",\"best_action\":\"13/7 8/7\",\"position_state\":\"x\",\"best_moves\":[{\"m\":\"13/7 8/7\",\"e\":0.0,\"c\":\"e\"}]},"
				+ "{\"cmd\":\"game_result\",\"winner_id\":\"him\",\"points\":2,\"reason\":\"pass\",\"kind\":\"single\",\"data\":{"
				+ "\"me\":{\"start_money\":100,\"end_money\":80,\"start_rating\":1500,\"end_rating\":1490,\"old_level\":2.5,\"new_level\":2.4},"
				+ "\"him\":{\"start_money\":50,\"end_money\":70,\"start_rating\":1400,\"end_rating\":1410,\"old_level\":4,\"new_level\":4.1}}}]}"));

			var start = Assert.IsType<TCPIPRGameStart>(records.Recvs[0]);
			Assert.Equal("me", start.MyID);
			Assert.Equal(5, start.MyDice);
			Assert.Equal(2, start.HisDice);
			Assert.Equal(590, start.OpponentTimeLimit);
			Assert.Equal("Bob", start.Player1.Name);
			Assert.Equal(30f, start.Player0.turnTimelimit);
			Assert.Equal(2, start.CubeValue);
			Assert.True(start.HasReplayInfo());

			var dice = Assert.IsType<TCPIPRDice>(records.Recvs[1]);
			Assert.Equal(new[] { 6, 1 }, new[] { dice.Dice0, dice.Dice1 });
			Assert.Equal("me", dice.TurnID);

			var move = Assert.IsType<TCPIPRTmpMove>(records.Recvs[2]);
			// The move string is split on its space into two parts, which give two moveInfos
			// entries.
			Assert.Equal(new[] { "13/7", "8/7" }, move.MoveStrings);
			Assert.Equal(2, move.moveInfos.Length);

			var best = Assert.IsType<TCPIPRBestAction>(records.Recvs[3]);
			Assert.Equal(3, best.ActionId);
			Assert.Equal(Backgammon.BestActionResult.EXCELLENT, best.BestMoves[0].result);
			Assert.False(best.HasProbabilityData());

			var result = Assert.IsType<TCPIPRGameResult>(records.Recvs[4]);
			// A winner_id of him against a MyID of me yields LOSE, and end_money 80 is taken from
			// the me entry.
			Assert.Equal(Backgammon.GameResult.LOSE, result.Result);
			Assert.Equal(Backgammon.ResultReason.PASS, result.Reason);
			Assert.Equal(Backgammon.ResultKind.SINGLE, result.Kind);
			Assert.Equal(80, result.PlayerEndMoney);
			Assert.Null(result.Alert());
		}

		[Fact]
		public void ClientCommandsCarryTheirFieldsAndReconnectIds() {
			var backgammon = new Backgammon();
			backgammon.InitGames();
			backgammon.playerSide = Backgammon.PlayerSide.White;
			backgammon.WhiteTime = 312;
			// Dice 6 and 1 let the moves 13/7 and 8/7 use both dice. change_turn sends them joined
			// by a space, with WhiteTime as the timelimit.
			backgammon.StartGames(6, 1);
			backgammon.Move("13/7");
			backgammon.Move("8/7");
			Assert.Equal("{\"cmd\":\"change_turn\",\"move\":\"13/7 8/7\",\"timelimit\":312}", new TCPIPSChangeTurn(backgammon).ToString());
			// Lose and reaction carry the same timelimit; Resign maps to the reason resign, and
			// false maps to a pass action.
			Assert.Equal("{\"cmd\":\"lose\",\"timelimit\":312,\"reason\":\"resign\"}", new TCPIPSLose(backgammon, 0, TCPIPSLose.Kind.Resign).ToString());
			Assert.Equal("{\"cmd\":\"reaction\",\"action\":\"pass\",\"timelimit\":312}", new TCPIPSReaction(backgammon, false).ToString());

			var tcpip = new UnityEngine.GameObject("tcpip").AddComponent<ReconnectIds>();
			// ConvertRawToSend appends reconnect_id with the given count, here 4.
			Assert.Equal("{\"cmd\":\"auto\",\"reconnect_id\":4}", tcpip.Numbered(new TCPIPSAuto(), 4));
			// A reconnect_id of 3.6 reads as 4, so the id is rounded rather than truncated. A line
			// without the field gives -1.
			Assert.Equal(4, tcpip.IdOf("{\"cmd\":\"dice\",\"reconnect_id\":3.6}"));
			Assert.Equal(-1, tcpip.IdOf("{\"cmd\":\"nonce\",\"nonce\":\"n\"}"));
		}

		[Fact]
		public void ALineSentBeforeTheConnectionGoesOutNumberedAndAClosedConnectionIsMadeAgain() {
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var tcpip = new UnityEngine.GameObject("tcpip").AddComponent<BGGameTCPIP>();
			// The send comes before Initialize, so the line is held until the connection opens and
			// then goes out numbered 0.
			tcpip.Send(new TCPIPSAuto());
			tcpip.Initialize("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
			tcpip.StartProcess();
			// Disposing the first client closes the connection, and the client must connect again
			// within five seconds.
			using (var first = listener.AcceptTcpClient()) {
				Assert.Equal("{\"cmd\":\"auto\",\"reconnect_id\":0}", new StreamReader(first.GetStream()).ReadLine());
			}
			var again = listener.AcceptTcpClientAsync();
			Assert.True(again.Wait(5000));
			tcpip.StopProcess();
			again.Result.Close();
			listener.Stop();
		}

		class ReconnectIds : BGGameTCPIP {
			public string Numbered(TCPIPSend send, int count) { return ConvertRawToSend(send.json.ToString(), count); }
			public int IdOf(string line) { return ReconnectID(line); }
		}
	}
}
