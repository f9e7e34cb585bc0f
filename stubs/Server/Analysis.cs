// Stand-in for the maker's game server, its analysis: the project's own bot (TDGammonBot at full strength, its network from
// the game's StreamingAssets) names the best action of each decision, rates every legal play against the best one and gives
// each player's chance to win.
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using BackgammonAI;

namespace BackgammonServer {
	public partial class GameRecord {
		internal double best; // the mover's chance after the best play for the turn's dice
	}

	public partial class Game {
		// A play losing less than 0.02 of the winning chance against the best play is excellent, less than 0.08 good, else a blunder.
		const double Excellent = 0.02, Good = 0.08;
		static readonly string assets = Path.Combine(Path.GetDirectoryName(Server.DefaultEnvironmentFile()), "..", "StreamingAssets");
		static readonly TDGammonBot bot = new TDGammonBot(File.ReadAllBytes(Path.Combine(assets, "weight.bin")), File.ReadAllText(Path.Combine(assets, "size.txt")), 100);

		// The best_action line `m` for `seat`'s decision ("roll" before the dice, "take" on a double, "move" after the dice) with
		// the bot's best action, the plays' losses (best_moves) and each player's winning chance (probability).
		static JsonObject Analyse(GameRecord g, int seat, JsonObject m) {
			int[] me = g.seats[seat].board, op = g.seats[1 - seat].board;
			double chance; // the deciding player's
			if ((string)m["best_action"] == "roll") {
				m["best_action"] = bot.RollOrDouble(me, op, g.cube < 64 && g.owner != 1 - seat ? 0 : 2, 1); // 2: the cube is not this side's to turn
				chance = 1 - bot.Evaluate(op, me);
			} else if ((string)m["best_action"] == "take") {
				m["best_action"] = bot.TakeOrPass(me, op, 0);
				chance = bot.Evaluate(me, op);
			} else {
				var plays = TDGammonBot.Plays(me, op, g.dice).ToDictionary(p => p.Text, p => bot.Evaluate(p.Me, p.Op));
				chance = plays.Count == 0 ? bot.Evaluate(me, op) : plays.Values.Max(); // no legal play: the best action stays "move"
				if (plays.Count > 0) {
					m["best_action"] = plays.First(p => p.Value == chance).Key;
					g.best = chance;
					m["best_moves"] = new JsonArray(plays.OrderBy(p => chance - p.Value).Select(p => new JsonObject { ["m"] = p.Key, ["e"] = chance - p.Value,
						["c"] = Grade(chance - p.Value).Substring(0, 1) }).ToArray());
				}
			}
			m["probability"] = new JsonObject { [g.white] = seat == 0 ? chance : 1 - chance, [g.black] = seat == 0 ? 1 - chance : chance };
			return m;
		}

		// The played move's loss against the best play, once the mover's checkers stand where it left them.
		static JsonObject ErrorRate(GameRecord g, Seat mover) {
			double loss = g.best - bot.Evaluate(mover.board, Other(mover).board);
			return new JsonObject { ["cmd"] = "move_error_rate", ["turn"] = mover.user.id, ["action_id"] = g.aid, ["error_rate"] = loss, ["format_error_rate"] = loss.ToString("0.000"), ["comment"] = Grade(loss) };
		}

		static string Grade(double loss) { return loss < Excellent ? "excellent" : loss < Good ? "good" : "blunder"; }
	}
}
