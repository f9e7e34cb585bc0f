// Stand-in for the maker's web server, the part the title (scene 1) reads: user_info (the polled home status),
// achievements and their reading, the live games, preloads, user icons and icon info, the news page and the today bonus slot.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;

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
			routes["users/icon"] = r => Store.ById(r["user_id"]) == null ? null : Png(int.Parse(r["user_id"]));
			routes["users/icon_info"] = r => Store.ById(r["user_id"]) == null ? null : new { special_background = false };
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
				["name"] = user.name, ["money"] = user.money, ["rating"] = user.rating, ["level"] = user.level,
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

		// A game as ReplayCell shows it: white on the left.
		object GameCell(GameRecord g) {
			Func<string, object> player = id => new { sid = id, format_name = Store.ById(id)?.name ?? string.Empty, format_rating = string.Empty + Store.ById(id)?.rating };
			return new {
				game_id = g.id, white_win = g.winner != null && g.winner == g.white, black_win = g.winner != null && g.winner == g.black,
				format_time = g.start.ToString("yyyy/MM/dd HH:mm"), exhibition = false, white_user = player(g.white), black_user = player(g.black),
			};
		}

		// A user's icon: a 32x32 PNG of a color of their own.
		static byte[] Png(int id) {
			var pixels = new MemoryStream();
			using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true)) {
				for (int y = 0; y < 32; y++) {
					z.WriteByte(0);
					for (int x = 0; x < 32; x++) { z.Write(new[] { (byte)(id * 97), (byte)(id * 57), (byte)(id * 31) }); }
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", new byte[] { 0, 0, 0, 32, 0, 0, 0, 32, 8, 2, 0, 0, 0 });
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream png, string type, byte[] data) {
			byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body) {
				crc ^= b;
				for (int k = 0; k < 8; k++) { crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1))); }
			}
			png.Write(BigEndian((uint)data.Length));
			png.Write(body);
			png.Write(BigEndian(~crc));
		}

		static byte[] BigEndian(uint n) { return new[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n }; }
	}
}
