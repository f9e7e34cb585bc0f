// Stand-in for the maker's web server, the part the title (scene 1) reads: user_info (the polled home status),
// achievements and their reading, the live games (and the replay list's cells), preloads, the help and news pages and the today bonus slot.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;

namespace BackgammonServer {
	public class Achievement {
		public string id, title, description, reward_description, reward_message;
	}

	public partial class User {
		public Dictionary<string, bool> achievements = new Dictionary<string, bool>(); // achieved ones, true while unread
		public DateTime seen, bonusAt;
		public int newsRead;
	}

	public partial class Store {
		public List<Achievement> achievements = new List<Achievement>();
		public List<string> news = new List<string>();
		public Dictionary<string, string> first_login_info;
		public int today_bonus;
	}

	public partial class Web {
		void AddTitleRoutes() {
			routes["user_info"] = r => r.User == null ? null : UserInfo(r.User, r["on_launch"] == "true");
			routes["achievement_list"] = r => r.User == null ? null : Store.achievements.Select(a => new {
				a.title, a.description, a.reward_description, a.reward_message,
				possession = r.User.achievements.ContainsKey(a.id), unread = r.User.achievements.GetValueOrDefault(a.id) }).ToList();
			routes["achievement_read"] = r => {
				if (r.User == null) { return null; }
				foreach (var id in r.User.achievements.Keys.ToList()) { r.User.achievements[id] = false; }
				return new { result = true };
			};
			routes["games/live_game"] = r => r.User == null ? null : Store.games.Where(g => g.running).Select(GameCell).ToList();
			routes["preload_urls"] = r => new string[0]; // the store names no images to fetch ahead
			routes["misc/help"] = r => "<html><body><h1>Help</h1><p>Bear all fifteen checkers off before your opponent does. Ranked games are played for chips and rating, practice games against the bot.</p><a href=\"unity:back\">Back</a></body></html>";
			routes["news/index"] = r => {
				if (r.User == null) { return null; }
				r.User.newsRead = Store.news.Count;
				return "<html><body>" + string.Concat(Store.news.AsEnumerable().Reverse().Select(n => "<p>" + WebUtility.HtmlEncode(n) + "</p>")) + "<a href=\"unity:back\">Back</a></body></html>";
			};
			routes["slot"] = r => {
				if (r.User == null) { return null; }
				string text = "Next bonus in " + TimeSpan.FromSeconds(NextBonus(r.User)).ToString(@"hh\:mm\:ss");
				if (NextBonus(r.User) == 0) {
					r.User.bonusAt = DateTime.UtcNow;
					r.User.money += Store.today_bonus;
					text = "Today bonus: $" + Store.today_bonus;
				}
				return "<html><body><p>" + text + "</p><a href=\"unity:back\">Back</a></body></html>";
			};
		}

		object UserInfo(User user, bool onLaunch) {
			var now = DateTime.UtcNow;
			bool first = user.seen == default;
			user.seen = now;
			int unread = user.achievements.Count(a => a.Value);
			var running = Store.games.LastOrDefault(g => g.running);
			var info = new Dictionary<string, object> {
				["name"] = user.name, ["unique_name"] = user.name, ["money"] = user.money, ["rating"] = user.rating, ["level"] = user.level,
				["visitors"] = Store.users.Count(u => now - u.seen < TimeSpan.FromMinutes(1)),
				["message"] = Store.news.LastOrDefault() ?? string.Empty, ["news_count"] = Store.news.Count - user.newsRead,
				["next_today_bonus"] = NextBonus(user),
			};
			if (unread > 0) { info["badge"] = unread.ToString(); }
			if (running != null) { info["mochy_game_id"] = running.id; }
			if (first && onLaunch && Store.first_login_info != null) { info["first_login_info"] = Store.first_login_info; }
			return info;
		}

		static int NextBonus(User user) {
			return Math.Max(0, (int)(user.bonusAt.AddDays(1) - DateTime.UtcNow).TotalSeconds);
		}

		// A game as ReplayCell shows it: white on the left, the ratings as the game started.
		object GameCell(GameRecord g) {
			var start = g.records.Select(l => JsonNode.Parse(l)).FirstOrDefault(j => (string)j["cmd"] == "game_start");
			Func<string, object> player = id => new { sid = id, format_name = Store.ById(id)?.name ?? string.Empty, format_rating = string.Empty + start?["data"]?[id]?["rating"] };
			return new {
				game_id = g.id, white_win = g.winner != null && g.winner == g.white, black_win = g.winner != null && g.winner == g.black,
				format_time = g.start.ToString("yyyy/MM/dd HH:mm"), exhibition = false, white_user = player(g.white), black_user = player(g.black),
			};
		}
	}
}
