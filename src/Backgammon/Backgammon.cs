// Backgammon rules engine: board, legal moves, cube, clocks, game record and the server's best actions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The board is stored as one int[26] per side, each in that side's own numbering, so a point p
/// seen by the mover is o[25 - p] in the opponent's array. A turn keeps the steps played so far and
/// the position when the dice were set (sm, so), and every change rebuilds the board from that
/// snapshot.
/// </summary>
public class Backgammon {

	public enum GameState { None, FirstTurn, WhiteDoubleOrRoll, BlackDoubleOrRoll, WhiteTakeOrPass, BlackTakeOrPass, WhiteMoving, BlackMoving, AfterGame }
	/// <summary>
	/// PlayerWin and PlayerLose share the values of WIN and LOSE, so the two names compare equal.
	/// </summary>
	public enum GameResult { WIN, LOSE, PlayerWin = WIN, PlayerLose = LOSE }
	public enum ResultReason { NORMAL, PASS, RESIGN, TIMEOUT, DISCONNECT }
	public enum ResultKind { SINGLE, GAMMON, BACKGAMMON, UNDECIDED }
	public enum RightToDouble { EVERY, BLACK, WHITE }
	public enum PlayerSide { White, Black, NoRelation }
	public enum BestActionResult { EXCELLENT, GOOD, BLUNDER, NO_DATA }

	public interface BackGammonDelegate {
		void DidStartGame(Backgammon backgammon, int whiteDice, int blackDice, int[] automaticDoubleDices);
		void DidMove(Backgammon backgammon, MoveInfo info);
		void DidActiveBestAction(bool isActive, Backgammon backgammon);
		void DidSetBestAction(int actionId, Backgammon backgammon);
		void WillChangeTurn(Backgammon backgammon, bool isYourTurnEnd);
		void DidChangeTurn(Backgammon backgammon, bool isYourTurnBegin);
		void DidChangeUseTime(Backgammon backgammon, bool nextTurnBlack);
		void DidSetDice(Backgammon backgammon, int d0, int d1);
		void DidRoll(Backgammon backgammon);
		void DidDouble(Backgammon backgammon, bool isNextRightBlack, int nextRate);
		void DidTake(Backgammon backgammon);
		void DidPass(Backgammon backgammon);
		/// <summary>
		/// double_rate is the cube's Rate, and final_rate is that times 1, 2 or 3 by kind.
		/// </summary>
		void DidEndGame(Backgammon backgammon, GameResult blackResult, GameResult whiteResult, ResultReason reason, ResultKind kind, int double_rate, int final_rate);
	}

	// One checker's path in the mover's numbering; an increasing hop takes a move back.
	public class TmpMove {
		public int FromPoint, ToPoint;
		/// <summary>
		/// Moves lists the points visited, and HitPoints holds one flag per hop, so its length is
		/// Moves.Length - 1.
		/// </summary>
		public int[] Moves;
		public bool[] HitPoints;
		public bool ToHit;

		internal TmpMove(int[] moves, bool[] hits) {
			Moves = moves;
			HitPoints = hits;
			FromPoint = moves[0];
			ToPoint = moves[moves.Length - 1];
			// A last hop backward carries the hit flag of the step it undoes, so ToHit needs a
			// forward last hop: Moves {13, 8} with hits {true} gives true, while {8, 13} with
			// {true} gives false.
			ToHit = hits[hits.Length - 1] && moves[moves.Length - 2] > ToPoint;
		}
	}

	public class MoveInfo {
		public TmpMove[] tmpMoves;

		internal MoveInfo(params TmpMove[] moves) {
			tmpMoves = moves;
		}

		public MoveInfo(string moveString, int[] x) {
			tmpMoves = Parse(moveString).ToArray();
		}

		public string ToGameString() {
			return string.Join(" ", tmpMoves.Select(t => string.Join("/", t.Moves.Select((p, i) => Name(p)
				+ ((i > 0 && p < t.Moves[i - 1] && t.HitPoints[i - 1]) || (i + 1 < t.Moves.Length && t.Moves[i + 1] > p && t.HitPoints[i]) ? "*" : "")))));
		}
	}

	internal class Step {
		/// <summary>
		/// Group is the number of the Change call that added the step; Undo removes every step of
		/// the latest group together.
		/// </summary>
		public int From, To, Die, Group;
		public bool Hit;
	}

	public class ValidMoves {
		public enum MoveState { NONE, NORMAL, DOUBLE_NEED_MID, DOUBLE_NEED_MID_AND_SELECT, MORE_DOUBLE_NEED_NO, BACK, BACK_FORWARD, ONE_OR_TWO }

		readonly Backgammon g;
		/// <summary>
		/// chains holds every chain one checker can play, each prefix as its own entry; twos maps a
		/// point two different checkers can both reach with one die each, but only when a single
		/// pair of from-points does it.
		/// </summary>
		internal readonly List<Step[]> chains = new List<Step[]>();
		internal readonly Dictionary<int, Step[]> twos = new Dictionary<int, Step[]>();

		// every legal one-checker move (one or more dice) from (m, o); `only` keeps one from-point
		internal ValidMoves(Backgammon g, int[] m, int[] o, List<int> dice, int only = -1) {
			this.g = g;
			var pairs = new Dictionary<int, List<Step[]>>();
			foreach (var s in Legal(m, o, dice)) {
				if (only < 0 || s.From == only) Grow(new List<Step> { s }, m, o, dice, pairs);
			}
			foreach (var p in pairs) {
				// The key min * 26 + max ignores order, so (8→5, 6→5) and (6→5, 8→5) both give 164
				// and count as one pair; a point reached by two different pairs gets no entry.
				if (p.Value.Select(x => Math.Min(x[0].From, x[1].From) * 26 + Math.Max(x[0].From, x[1].From)).Distinct().Count() == 1) twos[p.Key] = p.Value[0];
			}
		}

		void Grow(List<Step> path, int[] m, int[] o, List<int> dice, Dictionary<int, List<Step[]>> pairs) {
			// The chain is recorded before it is extended, so a two-die chain's one-die prefix is
			// also a chain.
			chains.Add(path.ToArray());
			var s = path[path.Count - 1];
			// The arrays are cloned because every sibling branch must start from the same
			// position.
			m = (int[])m.Clone();
			o = (int[])o.Clone();
			Apply(m, o, s.From, s.To);
			dice = Less(dice, s.Die);
			if (dice.Count == 0) return;
			foreach (var n in Legal(m, o, dice)) {
				if (n.From == s.To) {
					Grow(new List<Step>(path) { n }, m, o, dice, pairs);
				} else if (g != null && path.Count == 1 && n.To == s.To && s.To > 0 && m[s.To] == 1) {
					if (!pairs.ContainsKey(s.To)) pairs[s.To] = new List<Step[]>();
					pairs[s.To].Add(new[] { s, n });
				}
			}
		}

		internal IEnumerable<Step[]> Find(int from, int to) {
			// Shortest chains come first, so callers that take the first chain use the fewest
			// dice.
			return chains.Where(c => c[0].From == from && c[c.Length - 1].To == to).OrderBy(c => c.Length);
		}

		internal int[] To(int from, bool one) {
			return chains.Where(c => c[0].From == from && (c.Length == 1) == one).Select(c => c[c.Length - 1].To).Distinct().ToArray();
		}

		public MoveState MovePattern(int from, int to, out int[] twoMove, out int[] diceMidPoints) {
			twoMove = diceMidPoints = new int[0];
			if (from == to || g == null) return MoveState.NONE;
			// A take-back of a checker moved this turn is tried before any forward chain.
			if (g.Backs(from).ContainsKey(to)) return MoveState.BACK;
			var c = Find(from, to).ToList();
			// With no forward chain, BACK_FORWARD marks a point reached by taking a checker back
			// and moving it on with other dice.
			if (c.Count == 0) return g.Forwards(from).ContainsKey(to) ? MoveState.BACK_FORWARD : MoveState.NONE;
			// ONE_OR_TWO needs a longer chain to the same point, as when a checker can bear off
			// with one die or with two.
			if (c[0].Length == 1) return c.Any(x => x.Length > 1) ? MoveState.ONE_OR_TWO : MoveState.NORMAL;
			if (c[0].Length > 2) return MoveState.MORE_DOUBLE_NEED_NO;
			// A two-die move may pass either midpoint, one per die order: from 13 with 6-5 to 2
			// the mids are 7 and 8, and a blocked mid leaves only one.
			diceMidPoints = c.Select(x => x[0].To).Distinct().ToArray();
			if (diceMidPoints.Length == 1) {
				twoMove = diceMidPoints;
				return MoveState.DOUBLE_NEED_MID;
			}
			// The two possible midpoints come from the dice of the first chain.
			twoMove = new[] { from - c[0][0].Die, from - c[0][1].Die };
			return MoveState.DOUBLE_NEED_MID_AND_SELECT;
		}

		public int[] Points() {
			return chains.Select(c => c[0].From).Distinct().ToArray();
		}

		public int[] Points(int die) {
			// From-points where this die alone makes a move.
			return chains.Where(c => c.Length == 1 && c[0].Die == die).Select(c => c[0].From).Distinct().ToArray();
		}

		public int[] FromPoints(int toPoint, int option, Hashtable usedDice) {
			var r = new List<int>();
			// The shortest chain per from-point is kept, and its dice are written to usedDice
			// under that point.
			foreach (var c in chains.Where(c => c[c.Length - 1].To == toPoint).OrderBy(c => c.Length)) {
				if (r.Contains(c[0].From)) continue;
				r.Add(c[0].From);
				usedDice[c[0].From] = c.Select(s => s.Die).ToArray();
			}
			return r.ToArray();
		}

		public int[] UsedRolls(int from, int to) {
			var c = Find(from, to).FirstOrDefault();
			return c == null ? new int[0] : c.Select(s => s.Die).ToArray();
		}
	}

	public class Record {
		/// <summary>
		/// Entries are kept in the order added; indexes here are list positions, not ActionID.
		/// </summary>
		readonly List<Action> list = new List<Action>();

		public int LastIndex => list.Count - 1;
		public Action GetAction(int index) => list[index];
		public bool IsValidIndex(int index) => index >= 0 && index < list.Count;
		internal void Add(Action a) => list.Add(a);

		// Blacks/Whites, Rate and rightToDouble as they stand after the entry (a Double keeps the old rate and names the taker)
		public abstract class Action {
			public int Rate;
			public int[] Blacks, Whites;
			public RightToDouble rightToDouble;
			public bool IsBlackAction;
			public int ActionID;

			internal Action(Backgammon g, bool black, int id) {
				Rate = g.Rate;
				// Blacks and Whites return copies, so later board changes leave the entry as it
				// was.
				Blacks = g.Blacks;
				Whites = g.Whites;
				rightToDouble = g.rightToDouble;
				IsBlackAction = black;
				ActionID = id;
			}

			public abstract string ReadableAction();
		}

		public class Dice : Action {
			public bool IsFirst, NoMove;
			public int[] Dices;

			internal Dice(Backgammon g, int id) : base(g, g.blackTurn, id) {
				// IsFirst marks the opening roll from StartGames; NoMove copies whether no die
				// could be played.
				IsFirst = g.gameState == GameState.FirstTurn;
				NoMove = g.dance;
				Dices = g.Dice;
			}

			public override string ReadableAction() => "roll";
		}

		public class Move : Action {
			public MoveInfo[] moveInfos;
			readonly string text;

			internal Move(Backgammon g, int id) : base(g, g.blackTurn, id) {
				// One single-hop MoveInfo per step, built by Commit before the steps are cleared.
				moveInfos = g.steps.Select(s => new MoveInfo(Path(new Step[0], new[] { s }))).ToArray();
				text = g.CurrentMoveString();
			}

			public override string ReadableAction() => text;
		}

		public class Double : Action {
			internal Double(Backgammon g, int id) : base(g, g.blackTurn, id) {
				rightToDouble = g.blackTurn ? RightToDouble.WHITE : RightToDouble.BLACK;
			}

			public override string ReadableAction() => "double";
		}

		public class Take : Action {
			/// <summary>
			/// The taker is the side not on roll, so the entry belongs to the other side.
			/// </summary>
			internal Take(Backgammon g, int id) : base(g, !g.blackTurn, id) {
			}

			public override string ReadableAction() => "take";
		}

		public class GameResult : Action {
			public Backgammon.GameResult Result;
			public ResultReason Reason;

			internal GameResult(Backgammon g, Backgammon.GameResult result, ResultReason reason, int id) : base(g, g.blackTurn, id) {
				Result = result;
				Reason = reason;
			}

			/// <summary>
			/// A reason other than NORMAL reads as its name, such as "pass" or "timeout".
			/// </summary>
			public override string ReadableAction() => Reason == ResultReason.NORMAL ? "win" : Reason.ToString().ToLower();
		}
	}

	class Best {
		public string Action;
		public float Probability;
		public List<TCPIPRBestAction.BestMove> Moves;
	}

	/// <summary>
	/// sm and so are mover and opponent when the dice were set; blackTurn names the side on roll,
	/// while useBlack names whose clock runs and differs during a take or pass; dance means no die
	/// can be played.
	/// </summary>
	int[] blacks, whites, sm, so, dice;
	bool blackTurn, useBlack, rolled, revealed, diceRecorded, dance, contactStart;
	/// <summary>
	/// aid numbers the actions that key record entries and best actions; turnMax is the most dice
	/// playable from sm and so; group counts Change calls; lastActive is the last aid reported by
	/// DidActiveBestAction.
	/// </summary>
	int aid, diceId, turnMax, group, lastActive;
	ValidMoves vm;
	readonly List<Step> steps = new List<Step>();
	readonly Dictionary<int, Best> best = new Dictionary<int, Best>();
	/// <summary>
	/// Both caches depend on the steps played, so Refresh clears them.
	/// </summary>
	readonly Dictionary<int, Dictionary<int, List<Step>>> backs = new Dictionary<int, Dictionary<int, List<Step>>>();
	readonly Dictionary<int, Dictionary<int, KeyValuePair<List<Step>, Step[]>>> forwards = new Dictionary<int, Dictionary<int, KeyValuePair<List<Step>, Step[]>>>();

	public Backgammon() {
		InitGames();
	}

	public BackGammonDelegate Delegate { get; set; }
	public PlayerSide playerSide { get; set; }
	public bool PlayerToPlayerGame { get; set; }
	public int Rate { get; set; }
	public RightToDouble rightToDouble { get; set; }
	public GameState gameState { get; private set; }
	public Record record { get; private set; }
	public ValidMoves validMoves => vm;
	public float BlackTime { get; set; }
	public float WhiteTime { get; set; }
	public float CurrentTime => useBlack ? BlackTime : WhiteTime;
	public float PlayerTime => playerSide == PlayerSide.Black ? BlackTime : WhiteTime;
	public int[] Blacks => (int[])blacks.Clone();
	public int[] Whites => (int[])whites.Clone();
	public int[] turns => (int[])M.Clone();
	public int[] Dice => dice == null ? null : (int[])dice.Clone();
	public int[] UnusedRolls => Remaining(steps).ToArray();
	public bool IsYourTurn => Mine(blackTurn);
	public bool IsYourUseTime => Mine(useBlack);
	public bool IsUseBlackTime => useBlack;
	public int CurrentActionID => aid;
	public int CurrentBestMoveID => HasBestAction() ? aid : -1;
	public string CurrentBestAction => BestAction(aid);
	public float CurrentProbability => Probability(aid);
	/// <summary>
	/// M and O are the live arrays, so writing through them changes the board.
	/// </summary>
	int[] M => blackTurn ? blacks : whites;
	int[] O => blackTurn ? whites : blacks;
	bool InGame => gameState != GameState.None && gameState != GameState.AfterGame;
	/// <summary>
	/// The opening roll counts as moving for whichever side blackTurn names.
	/// </summary>
	bool Moving => gameState == GameState.FirstTurn || gameState == (blackTurn ? GameState.BlackMoving : GameState.WhiteMoving);
	GameState DoubleOrRoll => blackTurn ? GameState.BlackDoubleOrRoll : GameState.WhiteDoubleOrRoll;
	/// <summary>
	/// With NoRelation nothing counts as the player's.
	/// </summary>
	bool Mine(bool black) => playerSide != PlayerSide.NoRelation && black == (playerSide == PlayerSide.Black);

	// ---- rules (mover's numbering: m = mover, o = opponent, 0 off, 25 bar) ----

	static int Dest(int[] m, int[] o, int from, int die) {
		// A from-point outside 1..25 or without checkers is rejected, as is any point but the bar
		// while the mover has checkers on the bar.
		if (from < 1 || from > 25 || m[from] == 0 || (m[25] > 0 && from != 25)) return -1;
		int to = from - die;
		// Two or more opposing checkers block the point: from 8 with a 3, to is 5 and o[20] is
		// checked.
		if (to > 0) return o[25 - to] >= 2 ? -1 : to;
		// An exact bear-off (to == 0) needs no checker on 7..25; overshooting (to < 0) needs none
		// above from, so from 3 with a 5 checks 4..25.
		for (int p = to < 0 ? from + 1 : 7; p <= 25; p++) {
			if (m[p] > 0) return -1;
		}
		return 0;
	}

	static bool Apply(int[] m, int[] o, int from, int to) {
		m[from]--;
		m[to]++;
		// Only a single opposing checker is hit, and bearing off never hits.
		if (to == 0 || to == 25 || o[25 - to] != 1) return false;
		o[25 - to] = 0;
		o[25]++;
		return true;
	}

	static List<int> Less(List<int> dice, int die) {
		var r = new List<int>(dice);
		r.Remove(die);
		return r;
	}

	// most dice playable; doublets are searched in non-increasing from-point order
	static int Depth(int[] m, int[] o, List<int> dice, int top) {
		int best = 0;
		foreach (int d in dice.Distinct()) {
			// The loop stops once best equals dice.Count, since no more dice can be played.
			for (int f = top; f >= 1 && best < dice.Count; f--) {
				int t = Dest(m, o, f, d);
				if (t < 0) continue;
				int[] m2 = (int[])m.Clone(), o2 = (int[])o.Clone();
				Apply(m2, o2, f, t);
				var rest = Less(dice, d);
				// While the same die remains, later steps start at f or lower, so one set of
				// doublet moves isn't searched in every order; another die restarts at 25.
				best = Math.Max(best, 1 + Depth(m2, o2, rest, rest.Contains(d) ? f : 25));
			}
		}
		return best;
	}

	// single-die steps that still allow the most dice (and the larger die when only one can be played)
	static List<Step> Legal(int[] m, int[] o, List<int> dice) {
		var r = new List<Step>();
		int max = Depth(m, o, dice, 25);
		if (max == 0) return r;
		foreach (int d in dice.Distinct()) {
			for (int f = 25; f >= 1; f--) {
				int t = Dest(m, o, f, d);
				if (t < 0) continue;
				int[] m2 = (int[])m.Clone(), o2 = (int[])o.Clone();
				bool hit = Apply(m2, o2, f, t);
				// A step is legal only if the dice left can still bring the total to max.
				if (1 + Depth(m2, o2, Less(dice, d), 25) == max) r.Add(new Step { From = f, To = t, Die = d, Hit = hit });
			}
		}
		int big = dice.Max();
		// With two different dice of which only one can be played, the smaller die's steps go when
		// the larger has any: with 6-2 playable either way but not both, only the 6 stays.
		if (max == 1 && dice.Count == 2 && dice[0] != dice[1] && r.Any(s => s.Die == big)) r.RemoveAll(s => s.Die != big);
		return r;
	}

	List<int> Remaining(IEnumerable<Step> played) {
		// Doublets give four dice, so 4-4 gives [4, 4, 4, 4]; 5-2 gives [2, 5].
		var r = dice == null ? new List<int>() : dice[0] == dice[1] ? Enumerable.Repeat(dice[0], 4).ToList() : new List<int> { Math.Min(dice[0], dice[1]), Math.Max(dice[0], dice[1]) };
		foreach (var s in played) r.Remove(s.Die);
		return r;
	}

	// position after `list` from the turn start; true if it is a legal start of a full play
	bool Replay(List<Step> list, out int[] m, out int[] o) {
		m = (int[])sm.Clone();
		o = (int[])so.Clone();
		var left = Remaining(new Step[0]);
		foreach (var s in list) {
			// A step fails when its destination or hit flag no longer matches or its die is
			// already used.
			if (Dest(m, o, s.From, s.Die) != s.To || Apply(m, o, s.From, s.To) != s.Hit || !left.Remove(s.Die)) return false;
		}
		// Checking turnMax keeps a take-back from leaving fewer dice playable than the roll
		// allows.
		return list.Count + Depth(m, o, left, 25) == turnMax;
	}

	static List<List<Step>> Tracks(IEnumerable<Step> list) {
		var r = new List<List<Step>>();
		foreach (var s in list) {
			// A step continues the latest track ending where it starts: 13/8, 6/5, 8/5 give tracks
			// [13/8, 8/5] and [6/5].
			var t = r.LastOrDefault(x => x[x.Count - 1].To == s.From);
			if (t != null) t.Add(s);
			else r.Add(new List<Step> { s });
		}
		return r;
	}

	// the checker's path taken back along `back` (steps in played order), then forward along `fwd`
	static TmpMove Path(IList<Step> back, IList<Step> fwd) {
		var pts = new List<int> { back.Count > 0 ? back[back.Count - 1].To : fwd[0].From };
		var hits = new List<bool>();
		// Back steps are walked newest first, adding each From, so the path climbs back to where
		// the checker came from.
		for (int i = back.Count - 1; i >= 0; i--) {
			pts.Add(back[i].From);
			hits.Add(back[i].Hit);
		}
		foreach (var s in fwd) {
			pts.Add(s.To);
			hits.Add(s.Hit);
		}
		return new TmpMove(pts.ToArray(), hits.ToArray());
	}

	// earlier points of a checker moved this turn to `at`, with the steps left after taking it back there
	Dictionary<int, List<Step>> Backs(int at) {
		Dictionary<int, List<Step>> r;
		if (backs.TryGetValue(at, out r)) return r;
		backs[at] = r = new Dictionary<int, List<Step>>();
		if (!Moving) return r;
		// Newest tracks are tried first; each k takes back t[k] and the track's later steps, kept
		// only if the rest replays legally, and the first rest found per point wins.
		foreach (var t in Tracks(steps).Where(x => x[x.Count - 1].To == at).Reverse()) {
			for (int k = 0; k < t.Count; k++) {
				var rest = steps.Except(t.Skip(k)).ToList();
				int[] m, o;
				if (!r.ContainsKey(t[k].From) && Replay(rest, out m, out o)) r[t[k].From] = rest;
			}
		}
		return r;
	}

	// points reached by taking the checker on `at` back and moving it on with other dice
	Dictionary<int, KeyValuePair<List<Step>, Step[]>> Forwards(int at) {
		Dictionary<int, KeyValuePair<List<Step>, Step[]>> r;
		if (forwards.TryGetValue(at, out r)) return r;
		forwards[at] = r = new Dictionary<int, KeyValuePair<List<Step>, Step[]>>();
		// Points already reached directly or by a plain take-back, and the point itself, are
		// skipped, so only new destinations are added.
		var skip = new HashSet<int>(Backs(at).Keys.Concat(vm.To(at, true)).Concat(vm.To(at, false))) { at };
		foreach (var b in Backs(at)) {
			int[] m, o;
			Replay(b.Value, out m, out o);
			// With g null no pairs are gathered, only the taken-back checker at b.Key moves, and
			// the shortest chain to each point wins.
			foreach (var c in new ValidMoves(null, m, o, Remaining(b.Value), b.Key).chains.OrderBy(c => c.Length)) {
				int to = c[c.Length - 1].To;
				if (!skip.Contains(to) && !r.ContainsKey(to)) r[to] = new KeyValuePair<List<Step>, Step[]>(b.Value, c);
			}
		}
		return r;
	}

	static string Name(int p) => p == 25 ? "bar" : p == 0 ? "off" : p.ToString();

	// "13/8* bar/20 6/off 8/5(2) 13/8/5": one TmpMove per part and repeat; bad parts are skipped
	static List<TmpMove> Parse(string s) {
		var r = new List<TmpMove>();
		foreach (var part in (s ?? "").Split(' ')) {
			string p = part;
			int n = 1, k = p.IndexOf('(');
			if (k >= 0) {
				// A part whose count in "(n)" isn't a number is skipped.
				if (!int.TryParse(p.Substring(k + 1).TrimEnd(')'), out n)) continue;
				p = p.Substring(0, k);
			}
			var tok = p.Split('/');
			var pts = new int[tok.Length];
			var star = new bool[tok.Length];
			for (int i = 0; i < tok.Length; i++) {
				string t = tok[i].TrimEnd('*');
				int v;
				star[i] = t.Length < tok[i].Length;
				// Any token other than bar, off or 0..25 becomes -1, which drops the whole part.
				pts[i] = t == "bar" ? 25 : t == "off" ? 0 : int.TryParse(t, out v) && v >= 0 && v <= 25 ? v : -1;
			}
			if (tok.Length < 2 || pts.Contains(-1)) continue;
			var hits = new bool[pts.Length - 1];
			// A forward hop takes its hit from a star on its landing point, a backward hop from a
			// star on its starting point.
			for (int i = 0; i < hits.Length; i++) hits[i] = pts[i + 1] < pts[i] ? star[i + 1] : star[i];
			// At most four copies are added, and a count outside 1..4 adds none.
			for (; n > 0 && n <= 4; n--) r.Add(new TmpMove(pts, hits));
		}
		return r;
	}

	// ---- state changes ----

	void Refresh() {
		backs.Clear();
		forwards.Clear();
		// Outside a moving state vm gets no dice, so it has no chains.
		vm = new ValidMoves(this, M, O, Moving ? Remaining(steps) : new List<int>());
	}

	void NewDice() {
		sm = (int[])M.Clone();
		so = (int[])O.Clone();
		// The steps are empty whenever NewDice runs, since StartGames clears them and SetDice
		// requires none, so this covers the whole roll.
		turnMax = Depth(sm, so, Remaining(steps), 25);
		dance = turnMax == 0;
		RecordDice();
		Refresh();
	}

	void RollState() {
		gameState = blackTurn ? GameState.BlackMoving : GameState.WhiteMoving;
		rolled = true;
		// The dice entry takes the current id, and the next action gets the next one.
		diceId = aid++;
		RecordDice();
		Refresh();
	}

	void RecordDice() {
		// One dice entry per turn, written once the roll happened and the dice are known, in
		// either order: a Roll before SetDice is recorded at SetDice, and the reverse at
		// RollState.
		if (!rolled || dice == null || diceRecorded) return;
		diceRecorded = true;
		record.Add(new Record.Dice(this, diceId));
	}

	void Commit() {
		if (steps.Count > 0) record.Add(new Record.Move(this, aid++));
	}

	void SetTime(bool black, float time) {
		if (black) BlackTime = time;
		else WhiteTime = time;
	}

	void Activate() {
		if (!InGame || lastActive == aid) return;
		lastActive = aid;
		// Reported once per action id, saying whether a best action is already stored.
		Delegate?.DidActiveBestAction(best.ContainsKey(aid), this);
	}

	void Close(GameResult whiteResult, ResultReason reason) {
		CloseGame();
		useBlack = whiteResult == GameResult.WIN;
		// CloseGame has committed the played steps, so the result entry follows the last Move
		// entry.
		record.Add(new Record.GameResult(this, whiteResult, reason, aid));
	}

	void EndGame(GameResult whiteResult, ResultReason reason, ResultKind kind) {
		// Black's result is White's reversed; a gammon at Rate 4 gives final rate 2 * 4 = 8.
		Delegate?.DidEndGame(this, whiteResult == GameResult.WIN ? GameResult.LOSE : GameResult.WIN, whiteResult, reason, kind, Rate, GetRate(kind) * Rate);
	}

	// the turn's steps become `rest` plus `add`, then DidMove (and DidEndGame when the last checker is off)
	void Change(List<Step> rest, IList<Step> add, params TmpMove[] moves) {
		int[] m, o;
		Replay(rest, out m, out o);
		// The board is rebuilt by replaying rest from the turn start and copied into the live
		// arrays.
		Array.Copy(m, M, 26);
		Array.Copy(o, O, 26);
		steps.Clear();
		steps.AddRange(rest);
		// Every step in add shares the new group, so one Undo removes them together.
		group++;
		foreach (var s in add) {
			Apply(M, O, s.From, s.To);
			s.Group = group;
			steps.Add(s);
		}
		bool end = M[0] == 15;
		// The end needs all 15 of the mover's checkers off; the kind is judged from the opponent's
		// checkers.
		var kind = PossibleMaxResignType(!blackTurn);
		var white = blackTurn ? GameResult.LOSE : GameResult.WIN;
		// Closing before DidMove means the record already holds the Move and the result when the
		// delegate sees the last move, and DidEndGame comes after.
		if (end) Close(white, ResultReason.NORMAL);
		else Refresh();
		Delegate?.DidMove(this, new MoveInfo(moves));
		if (end) EndGame(white, ResultReason.NORMAL, kind);
	}

	void Play(Step[] chain) {
		Change(steps.ToList(), chain, Path(new Step[0], chain));
	}

	Step[] Chain(int from, int to, int mid) {
		// With mid given, some step before the last must land on it.
		return vm.Find(from, to).FirstOrDefault(c => mid < 0 || c.Take(c.Length - 1).Any(s => s.To == mid));
	}

	// ---- lifecycle ----

	public void InitGames() {
		blacks = StartBoard();
		whites = StartBoard();
		sm = new int[26];
		so = new int[26];
		Rate = 1;
		rightToDouble = RightToDouble.EVERY;
		gameState = GameState.None;
		dice = null;
		steps.Clear();
		record = new Record();
		best.Clear();
		aid = 0;
		lastActive = -1;
		blackTurn = useBlack = false;
		Refresh();
	}

	static int[] StartBoard() {
		var a = new int[26];
		// Two on 24, five on 13, three on 8 and five on 6 make 15 checkers per side in its own
		// numbering.
		a[24] = 2;
		a[13] = 5;
		a[8] = 3;
		a[6] = 5;
		return a;
	}

	public void StartGames(int whiteDie, int blackDie) {
		// The higher die moves first, and a tie goes to White.
		blackTurn = useBlack = blackDie > whiteDie;
		gameState = GameState.FirstTurn;
		dice = new[] { blackDie, whiteDie };
		steps.Clear();
		rolled = revealed = true;
		diceRecorded = false;
		contactStart = Contact();
		// The opening dice entry gets id 0 and the first move id 1.
		diceId = aid = 0;
		lastActive = -1;
		NewDice();
		aid = 1;
		Delegate?.DidStartGame(this, whiteDie, blackDie, new int[0]);
		Activate();
	}

	public void CloseGame() {
		if (!InGame) return;
		Commit();
		gameState = GameState.AfterGame;
		dice = null;
		Refresh();
	}

	public void SetGameResult(GameResult result, ResultReason reason, ResultKind kind, int finalRate, int playerStartRating, int playerEndRating, int opponentStartRating, int opponentEndRating) {
		CloseGame();
		// A GameResult entry already ending the record (from Lose or the last checker off) is
		// reused, else one is added; either way the given result and reason replace its own.
		var last = record.LastIndex < 0 ? null : record.GetAction(record.LastIndex) as Record.GameResult;
		if (last == null) record.Add(last = new Record.GameResult(this, result, reason, aid));
		last.Result = result;
		last.Reason = reason;
	}

	// ---- board ----

	public int NumberOfPieces(int point, bool isBlack) => (isBlack ? blacks : whites)[point];
	public int[] PiecePoints(bool isBlack) => Enumerable.Range(1, 25).Where(p => NumberOfPieces(p, isBlack) > 0).ToArray();
	public int Pip(bool isBlack) => Enumerable.Range(1, 25).Sum(p => p * NumberOfPieces(p, isBlack));
	/// <summary>
	/// Rear is the highest occupied point 1..25 (0 if none); the sides still meet when the rears
	/// sum past 25, as 13 and 13 give 26.
	/// </summary>
	public bool Contact() => Rear(whites) + Rear(blacks) > 25;

	static int Rear(int[] a) {
		int p = 25;
		while (p > 0 && a[p] == 0) p--;
		return p;
	}

	public bool ContactWhenTurnStart() => contactStart;

	// GNU Backgammon position id: the side not on roll becomes Black, the side on roll White
	public void SetPositionFromPositionID(string id) {
		byte[] key;
		try {
			// The 14-character id is padded to a 10-byte key; bad base64 or a wrong length leaves
			// the board unchanged.
			key = Convert.FromBase64String(id + "==");
		} catch (FormatException) {
			return;
		}
		if (key.Length != 10) return;
		var sides = new[] { new int[26], new int[26] };
		int bit = 0;
		foreach (var a in sides) {
			for (int p = 1; p <= 25 && bit < 80; p++, bit++) {
				// Bits are read low-first within each byte; each 1 adds a checker to point p, and
				// the 0 ending a point's run is skipped by the loop's bit++.
				while (bit < 80 && (key[bit / 8] >> (bit % 8) & 1) == 1) {
					a[p]++;
					bit++;
				}
			}
			a[0] = 15 - a.Sum();
			// More than 15 checkers on one side rejects the id before either array is replaced.
			if (a[0] < 0) return;
		}
		blacks = sides[0];
		whites = sides[1];
	}

	public void InverseBoard() {
		// A swap is enough because each side's array is in its own numbering.
		var t = blacks;
		blacks = whites;
		whites = t;
	}

	// ---- turn ----

	public bool IsBlackTurn() => blackTurn;

	public void ChangeTurn(float time) {
		if (!InGame) return;
		SetTime(blackTurn, time);
		Delegate?.WillChangeTurn(this, IsYourTurn);
		// Played steps become a Move entry; a rolled turn with no steps still uses up an id.
		if (steps.Count > 0) Commit();
		else if (rolled) aid++;
		blackTurn = useBlack = !blackTurn;
		gameState = DoubleOrRoll;
		dice = null;
		steps.Clear();
		rolled = revealed = diceRecorded = dance = false;
		contactStart = Contact();
		Refresh();
		Delegate?.DidChangeUseTime(this, blackTurn);
		Delegate?.DidChangeTurn(this, IsYourTurn);
		Activate();
	}

	/// <summary>
	/// True when nothing is left to play: every die is used or none can be played.
	/// </summary>
	public bool CanChangeTurn() => Moving && dice != null && vm.chains.Count == 0;
	public bool CanUndo() => Moving && steps.Count > 0;

	public void Undo() {
		if (!CanUndo()) return;
		int g = steps[steps.Count - 1].Group;
		var gone = steps.Where(s => s.Group == g).ToList();
		// Each track of the removed group is reported as a path back to where it started.
		Change(steps.Except(gone).ToList(), new Step[0], Tracks(gone).Select(t => Path(t, new Step[0])).ToArray());
	}

	// ---- dice ----

	public void SetDice(int d0, int d1) {
		// Dice are accepted only once per turn, after the opening roll, before any step and while
		// their entry isn't written, each 1..6.
		if (!InGame || gameState == GameState.FirstTurn || steps.Count > 0 || diceRecorded || d0 < 1 || d0 > 6 || d1 < 1 || d1 > 6) return;
		dice = new[] { d0, d1 };
		NewDice();
		// A side without the right to double goes straight to moving.
		if (gameState == DoubleOrRoll && !HasDoubleRight()) RollState();
		Delegate?.DidSetDice(this, d0, d1);
		Activate();
	}

	public bool IsDiceDoublets() => dice != null && dice[0] == dice[1];
	public bool IsDance() => dice != null && dance;
	public bool HasValidMoves() => vm.chains.Count > 0;

	public void Roll(float time) {
		if (gameState == DoubleOrRoll) RollState();
		else if (!Moving || gameState == GameState.FirstTurn || revealed) return;
		revealed = true;
		SetTime(blackTurn, time);
		Delegate?.DidRoll(this);
		Activate();
	}

	public void RandomMove() {
		var rnd = new Random();
		// vm is rebuilt after each Play, so the list is re-read until no single-die move is left.
		for (var one = vm.chains.Where(c => c.Length == 1).ToList(); one.Count > 0; one = vm.chains.Where(c => c.Length == 1).ToList()) Play(one[rnd.Next(one.Count)]);
	}

	// ---- moves ----

	public void Move(int from, int to) {
		// A higher to-point lies backward in the mover's numbering, so it can only be a take-back.
		if (to > from && Backs(from).ContainsKey(to)) {
			var rest = Backs(from)[to];
			Change(rest, new Step[0], Path(steps.Except(rest).ToList(), new Step[0]));
			return;
		}
		// Otherwise the shortest forward chain is played; without one nothing happens.
		var c = Chain(from, to, -1);
		if (c != null) Play(c);
	}

	public void Move(int from, int mid, int to) {
		// A mid that no chain passes falls back to any chain.
		var c = Chain(from, to, mid) ?? Chain(from, to, -1);
		if (c != null) Play(c);
	}

	public void Move(string move) {
		foreach (var t in Parse(move)) {
			// Each hop is played alone, so "13/8/5" becomes two calls; an illegal hop is ignored.
			for (int i = 0; i + 1 < t.Moves.Length; i++) Move(t.Moves[i], t.Moves[i + 1]);
		}
	}

	public void BackForwardMove(int from, int to) {
		KeyValuePair<List<Step>, Step[]> b;
		if (!Forwards(from).TryGetValue(to, out b)) return;
		// b.Key is what stays after the take-back and b.Value the chain played on from there.
		Change(b.Key, b.Value, Path(steps.Except(b.Key).ToList(), b.Value));
	}

	public bool IsMidPointWhenTwoMove(int from, int mid, int to) => Chain(from, to, mid) != null;
	public bool HasDwimMove(int p) => vm.To(p, true).Length == 1;

	public void DwimMove(int p) {
		if (HasDwimMove(p)) Play(vm.Find(p, vm.To(p, true)[0]).First());
	}

	public bool HasDwimMoveToGoal() => vm.chains.Any(c => c.Length == 1 && c[0].To == 0);

	public void DwimMoveToGoal() {
		// The checker on the highest point is borne off first.
		var c = vm.chains.Where(x => x.Length == 1 && x[0].To == 0).OrderByDescending(x => x[0].From).FirstOrDefault();
		if (c != null) Play(c);
	}

	public bool HasTwoMoveSameTiming(int to) => vm.twos.ContainsKey(to);

	public void TwoMoveSameTiming(int to) {
		Step[] p;
		// Both steps form one group and are reported as two paths.
		if (vm.twos.TryGetValue(to, out p)) Change(steps.ToList(), p, Path(new Step[0], new[] { p[0] }), Path(new Step[0], new[] { p[1] }));
	}

	public int[] ToPointsWithTwoSameTiming() => vm.twos.Keys.ToArray();
	public int[] MovableFromPointsWithoutBackMove() => vm.Points();
	/// <summary>
	/// Points holding a checker moved this turn count when that checker can be taken back.
	/// </summary>
	public int[] MovableFromPoints() => vm.Points().Union(steps.Select(s => s.To).Distinct().Where(p => Backs(p).Count > 0)).ToArray();
	public int[] MovableFromPoints(int toPoint, int option) => vm.FromPoints(toPoint, option, new Hashtable());
	public int[] MovableToPointsWithOneDice(int from) => vm.To(from, true);
	public int[] MovableToPointsWithMoreTwoDice(int from) => vm.To(from, false).Except(vm.To(from, true)).ToArray();
	public int[] BackToPoints(int from) => Backs(from).Keys.ToArray();
	public int[] BackForwardToPoints(int from) => Forwards(from).Keys.ToArray();
	public int[] MovableToPointsWithoutBackMove(int from) => vm.To(from, true).Union(vm.To(from, false)).ToArray();
	public int[] MovableToPoints(int from) => MovableToPointsWithoutBackMove(from).Union(BackToPoints(from)).Union(BackForwardToPoints(from)).ToArray();
	public string CurrentMoveString() => steps.Count == 0 ? "move" : new MoveInfo(steps.Select(s => Path(new Step[0], new[] { s })).ToArray()).ToGameString();

	// ---- cube ----

	public bool HasDoubleRight() => HasDoubleRight(blackTurn);
	/// <summary>
	/// The cube stops at 64; while it is centered (EVERY) either side may double.
	/// </summary>
	public bool HasDoubleRight(bool isBlack) => Rate < 64 && (rightToDouble == RightToDouble.EVERY || rightToDouble == (isBlack ? RightToDouble.BLACK : RightToDouble.WHITE));

	public void Double(float time) {
		if (gameState != DoubleOrRoll || !HasDoubleRight()) return;
		SetTime(blackTurn, time);
		// Rate stays until the take, so DidDouble is given the doubled value.
		gameState = blackTurn ? GameState.WhiteTakeOrPass : GameState.BlackTakeOrPass;
		useBlack = !blackTurn;
		record.Add(new Record.Double(this, aid++));
		Delegate?.DidChangeUseTime(this, !blackTurn);
		Delegate?.DidDouble(this, !blackTurn, Rate * 2);
		Activate();
	}

	public void TakeDouble(float time) {
		if (gameState != (blackTurn ? GameState.WhiteTakeOrPass : GameState.BlackTakeOrPass)) return;
		SetTime(!blackTurn, time);
		Rate *= 2;
		// The cube goes to the taker, and the doubler's turn resumes with dice shown; its dice
		// entry shares the Take's id and is written now if SetDice already ran.
		rightToDouble = blackTurn ? RightToDouble.WHITE : RightToDouble.BLACK;
		diceId = aid;
		record.Add(new Record.Take(this, aid++));
		gameState = blackTurn ? GameState.BlackMoving : GameState.WhiteMoving;
		rolled = revealed = true;
		useBlack = blackTurn;
		RecordDice();
		Refresh();
		Delegate?.DidChangeUseTime(this, blackTurn);
		Delegate?.DidTake(this);
		Activate();
	}

	// ---- end of game ----

	public void Lose(float time, ResultReason reason) {
		// The side whose clock is running loses.
		Lose(time, reason, useBlack ? GameResult.WIN : GameResult.LOSE);
	}

	public void Lose(float time, ResultReason reason, GameResult whiteResult) {
		if (!InGame) return;
		// The losing side's clock is set: Black's when White wins.
		SetTime(whiteResult == GameResult.WIN, time);
		Close(whiteResult, reason);
		if (reason == ResultReason.PASS) Delegate?.DidPass(this);
		EndGame(whiteResult, reason, reason == ResultReason.PASS ? ResultKind.SINGLE : ResultKind.UNDECIDED);
	}

	public ResultKind PossibleMaxResignType(bool isBlack) {
		var a = isBlack ? blacks : whites;
		// A loser with a checker off loses single; otherwise a checker on 19..25 (the winner's
		// home or the bar) makes it a backgammon, else a gammon.
		if (a[0] > 0) return ResultKind.SINGLE;
		return a.Skip(19).Any(n => n > 0) ? ResultKind.BACKGAMMON : ResultKind.GAMMON;
	}

	public static int GetRate(ResultKind kind) => kind == ResultKind.GAMMON ? 2 : kind == ResultKind.BACKGAMMON ? 3 : 1;

	public static string GetString(ResultReason reason, ResultKind kind) {
		// A normal end reads as the kind and any other as the reason, such as "Gammon" or
		// "Timeout".
		string s = (reason == ResultReason.NORMAL ? kind.ToString() : reason.ToString()).ToLower();
		return char.ToUpper(s[0]) + s.Substring(1);
	}

	public static ResultReason GetReason(string reason) => Named(reason, ResultReason.NORMAL);
	public static ResultKind GetKind(string kind) => Named(kind, ResultKind.UNDECIDED);

	static T Named<T>(string s, T otherwise) {
		foreach (T v in Enum.GetValues(typeof(T))) {
			// Names match without regard to case; no match gives the fallback.
			if (string.Equals(v.ToString(), s, StringComparison.OrdinalIgnoreCase)) return v;
		}
		return otherwise;
	}

	// ---- best actions from the server, keyed by action id ----

	public void SetBestAction(int actionId, string bestAction, float whiteProbability) {
		SetBestAction(actionId, bestAction, whiteProbability, null);
	}

	public void SetBestAction(int actionId, string bestAction, float whiteProbability, List<TCPIPRBestAction.BestMove> bestMoves) {
		best[actionId] = new Best { Action = bestAction, Probability = whiteProbability, Moves = bestMoves };
		Delegate?.DidSetBestAction(actionId, this);
		// Setting lastActive keeps Activate from reporting this id again.
		if (actionId != aid || !InGame) return;
		lastActive = aid;
		Delegate?.DidActiveBestAction(true, this);
	}

	public bool HasBestAction() => best.ContainsKey(aid);
	public bool HasBestAction(int id) => best.ContainsKey(id);
	public string BestAction(int id) => best.ContainsKey(id) ? best[id].Action : null;
	public float Probability(int id) => best.ContainsKey(id) ? best[id].Probability : -1;

	public void DoBestAction(float time) {
		string a = CurrentBestAction;
		// "move" does nothing, and any string but the four keywords is read as a move string.
		if (a == null || a == "move") return;
		if (a == "roll") Roll(time);
		else if (a == "double") Double(time);
		else if (a == "take") TakeDouble(time);
		else if (a == "pass") Lose(time, ResultReason.PASS);
		else {
			while (CanUndo()) Undo();
			// The whole turn is taken back first, so the move is played from the turn's start.
			Move(a);
		}
	}

	// the played move's grade among the server's best moves, compared by the position they reach
	public BestActionResult ActionComment() {
		Best b;
		if (!best.TryGetValue(aid, out b) || b.Moves == null) return BestActionResult.NO_DATA;
		// Positions are compared as text made from both arrays.
		string now = string.Join(",", M) + "|" + string.Join(",", O);
		var hit = b.Moves.FirstOrDefault(x => Key(x.move) == now);
		return hit == null ? BestActionResult.NO_DATA : hit.result;
	}

	string Key(string move) {
		int[] m = (int[])sm.Clone(), o = (int[])so.Clone();
		foreach (var t in Parse(move)) {
			for (int i = 0; i + 1 < t.Moves.Length; i++) {
				// A hop that doesn't go forward or starts on an empty point gives null, which
				// matches no position.
				if (t.Moves[i + 1] >= t.Moves[i] || m[t.Moves[i]] == 0) return null;
				Apply(m, o, t.Moves[i], t.Moves[i + 1]);
			}
		}
		return string.Join(",", m) + "|" + string.Join(",", o);
	}
}
