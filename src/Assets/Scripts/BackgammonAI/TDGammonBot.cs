// TD-Gammon style bot: a sigmoid network (StreamingAssets size.txt + weight.bin) rates every legal play and the cube.
using System;
using System.Collections.Generic;

namespace BackgammonAI {
	/// <summary>
	/// Black's moves and cube answers all come from one rating, Evaluate, with Gaussian noise of
	/// spread sigma added to every rating to weaken the bot.
	/// </summary>
	public class TDGammonBot : BackgammonBot {
		/// <summary>
		/// 196 = two sides × (24 points × 4 units + bar + off), the layout Encode fills.
		/// </summary>
		private const int Inputs = 196;
		private const double DoubleAt = 0.70;
		private const double TakeAt = 0.25;
		private readonly int[] sizes;
		private readonly float[] weights;
		private readonly double sigma;
		private readonly Random random = new Random();

		/// <summary>
		/// One candidate play: both positions after it, its notation, how many dice it used and its
		/// largest die.
		/// </summary>
		public class Play {
			public int[] Me, Op;
			public string Text;
			public int Dice, Largest;
		}

		// sizeTxt: layer sizes "196 H 1"; weights: float32 LE, per layer W[n_l][n_(l-1)] row-major then b[n_l].
		public TDGammonBot(byte[] weights, string sizeTxt, int level)
		{
			sizes = Array.ConvertAll(sizeTxt.Split(new[] {' ', ',', '\t', '\r', '\n'}, StringSplitOptions.RemoveEmptyEntries), int.Parse);
			int count = 0;
			for (int l = 1; l < sizes.Length; l++) {
				// Each unit has a weight per input plus a bias: "196 40 1" needs 40×197 + 1×41 =
				// 7921 floats, 31684 bytes.
				count += sizes[l] * (sizes[l - 1] + 1);
			}
			if (sizes.Length < 2 || sizes[0] != Inputs || sizes[sizes.Length - 1] != 1 || weights.Length != count * 4) {
				throw new ArgumentException("weight.bin (" + weights.Length + " bytes) does not match size.txt (" + sizeTxt.Trim() + ")");
			}
			this.weights = new float[count];
			// A raw byte copy: each 4 bytes become one float in the machine's byte order.
			Buffer.BlockCopy(weights, 0, this.weights, 0, weights.Length);
			// level is clamped to 0-100: level 50 gives sigma 0.02, level 0 gives 0.08, level 100
			// gives 0 and no noise.
			var weak = 1 - Math.Max(0, Math.Min(100, level)) / 100.0;
			sigma = 0.08 * weak * weak;
		}

		public override string GetMove(int[] blacks, int[] whites, int[] dice)
		{
			// Stays "" when Plays finds no legal play; on a tie the earlier play is kept.
			var best = "";
			var bestScore = double.MinValue;
			foreach (var play in Plays(blacks, whites, dice)) {
				var score = Evaluate(play.Me, play.Op) + Noise();
				if (score > bestScore) {
					bestScore = score;
					best = play.Text;
				}
			}
			return best;
		}

		public override string RollOrDouble(int[] blacks, int[] whites, int rightToDouble, int side)
		{
			// The bot may double only with rightToDouble 0 or equal to its side.
			if (rightToDouble != 0 && rightToDouble != side) {
				return "roll";
			}
			// Evaluate(whites, blacks) is White's chance with Black on roll, so 1 minus it is
			// Black's chance before rolling.
			return 1 - Evaluate(whites, blacks) + Noise() >= DoubleAt ? "double" : "roll";
		}

		public override string TakeOrPass(int[] blacks, int[] whites, int rightToDouble)
		{
			return Evaluate(blacks, whites) + Noise() >= TakeAt ? "take" : "pass";
		}

		// Probability that `me`, who has just moved, wins with `op` on roll.
		public double Evaluate(int[] me, int[] op)
		{
			var x = Encode(me, op);
			int w = 0;
			// Per layer, w reads all weight rows and then the biases, as in the file; every layer,
			// output included, goes through the sigmoid.
			for (int l = 1; l < sizes.Length; l++) {
				var y = new double[sizes[l]];
				for (int j = 0; j < y.Length; j++) {
					double sum = 0;
					for (int i = 0; i < x.Length; i++) {
						sum += weights[w++] * x[i];
					}
					y[j] = sum;
				}
				for (int j = 0; j < y.Length; j++) {
					y[j] = 1 / (1 + Math.Exp(-y[j] - weights[w++]));
				}
				x = y;
			}
			return x[0];
		}

		// Tesauro's encoding without the turn units: per side (me first) points 1-24 in its own numbering, bar, off.
		private static double[] Encode(int[] me, int[] op)
		{
			var x = new double[Inputs];
			int k = 0;
			foreach (var side in new[] {me, op}) {
				for (int p = 1; p <= 24; p++) {
					int n = side[p];
					x[k++] = n >= 1 ? 1 : 0;
					x[k++] = n >= 2 ? 1 : 0;
					x[k++] = n >= 3 ? 1 : 0;
					// One to three checkers set flags, more are scaled: 5 checkers give 1, 1, 1,
					// 1.0.
					x[k++] = n > 3 ? (n - 3) / 2.0 : 0;
				}
				x[k++] = side[25] / 2.0;
				x[k++] = side[0] / 15.0;
			}
			return x;
		}

		// Every legal full play of `me` (25 = bar, 0 = off), one per resulting position.
		public static List<Play> Plays(int[] me, int[] op, int[] dice)
		{
			var found = new Dictionary<string, Play>();
			if (dice[0] == dice[1]) {
				Search(me, op, new[] {dice[0], dice[0], dice[0], dice[0]}, 0, 25, "", 0, found);
			} else {
				// Both orders are searched, since which die goes first can change what is legal.
				Search(me, op, new[] {dice[0], dice[1]}, 0, 25, "", 0, found);
				Search(me, op, new[] {dice[1], dice[0]}, 0, 25, "", 0, found);
			}
			// most starts at 1: with no legal move the only play uses 0 dice, the filter drops it
			// and the list comes back empty.
			int most = 1, high = Math.Max(dice[0], dice[1]);
			bool highPlayed = false;
			foreach (var play in found.Values) {
				most = Math.Max(most, play.Dice);
				highPlayed |= play.Largest == high;
			}
			var plays = new List<Play>();
			foreach (var play in found.Values) {
				// The most dice must be used; if only one can be, the higher one when any play
				// allows it: with 6-1, plays using the 6 win.
				if (play.Dice == most && (most > 1 || !highPlayed || play.Largest == high)) plays.Add(play);
			}
			return plays;
		}

		// Doublets move from non-increasing points, which reaches every position once.
		private static void Search(int[] me, int[] op, int[] dice, int used, int top, string text, int largest, Dictionary<string, Play> found)
		{
			bool moved = false;
			for (int p = top; used < dice.Length && p >= 1; p--) {
				int d = dice[used], to = Math.Max(p - d, 0);
				if (!CanMove(me, op, p, d)) continue;
				var m = (int[])me.Clone();
				var o = (int[])op.Clone();
				m[p]--;
				m[to]++;
				// A lone opposing checker on the target, at 25 - to in its own numbering, goes to
				// its bar.
				if (to > 0 && o[25 - to] == 1) {
					o[25 - to] = 0;
					o[25]++;
				}
				moved = true;
				var step = (p == 25 ? "bar" : p.ToString()) + "/" + (to == 0 ? "off" : to.ToString());
				// Doublets continue from the same point downward, so 3-3 searches "8/5 6/3" but
				// not "6/3 8/5"; other rolls restart at 25.
				Search(m, o, dice, used + 1, dice[0] == dice[1] ? p : 25, used == 0 ? step : text + " " + step, Math.Max(largest, d), found);
			}
			if (!moved) {
				// One letter per count over both sides' 26 indices, so plays ending in the same
				// position share an entry, the one using more dice kept.
				var key = new char[52];
				for (int i = 0; i < 26; i++) {
					key[i] = (char)('A' + me[i]);
					key[26 + i] = (char)('A' + op[i]);
				}
				var k = new string(key);
				Play old;
				if (!found.TryGetValue(k, out old) || old.Dice < used) found[k] = new Play {Me = me, Op = op, Text = text, Dice = used, Largest = largest};
			}
		}

		private static bool CanMove(int[] me, int[] op, int p, int d)
		{
			// While a checker is on the bar (25), only the bar may move.
			if (me[p] == 0 || (p != 25 && me[25] > 0)) return false;
			int to = p - d;
			if (to >= 1) return op[25 - to] <= 1;
			for (int q = 7; q <= 25; q++) {
				if (me[q] > 0) return false;
			}
			// An overshooting die bears off only from the highest occupied point: with checkers on
			// 4 and 2, a 5 takes 4 off but not 2.
			for (int q = p + 1; to < 0 && q <= 6; q++) {
				if (me[q] > 0) return false;
			}
			return true;
		}

		private double Noise()
		{
			if (sigma == 0) return 0;
			lock (random) {
				// Box–Muller: 1 - NextDouble lies in (0, 1], so the logarithm stays finite.
				return sigma * Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());
			}
		}
	}
}
