/*
 * Drives the Backgammon rules engine through its public calls and checks legal steps, hits and
 * undo, doublets, one-tap shortcuts, a seeded full game, cube play, the game record, position ids,
 * move text and best-action hints. Helpers build a position from a compact spec, encode it as a
 * GNU Backgammon position id, load it, and bring White to the roll with fixed dice. A Recorder
 * delegate logs every callback as text, so tests can assert their exact order. It also feeds
 * queued dice whenever a turn begins, which lets the full game run on seeded dice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests {
	public class BackgammonTests {

		// Logs every callback with its arguments; like GameSceneController it sets the next dice when a turn begins.
		class Recorder : Backgammon.BackGammonDelegate {
			/// <summary>
			/// Each callback appends one line in call order; tests compare slices of it, often
			/// skipping setup entries.
			/// </summary>
			public readonly List<string> Log = new List<string>();
			public readonly Queue<int[]> NextDice = new Queue<int[]>();
			/// <summary>
			/// The last MoveInfo handed to DidMove; tests read its tmpMoves to see the steps of the
			/// latest move or undo.
			/// </summary>
			public Backgammon.MoveInfo LastMove;

			public void DidStartGame(Backgammon b, int whiteDice, int blackDice, int[] automaticDoubleDices) { Log.Add("DidStartGame " + whiteDice + " " + blackDice); }
			public void DidMove(Backgammon b, Backgammon.MoveInfo info) { LastMove = info; Log.Add("DidMove " + info.ToGameString()); }
			public void DidActiveBestAction(bool isActive, Backgammon b) { Log.Add("DidActiveBestAction " + isActive); }
			public void DidSetBestAction(int actionId, Backgammon b) { Log.Add("DidSetBestAction " + actionId); }
			public void WillChangeTurn(Backgammon b, bool isYourTurnEnd) { Log.Add("WillChangeTurn " + b.CurrentMoveString()); }
			public void DidChangeUseTime(Backgammon b, bool nextTurnBlack) { Log.Add("DidChangeUseTime " + nextTurnBlack); }
			public void DidSetDice(Backgammon b, int d0, int d1) { Log.Add("DidSetDice " + d0 + d1); }
			public void DidRoll(Backgammon b) { Log.Add("DidRoll"); }
			public void DidDouble(Backgammon b, bool isNextRightBlack, int nextRate) { Log.Add("DidDouble " + isNextRightBlack + " " + nextRate); }
			public void DidTake(Backgammon b) { Log.Add("DidTake " + b.Rate); }
			public void DidPass(Backgammon b) { Log.Add("DidPass " + b.Rate); }

			public void DidChangeTurn(Backgammon b, bool isYourTurnBegin) {
				// Logs the state entered and whether Dice is still null; the full game expects
				// True, because the next dice are only set below.
				Log.Add("DidChangeTurn " + b.gameState + " " + (b.Dice == null));
				// With the queue empty the turn starts with no dice, so such tests call SetDice
				// themselves.
				if (NextDice.Count > 0) {
					var d = NextDice.Dequeue();
					b.SetDice(d[0], d[1]);
				}
			}

			public void DidEndGame(Backgammon b, Backgammon.GameResult blackResult, Backgammon.GameResult whiteResult, Backgammon.ResultReason reason, Backgammon.ResultKind kind, int double_rate, int final_rate) {
				Log.Add(string.Join(" ", "DidEndGame", blackResult, whiteResult, reason, kind, double_rate, final_rate));
			}
		}

		// "bar:1 6:4 13:5" -> checkers per point in the owner's numbering, the rest borne off
		static int[] Board(string spec) {
			// Index 25 is the bar and 0 the borne-off tray, hence 26 slots.
			var a = new int[26];
			foreach (var p in spec.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
				var kv = p.Split(':');
				a[kv[0] == "bar" ? 25 : int.Parse(kv[0])] = int.Parse(kv[1]);
			}
			// Borne off is whatever the spec leaves of 15: "bar:1 6:4 13:5" sums to 10, so a[0] =
			// 5.
			a[0] = 15 - a.Sum();
			return a;
		}

		// GNU Backgammon position id: the side not on roll first, points 1-24 then the bar, little-endian bits
		static string Id(int[] notOnRoll, int[] onRoll) {
			var key = new byte[10];
			int bit = 0;
			foreach (var a in new[] { notOnRoll, onRoll }) {
				// A checker is one 1 bit, and the outer bit++ leaves a 0 after each point, so a
				// side takes 25 zeros plus at most 15 ones (40 bits) and both sides fit the 80
				// bits of key.
				for (int p = 1; p <= 25; p++, bit++) {
					for (int n = 0; n < a[p]; n++, bit++) key[bit / 8] |= (byte)(1 << bit % 8);
				}
			}
			// Ten bytes give 16 Base64 characters ending in "==", so trimming leaves the
			// 14-character id.
			return Convert.ToBase64String(key).TrimEnd('=');
		}

		// White on roll before rolling, cube centred, in the given position
		static Backgammon BeforeRoll(string white, string black, Recorder r = null) {
			var g = new Backgammon();
			// Black goes first as the side not on roll; the engine loads that side as Blacks, so
			// each board keeps its owner's numbering.
			g.SetPositionFromPositionID(Id(Board(black), Board(white)));
			// The 2-1 opening is White's (the Record test logs it as a White action); two turn
			// changes with nothing played pass to Black and back, so White is again before its
			// roll with the cube centred.
			g.StartGames(2, 1);
			g.ChangeTurn(0);
			g.ChangeTurn(0);
			// Set after setup so none of it is logged; Doubled's log therefore begins with
			// DidSetDice.
			g.Delegate = r;
			return g;
		}

		static Backgammon Rolled(string white, string black, int d0, int d1, Recorder r = null) {
			var g = BeforeRoll(white, black, r);
			// Dice fixed before Roll are the ones played.
			g.SetDice(d0, d1);
			g.Roll(0);
			return g;
		}

		static string Name(int p) => p == 25 ? "bar" : p == 0 ? "off" : "" + p;

		/// <summary>
		/// Every single-die step as "from/to", sources and targets each in descending order; ""
		/// when nothing can move.
		/// </summary>
		static string Steps(Backgammon g) {
			return string.Join(" ", g.validMoves.Points().OrderByDescending(p => p)
				.SelectMany(f => g.MovableToPointsWithOneDice(f).OrderByDescending(t => t).Select(t => Name(f) + "/" + Name(t))));
		}

		/// <summary>
		/// Each side counts in its own numbering, so Black's point p is White's 25 - p: in the
		/// fourth case Black's 12 holds White's 13, which blocks both 24/18/13 and 24/19/13, so
		/// only the larger die plays.
		/// </summary>
		[Theory]
		[InlineData("bar:1 6:14", "5:2 1:13", 5, 3, "bar/22")]                    // enter first; 20 is held by two
		[InlineData("13:1 1:14", "15:2 14:1", 3, 2, "13/11")]                     // 10 blocked, the 2 hits on 11 and opens the 3
		[InlineData("3:2 2:1", "13:15", 6, 5, "3/off")]                           // higher die bears off only from the highest point
		[InlineData("24:1 1:14", "12:2", 6, 5, "24/18")]                          // only one die playable: the larger
		[InlineData("bar:1 6:14", "1:2 2:2 3:2 4:2 5:2 6:2", 6, 5, "")]           // closed board: no legal move
		public void Legal_first_steps(string white, string black, int d0, int d1, string expected) {
			var g = Rolled(white, black, d0, d1);
			Assert.Equal(expected, Steps(g));
			// A side with no step dances and may end the turn at once; with any step it may not
			// end before playing.
			Assert.Equal(expected == "", g.IsDance());
			Assert.Equal(expected == "", g.CanChangeTurn());
		}

		[Fact]
		public void Hit_sends_the_blot_to_the_bar_and_undo_brings_it_back() {
			var r = new Recorder();
			// Black's blot on its 14 is White's 11, so the 2 from 13 hits it.
			var g = Rolled("13:1 1:14", "15:2 14:1", 3, 2, r);
			g.Move(13, 11);
			var hit = r.LastMove.tmpMoves.Single();
			Assert.True(hit.ToHit);
			// The hit checker moves from Black's index 14 to Black's bar at 25.
			Assert.Equal(new[] { 0, 1 }, new[] { g.Blacks[14], g.Blacks[25] });
			int[] two, mids;
			// Returning 11 to 13 is reported as BACK, the undo of the step just played.
			Assert.Equal(Backgammon.ValidMoves.MoveState.BACK, g.validMoves.MovePattern(11, 13, out two, out mids));
			Assert.Contains(11, g.MovableFromPoints());

			g.Undo();
			// Undo reports the reversed path 11, 13 with its first point marked as the hit, and
			// puts the blot back.
			var back = r.LastMove.tmpMoves.Single();
			Assert.Equal(new[] { 11, 13 }, back.Moves);
			Assert.True(back.HitPoints[0]);
			Assert.False(back.ToHit);
			Assert.Equal(new[] { 1, 0 }, new[] { g.Blacks[14], g.Blacks[25] });
			Assert.False(g.CanUndo());

			g.Move("13/11*");
			g.Move("11/8");
			Assert.Equal("13/11* 11/8", g.CurrentMoveString());
			Assert.Empty(g.UnusedRolls);
			Assert.True(g.CanChangeTurn());
		}

		[Fact]
		public void Doublets_give_four_moves() {
			// Black's checkers sit on White's 15, clear of every 2 White can play.
			var g = Rolled("24:2 13:4 1:9", "10:15", 2, 2);
			Assert.Equal(4, g.UnusedRolls.Length);
			int[] two, mids;
			// 24 to 20 needs a stop at 22, returned in two; 24 to 18 uses three 2s.
			Assert.Equal(Backgammon.ValidMoves.MoveState.DOUBLE_NEED_MID, g.validMoves.MovePattern(24, 20, out two, out mids));
			Assert.Equal(new[] { 22 }, two);
			Assert.Equal(Backgammon.ValidMoves.MoveState.MORE_DOUBLE_NEED_NO, g.validMoves.MovePattern(24, 18, out two, out mids));
			Assert.Equal(new[] { 2, 2, 2 }, g.validMoves.UsedRolls(24, 18));

			// One call plays three steps and leaves one 2, and the turn cannot end until it is
			// used.
			g.Move(24, 18);
			Assert.Single(g.UnusedRolls);
			Assert.False(g.CanChangeTurn());
			g.Move(13, 11);
			Assert.Equal("24/22 22/20 20/18 13/11", g.CurrentMoveString());
			Assert.True(g.CanChangeTurn());
			Assert.Empty(g.validMoves.Points());
		}

		[Fact]
		public void One_tap_moves_several_checkers_or_reroutes_one() {
			var r = new Recorder();
			// With 3-1, 8/5 and 6/5 land together, so 5 is a one-tap target.
			var g = Rolled("8:1 6:1 1:13", "15:15", 3, 1, r);
			Assert.Equal(new[] { 5 }, g.ToPointsWithTwoSameTiming());
			int[] two, mids;
			// 8 to 4 can pass through 5 (3 then 1) or 7 (1 then 3), so the midpoint must be chosen
			// from two.
			Assert.Equal(Backgammon.ValidMoves.MoveState.DOUBLE_NEED_MID_AND_SELECT, g.validMoves.MovePattern(8, 4, out two, out mids));
			Assert.Equal(new[] { 5, 7 }, two.OrderBy(p => p));
			g.TwoMoveSameTiming(5);
			Assert.Equal(new[] { "6/5", "8/5" }, r.LastMove.ToGameString().Split(' ').OrderBy(m => m));
			Assert.Equal(2, g.Whites[5]);
			// One Undo takes back both checkers.
			g.Undo();
			Assert.Equal(new[] { 1, 1, 0 }, new[] { g.Whites[8], g.Whites[6], g.Whites[5] });

			g = Rolled("13:1 1:14", "15:15", 6, 1, r);
			g.Move(13, 7);
			Assert.Equal(new[] { 6 }, g.MovableToPointsWithOneDice(7));
			// 12 reroutes the checker as if the 1 had been played from 13, so the 6 is unused
			// again.
			Assert.Equal(new[] { 12 }, g.BackForwardToPoints(7));
			Assert.Equal(Backgammon.ValidMoves.MoveState.BACK_FORWARD, g.validMoves.MovePattern(7, 12, out two, out mids));
			g.BackForwardMove(7, 12);
			Assert.Equal(new[] { 7, 13, 12 }, r.LastMove.tmpMoves.Single().Moves);
			Assert.Equal(new[] { 6 }, g.UnusedRolls);
			Assert.True(g.HasDwimMove(12));
			g.DwimMove(12);
			Assert.Equal("13/12 12/6", g.CurrentMoveString());
		}

		[Fact]
		public void Full_game_to_a_bear_off_win_with_callbacks_in_order() {
			// Seeded so the game is repeatable; 2000 pairs cover the 1000-turn bound.
			var rnd = new Random(1);
			var r = new Recorder();
			for (int i = 0; i < 2000; i++) r.NextDice.Enqueue(new[] { rnd.Next(1, 7), rnd.Next(1, 7) });
			var g = new Backgammon { Delegate = r, playerSide = Backgammon.PlayerSide.White };
			g.StartGames(3, 5);
			// White 3 against Black 5, so Black opens, with dice ordered 5, 3.
			Assert.Equal(new[] { "DidStartGame 3 5", "DidActiveBestAction False" }, r.Log);
			Assert.Equal(new[] { 5, 3 }, g.Dice);
			Assert.True(g.IsBlackTurn());

			int turns = 0;
			while (g.gameState != Backgammon.GameState.AfterGame) {
				Assert.True(turns++ < 1000);
				// Greedy play: the farthest checker goes to its nearest one-die target until
				// nothing can move.
				while (g.validMoves.Points().Length > 0) {
					int from = g.validMoves.Points().Max();
					g.Move(from, g.MovableToPointsWithOneDice(from).Min());
				}
				// The winning step ends the game at once, with no turn change.
				if (g.gameState == Backgammon.GameState.AfterGame) break;
				Assert.True(g.CanChangeTurn());
				string played = g.CurrentMoveString();
				bool black = g.IsBlackTurn();
				int mark = r.Log.Count;
				// Each turn change logs the played move, the clock switch, the opponent's
				// DoubleOrRoll state with no dice, the recorder's queued dice, then Roll's
				// callbacks.
				g.ChangeTurn(0);
				g.Roll(0);
				var d = g.Dice;
				Assert.Equal(new[] {
					"WillChangeTurn " + played, "DidChangeUseTime " + !black,
					"DidChangeTurn " + (black ? "White" : "Black") + "DoubleOrRoll True", "DidSetDice " + d[0] + d[1],
					"DidActiveBestAction False", "DidRoll", "DidActiveBestAction False" }, r.Log.Skip(mark));
				Assert.Equal(black ? Backgammon.GameState.WhiteMoving : Backgammon.GameState.BlackMoving, g.gameState);
			}

			bool whiteWon = g.Whites[0] == 15;
			Assert.True(whiteWon || g.Blacks[0] == 15);
			var kind = g.PossibleMaxResignType(whiteWon);
			var white = whiteWon ? Backgammon.GameResult.WIN : Backgammon.GameResult.LOSE;
			var black2 = whiteWon ? Backgammon.GameResult.LOSE : Backgammon.GameResult.WIN;
			// The game ends inside the last move: DidMove is followed directly by DidEndGame, at
			// cube 1 and the rate for the kind of win.
			Assert.StartsWith("DidMove ", r.Log[r.Log.Count - 2]);
			Assert.Equal(string.Join(" ", "DidEndGame", black2, white, "NORMAL", kind, 1, Backgammon.GetRate(kind)), r.Log.Last());

			int count = r.Log.Count;
			// After the game, turn changes, rolls and resigning add no callbacks.
			g.ChangeTurn(0);
			g.Roll(0);
			g.Lose(0, Backgammon.ResultReason.RESIGN);
			Assert.Equal(count, r.Log.Count);

			// The record opens with the first roll, alternates moves (odd) and rolls (even) with
			// ActionID equal to the index, and ends with the result, holding White's outcome and
			// board.
			var rec = Enumerable.Range(0, g.record.LastIndex + 1).Select(g.record.GetAction).ToList();
			Assert.True(rec.First() is Backgammon.Record.Dice first && first.IsFirst);
			for (int i = 1; i < rec.Count - 1; i++) {
				Assert.IsType(i % 2 == 1 ? typeof(Backgammon.Record.Move) : typeof(Backgammon.Record.Dice), rec[i]);
				Assert.Equal(i, rec[i].ActionID);
			}
			var result = Assert.IsType<Backgammon.Record.GameResult>(rec.Last());
			Assert.Equal(white, result.Result);
			Assert.Equal(g.Whites, result.Whites);
		}

		static Backgammon Doubled(Recorder r) {
			var g = BeforeRoll("6:5 8:3 13:5 24:2", "6:5 8:3 13:5 24:2", r);
			g.SetDice(6, 5);
			// Doubling logs no roll; the 7 becomes White's time, the clock goes to Black, and the
			// record keeps the pre-double rate 1.
			g.Double(7);
			Assert.Equal(new[] { "DidSetDice 65", "DidChangeUseTime True", "DidDouble True 2", "DidActiveBestAction False" }, r.Log);
			Assert.Equal(Backgammon.GameState.BlackTakeOrPass, g.gameState);
			Assert.Equal(7f, g.WhiteTime);
			Assert.True(g.IsUseBlackTime);
			var dbl = Assert.IsType<Backgammon.Record.Double>(g.record.GetAction(g.record.LastIndex));
			Assert.Equal(1, dbl.Rate);
			Assert.Equal(Backgammon.RightToDouble.BLACK, dbl.rightToDouble);
			return g;
		}

		[Fact]
		public void Double_then_pass_ends_the_game_at_the_old_stake() {
			var r = new Recorder();
			var g = Doubled(r);
			g.Lose(4, Backgammon.ResultReason.PASS);
			// Skip(4) drops Doubled's entries; the pass ends a single game at the old rate 1, with
			// 4 as Black's time.
			Assert.Equal(new[] { "DidPass 1", "DidEndGame LOSE WIN PASS SINGLE 1 1" }, r.Log.Skip(4));
			Assert.Equal(Backgammon.GameState.AfterGame, g.gameState);
			Assert.Equal(4f, g.BlackTime);
			var end = Assert.IsType<Backgammon.Record.GameResult>(g.record.GetAction(g.record.LastIndex));
			Assert.Equal(Backgammon.GameResult.WIN, end.Result);
			Assert.Equal("pass", end.ReadableAction());
		}

		[Fact]
		public void Double_then_take_doubles_the_cube_and_gives_it_to_the_taker() {
			var r = new Recorder();
			var g = Doubled(r);
			// Taking doubles the rate to 2, gives the cube to Black and returns White to its
			// preset 6-5.
			g.TakeDouble(3);
			Assert.Equal(new[] { "DidChangeUseTime False", "DidTake 2", "DidActiveBestAction False" }, r.Log.Skip(4));
			Assert.Equal(2, g.Rate);
			Assert.Equal(Backgammon.RightToDouble.BLACK, g.rightToDouble);
			Assert.Equal(Backgammon.GameState.WhiteMoving, g.gameState);
			Assert.False(g.IsUseBlackTime);
			Assert.False(g.HasDoubleRight());
			Assert.True(g.HasDoubleRight(true));
			Assert.Equal(3f, g.BlackTime);
			Assert.Equal(new[] { 6, 5 }, g.Dice);
			// A double while White is moving adds no callback: the log stays at 4 + 3 entries.
			g.Double(0);
			Assert.Equal(7, r.Log.Count);
			g.Move("24/18 18/13");
			Assert.Equal("24/18 18/13", g.CurrentMoveString());

			g.ChangeTurn(0);
			g.SetDice(2, 1);
			Assert.Equal(Backgammon.GameState.BlackDoubleOrRoll, g.gameState);
			g.Roll(0);
			g.Move("13/11 6/5");
			g.ChangeTurn(0);
			g.SetDice(2, 1);
			// White cannot double now, so its turn goes straight to WhiteMoving, yet Roll still
			// fires DidRoll.
			Assert.Equal(Backgammon.GameState.WhiteMoving, g.gameState);
			g.Roll(0);
			Assert.Equal("DidRoll", r.Log.Last());
		}

		[Fact]
		public void Record_holds_each_roll_move_and_cube_action() {
			var g = new Backgammon();
			g.StartGames(2, 1);
			g.Move("13/11 6/5");
			g.ChangeTurn(0);
			g.SetDice(3, 3);
			g.Roll(0);
			g.Move("13/10(2) 6/3(2)");
			g.ChangeTurn(0);
			g.SetDice(4, 2);
			// SetDice precedes the double; the roll after the take still uses 4-2.
			g.Double(0);
			g.TakeDouble(0);
			g.Move("8/4 6/4");
			g.ChangeTurn(0);

			var rec = Enumerable.Range(0, g.record.LastIndex + 1).Select(g.record.GetAction).ToList();
			// The doublet text expands to four steps; the roll after the take shares its ActionID
			// 5 and counts as White's.
			Assert.Equal(new[] { "roll", "13/11 6/5", "roll", "13/10 13/10 6/3 6/3", "double", "take", "roll", "8/4 6/4" }, rec.Select(a => a.ReadableAction()));
			Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 5, 6 }, rec.Select(a => a.ActionID));
			Assert.Equal(new[] { false, false, true, true, false, true, false, false }, rec.Select(a => a.IsBlackAction));
			var first = Assert.IsType<Backgammon.Record.Dice>(rec[0]);
			Assert.True(first.IsFirst);
			Assert.Equal(new[] { 1, 2 }, first.Dices);
			// Each record holds the board after its action: the start after 13/11 6/5 and 8/4 6/4.
			Assert.Equal(Board("4:2 5:1 6:3 8:2 11:1 13:4 24:2"), rec[7].Whites);
			Assert.Equal(Board("3:2 6:3 8:3 10:2 13:3 24:2"), rec[3].Blacks);
			Assert.Equal(4, Assert.IsType<Backgammon.Record.Move>(rec[3]).moveInfos.Length);
			Assert.Equal(new[] { 1, 1, 1, 2, 2, 2 }, rec.Skip(2).Select(a => a.Rate));
			Assert.Equal(Backgammon.RightToDouble.BLACK, rec[4].rightToDouble);
			Assert.Equal(new[] { 4, 2 }, Assert.IsType<Backgammon.Record.Dice>(rec[6]).Dices);
		}

		[Fact]
		public void Position_id_decodes_to_its_board() {
			string start = "6:5 8:3 13:5 24:2";
			Assert.Equal("4HPwATDgc/ABMA", Id(Board(start), Board(start)));
			var g = new Backgammon();
			int[] black = Board("bar:1 6:4 8:3 13:5 24:2"), white = Board("1:2 6:5 13:5 24:3");
			g.SetPositionFromPositionID(Id(black, white));
			Assert.Equal(white, g.Whites);
			Assert.Equal(black, g.Blacks);
			g.InverseBoard();
			Assert.Equal(black, g.Whites);
			// Neither string changes the position.
			g.SetPositionFromPositionID("not an id!");
			g.SetPositionFromPositionID("AAAA");
			Assert.Equal(black, g.Whites);
			g.SetPositionFromPositionID("4HPwATDgc/ABMA");
			Assert.Equal(Board(start), g.Whites);
			Assert.Equal(Board(start), g.Blacks);
		}

		[Fact]
		public void Move_text_round_trips_and_bad_text_is_ignored() {
			// "*" after the destination sets ToHit, after an earlier point the matching HitPoints
			// entry; "bar" is 25 and "off" 0.
			var info = new Backgammon.MoveInfo("bar/20* 13/8/5 6/off 7*/13/12", new int[0]);
			var t = info.tmpMoves;
			Assert.Equal(4, t.Length);
			Assert.True(t[0].FromPoint == 25 && t[0].ToPoint == 20 && t[0].ToHit);
			Assert.Equal(new[] { 13, 8, 5 }, t[1].Moves);
			Assert.Equal(0, t[2].ToPoint);
			Assert.True(t[3].HitPoints[0] && !t[3].HitPoints[1] && !t[3].ToHit);
			Assert.Equal("bar/20* 13/8/5 6/off 7*/13/12", info.ToGameString());
			// "(2)" repeats a step; unreadable text yields no steps.
			Assert.Equal(2, new Backgammon.MoveInfo("8/5(2)", new int[0]).tmpMoves.Length);
			Assert.Empty(new Backgammon.MoveInfo("move x/y 13 30/1 8/5(x)", new int[0]).tmpMoves);

			var r = new Recorder();
			var g = Rolled("6:5 8:3 13:5 24:2", "6:5 8:3 13:5 24:2", 3, 1, r);
			int logged = r.Log.Count;
			// None is a legal first step with 3-1 from the start, so each is refused without a
			// callback and the move stays "move".
			foreach (var s in new[] { "", "move", "bar/22", "8/off", "13/8", "x/y", "24/25", "9/6" }) g.Move(s);
			Assert.Equal(logged, r.Log.Count);
			Assert.Equal("move", g.CurrentMoveString());
		}

		[Fact]
		public void Best_action_is_stored_by_id_graded_and_replayed() {
			var r = new Recorder();
			var g = new Backgammon { Delegate = r };
			g.StartGames(2, 1);
			// Hints are keyed by action id; 2 is the next turn's action, stored before the current
			// one.
			g.SetBestAction(2, "double", 0.7f);
			var good = new TCPIPRBestAction.BestMove(new JSONObject("{\"m\":\"13/11 6/5\",\"e\":0.01,\"c\":\"g\"}"));
			var moves = new List<TCPIPRBestAction.BestMove> { good };
			g.SetBestAction(1, "13/11 6/5", 0.6f, moves);
			Assert.Equal(new[] { "DidSetBestAction 2", "DidSetBestAction 1", "DidActiveBestAction True" }, r.Log.Skip(2));
			Assert.Equal(0.6f, g.CurrentProbability);
			Assert.Equal(Backgammon.BestActionResult.NO_DATA, g.ActionComment());

			g.Move("24/23");
			// DoBestAction replaces the 24/23 already played with the hinted play.
			g.DoBestAction(0);
			Assert.Equal("13/11 6/5", g.CurrentMoveString());
			g.Undo();
			g.Undo();
			// The hinted steps in another order still match the move graded "g".
			g.Move("6/5 13/11");
			Assert.Equal(Backgammon.BestActionResult.GOOD, g.ActionComment());

			g.ChangeTurn(0);
			Assert.Equal("DidActiveBestAction True", r.Log.Last());
			Assert.Equal("double", g.CurrentBestAction);
			// Taking the hint doubles for Black with 5 as Black's time.
			g.DoBestAction(5);
			Assert.Equal(Backgammon.GameState.WhiteTakeOrPass, g.gameState);
			Assert.Equal(5f, g.BlackTime);
		}
	}
}
