// Stand-in for the maker's game server, its watching part: a signed-in watcher gets the chosen
// game (or, with no game id, the latest running one and, once the watcher's board is set, a bet on it), its records so far
// and then each new entry, the watchers' and bettors' counts; a bet is settled in the store when the game ends.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace BackgammonServer {
	public partial class GameRecord {
		internal List<Seat> watchers = new List<Seat>();
		internal Dictionary<User, string> bets = new Dictionary<User, string>(); // the user id each bettor bet on
	}

	partial class Seat {
		public GameRecord watching;
		public bool bookmaker; // offered a bet
	}

	public partial class Game {
		const int JudgeTime = 30, BookmakerWait = 5000;

		// "watch" and "winner_id"; false for the other commands.
		bool Watch(Connection c, Seat seat, string cmd, JsonObject m) {
			if (cmd == "watch") {
				var user = SignedIn(seat, m);
				string id = (string)m["game_id"];
				var g = id == null ? store.games.LastOrDefault(x => x.running) : store.games.FirstOrDefault(x => x.id == id);
				if (user == null || g == null) {
					Error(c, user == null ? "no_register" : "no_game");
					return true;
				}
				seat.user = user;
				seat.watching = g;
				seat.bookmaker = id == null && g.running && user.money >= Bet;
				g.watchers.Add(seat);
				c.Send(Text(new JsonObject { ["cmd"] = "game_info", ["running"] = g.running }));
				c.Send(Text(HouseInfo(0, user.money, user)));
				c.Send(Text(new JsonObject { ["cmd"] = "records", ["records"] = new JsonArray(g.records.Select(r => JsonNode.Parse(r)).ToArray()) }));
				Count(g);
				if (!seat.bookmaker) { return true; }
				Task.Delay(BookmakerWait).ContinueWith(t => {
					lock (store) {
						if (g.running && g.watchers.Contains(seat)) { c.Send(Text(new JsonObject { ["cmd"] = "bookmaker", ["judge_time"] = JudgeTime, ["get_money"] = Bet, ["lost_money"] = Bet })); }
					}
				});
				return true;
			}
			if (cmd != "winner_id") { return false; }
			var game = seat.watching;
			string winner = (string)m["winner_id"];
			if (seat.bookmaker && game.running && !game.bets.ContainsKey(seat.user) && (winner == game.white || winner == game.black)) {
				game.bets[seat.user] = winner;
				c.Send(Text(new JsonObject { ["cmd"] = "watch_support" }));
				Count(game);
			}
			return true;
		}

		// Each watcher's count of watchers and of bettors on each side.
		void Count(GameRecord g) {
			var data = new JsonObject();
			foreach (string id in new[] { g.white, g.black }) { data[id] = new JsonObject { ["gambling_people"] = g.bets.Values.Count(v => v == id) }; }
			foreach (var w in g.watchers) { w.conn.Send(Text(new JsonObject { ["cmd"] = "watchers_count", ["watchers_count"] = g.watchers.Count, ["data"] = data.DeepClone() })); }
		}

		void Unwatch(Seat seat) {
			if (seat.watching == null || !seat.watching.watchers.Remove(seat)) { return; }
			Count(seat.watching);
		}

		// A message kept in the game's records and sent to its watchers as a new entry.
		void Record(GameRecord g, JsonObject m) {
			g.records.Add(Text(m));
			foreach (var w in g.watchers) { w.conn.Send(Text(new JsonObject { ["cmd"] = "records", ["records"] = new JsonArray(m.DeepClone()) })); }
		}

		// Bettors on the winner get what the bookmaker offered, the others lose it.
		static void Settle(GameRecord g, Seat winner) {
			foreach (var bet in g.bets) { bet.Key.money += bet.Value == winner.user.id ? Bet : -Bet; }
		}
	}
}
