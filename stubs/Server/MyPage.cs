// The web server's part for my page and the ranking: a user's summary, record, dice and doubling
// statistics, cut-in collection and replay list, all computed from the finished games in the store; avatar, icon frame,
// country and greeting settings; following; bonus codes; the ranking; the screenshots shared. Images are PNGs drawn here.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace BackgammonServer {
	public partial class User {
		public string greeting = "", icon = "none", icon_frame = "none", country;
		public List<string> codes = new List<string>(); // bonus codes entered
	}

	public class Effect { public string title, description, main_image_url, icon_url, audio_url, title_image_url; }
	public class Country { public string name; [JsonPropertyName("alpha-3")] public string alpha3; }
	public class Icon { public string id; public int level; } // available from that level on
	public class BonusCode { public string sid, code; public int chips; }

	public partial class Store {
		public List<Effect> effects = new List<Effect>();
		public List<Country> countries = new List<Country>();
		public List<Icon> icons = new List<Icon>(), icon_frames = new List<Icon>();
		public List<BonusCode> bonus_codes = new List<BonusCode>();
		public List<byte[]> screenshots = new List<byte[]>(); // uploaded to be shared
	}

	public partial class Web {
		static readonly string[] Modes = { "t600:0", "t180:0" };

		// What a user's finished games tell, read from their records.
		class Stats {
			public List<GameRecord> games;
			public int wins, doubles, takes, passes, rolls, maxMoney;
			public long earned;
			public int[,] dice = new int[6, 6];
			public Dictionary<string, int> maxRatings = new Dictionary<string, int>();
			public Dictionary<string, List<double>> errorRates = Modes.ToDictionary(m => m, m => new List<double>());
		}

		IEnumerable<GameRecord> Finished(string user, string mode = null) {
			return Store.games.Where(g => !g.running && (g.white == user || g.black == user) && (mode == null || g.mode.EndsWith(mode)));
		}

		static string Mode(GameRecord g) { return Modes.First(m => g.mode.EndsWith(m)); }

		Stats StatsOf(User u) {
			var s = new Stats { games = Finished(u.id).ToList(), maxMoney = u.money };
			foreach (var g in s.games) {
				if (g.winner == u.id) { s.wins++; }
				string mover = null; // the last roller: a double is the other side's, a take or pass this one's
				foreach (var line in g.records) {
					var j = JsonNode.Parse(line);
					switch ((string)j["cmd"]) {
					case "dice":
						mover = (string)j["turn"];
						if (mover == u.id) { s.rolls++; s.dice[(int)j["dice"][0] - 1, (int)j["dice"][1] - 1]++; }
						break;
					case "action":
						if ((string)j["action"] == "double" && mover != null && mover != u.id) { s.doubles++; }
						break;
					case "reaction":
						if (mover == u.id) { if ((string)j["action"] == "take") { s.takes++; } else { s.passes++; } }
						break;
					case "game_result":
						var d = j["data"][u.id];
						s.earned += (int)d["end_money"] - (int)d["start_money"];
						s.maxMoney = Math.Max(s.maxMoney, Math.Max((int)d["start_money"], (int)d["end_money"]));
						s.maxRatings[Mode(g)] = Math.Max(s.maxRatings.GetValueOrDefault(Mode(g), u.rating), Math.Max((int)d["start_rating"], (int)d["end_rating"]));
						if (j["total_error_rates"]?[u.id] != null) { s.errorRates[Mode(g)].Add((double)j["total_error_rates"][u.id]); }
						break;
					}
				}
			}
			return s;
		}

		static int Percent(int part, int whole) { return whole == 0 ? 0 : part * 100 / whole; }

		// attack, defense, gamble, brave, speed
		static int[] PlayStyle(Stats s) {
			int n = s.games.Count;
			return new[] { Percent(s.wins, n), Percent(s.passes, s.takes + s.passes), Math.Min(100, Percent(s.doubles, n)),
				Percent(s.takes, s.takes + s.passes), Percent(s.games.Count(g => Mode(g) == "t180:0"), n) };
		}

		void AddMyPageRoutes() {
			routes["app_summary"] = r => {
				var u = Store.ById(r["user_id"]);
				if (u == null) { return null; }
				var s = StatsOf(u);
				var style = PlayStyle(s);
				string[] names = { "Attacker", "Defender", "Gambler", "Brave", "Speedster" };
				var played = Modes.Where(m => s.games.Any(g => Mode(g) == m)).ToList();
				return new {
					name = u.name, greeting_message = u.greeting, titles = new { }, title_icons = new { }, format_bac_ranking = "-",
					performance_rates = Modes.Where(m => s.errorRates[m].Count > 0).ToDictionary(m => m, m => s.errorRates[m].Average()),
					ratings = played.ToDictionary(m => m, m => u.rating), max_ratings = s.maxRatings,
					priced_money = u.money.ToString("N0"), priced_max_money = s.maxMoney.ToString("N0"), format_earned_money = s.earned.ToString("+#,0;-#,0;0"),
					format_games = s.games.Count + " played, " + s.wins + " won", format_level = "Lv. " + (int)u.level, level = u.level,
					play_style = new { attack = style[0], defense = style[1], gamble = style[2], brave = style[3], speed = style[4],
						name = s.games.Count == 0 ? "Unknown" : names[Array.IndexOf(style, style.Max())] },
					no_challenge = u == r.User, follow = r.User != null && r.User.follows.Contains(u.id),
				};
			};
			routes["backgammon/statics/rader_chart"] = r => Bars(r, PlayStyle(StatsOf(Store.ById(r["user_id"]))));
			routes["backgammon/statics/dice"] = r => {
				var s = StatsOf(Store.ById(r["user_id"]));
				return Enumerable.Range(0, 6).Select(i => Enumerable.Range(0, 6).Select(j => s.rolls == 0 ? 0 : Math.Round(s.dice[i, j] * 100.0 / s.rolls, 1)));
			};
			routes["backgammon/statics/dice_info"] = r => {
				var s = StatsOf(Store.ById(r["user_id"]));
				return new { description = s.rolls + " rolls in " + s.games.Count + " games" };
			};
			routes["backgammon/statics/double_info"] = r => {
				var s = StatsOf(Store.ById(r["user_id"]));
				return new { description = "Doubled " + s.doubles + ", took " + s.takes + ", passed " + s.passes + " in " + s.games.Count + " games" };
			};
			routes["backgammon/statics/double_image"] = r => {
				var s = StatsOf(Store.ById(r["user_id"]));
				return Bars(r, new[] { s.doubles, s.takes, s.passes });
			};

			// The cut-ins a user has met in games: an effect record with the effect's image.
			routes["effect_list"] = r => {
				var games = Finished(r["user_id"]).ToList();
				return Store.effects.Select(e => {
					int seen = games.Sum(g => g.records.Count(l => (string)JsonNode.Parse(l)["image_url"] == e.main_image_url));
					return new { possession = seen > 0, e.main_image_url, e.icon_url, e.audio_url, e.title_image_url, e.description,
						user_infos = new[] { new { title = e.title, value = "seen " + seen + " times" } } };
				});
			};
			foreach (var e in Store.effects) {
				foreach (var path in new[] { e.main_image_url, e.icon_url, e.title_image_url }) { routes[path] = r => Png(64, 64, (x, y) => Color(path)); }
			}

			routes["games/users_game.json"] = r => {
				var games = Finished(r["user_id"], r["time_mode"]).OrderByDescending(g => g.start).ToList();
				int page = int.Parse(r["page"]), pages = Math.Max(1, (games.Count + 9) / 10);
				return games.Skip(((page == -1 ? pages : page) - 1) * 10).Take(10).Select(GameCell);
			};

			routes["users_app_modes/setting.json"] = r => {
				if (string.IsNullOrEmpty(r["greeting_message"])) { return new { result = false, errors = new[] { "Greeting message can't be blank" } }; }
				r.User.greeting = r["greeting_message"];
				return new { result = true, errors = new string[0] };
			};

			// Avatars and icon frames: open from a level on; the avatar is drawn in its icon's colour, a frame gives a special background.
			routes["users/available_icon_list"] = r => IconList(Store.icons, r.User, r.User.icon);
			routes["users/available_icon_frame_list"] = r => IconList(Store.icon_frames, r.User, r.User.icon_frame);
			routes["users/update_icon"] = r => new { result = Choose(Store.icons, r.User, r["icon_url"], id => r.User.icon = id) };
			routes["users/update_icon_frame"] = r => new { result = Choose(Store.icon_frames, r.User, r["icon_frame_id"], id => r.User.icon_frame = id) };
			routes["users/available_icon"] = r => Png(64, 64, (x, y) => Color(r["icon_id"]));
			routes["users/available_icon_frame"] = r => Png(64, 64, (x, y) => x < 4 || y < 4 || x > 59 || y > 59 ? Color(r["icon_frame_id"]) : 0xFFFFFF);
			routes["users/icon"] = r => Store.ById(r["user_id"]) is User u ? Png(64, 64, (x, y) => Color(u.icon)) : null;
			routes["users/icon_info"] = r => Store.ById(r["user_id"]) is User u ? new { special_background = u.icon_frame != "none" } : null;

			routes["flag_info"] = r => {
				var answer = new Dictionary<string, object> { ["all_countries"] = Store.countries };
				var country = Store.countries.FirstOrDefault(c => c.alpha3 == r.User.country);
				if (country != null) { answer["user_country"] = new { country.name }; }
				return answer;
			};
			routes["flag"] = r => Png(48, 32, (x, y) => Color(r["iso3166"] ?? r.User.country ?? "none"));
			routes["setting_flag"] = r => {
				bool known = Store.countries.Any(c => c.alpha3 == r["iso3166"]);
				if (known) { r.User.country = r["iso3166"]; }
				return new { result = known };
			};

			routes["use_bonus_code"] = r => {
				var code = Store.bonus_codes.FirstOrDefault(c => c.code == r["code"]);
				if (code == null || r.User.codes.Contains(code.code)) {
					return new { result = false, errors = new[] { code == null ? "Unknown code" : "This code has been entered already" } };
				}
				r.User.codes.Add(code.code);
				r.User.money += code.chips;
				return new { result = true, info = new { message = code.chips.ToString("N0") + " chips added" }, errors = new string[0] };
			};

			// A screenshot to share (FacebookButton's picture): kept, and served at the URL answered.
			routes["screenshots/upload"] = r => {
				Store.screenshots.Add(r.Data);
				return new { url = (string)server.Environment["http_host"] + "/screenshots/show?id=" + (Store.screenshots.Count - 1) };
			};
			routes["screenshots/show"] = r => Store.screenshots[int.Parse(r["id"])];

			// The players of a time mode by rating (highest first) or average error rate (lowest first).
			routes["ranking/ranking"] = r => {
				var players = Store.users.Select(u => new { u, s = StatsOf(u) }).Where(p => p.s.games.Any(g => Mode(g) == r["time_mode"]));
				var ranked = r["category"] == "average_pr"
					? players.Where(p => p.s.errorRates[r["time_mode"]].Count > 0).Select(p => new { p.u, value = p.s.errorRates[r["time_mode"]].Average() }).OrderBy(p => p.value)
					: players.Select(p => new { p.u, value = (double)p.u.rating }).OrderByDescending(p => p.value);
				return ranked.Select((p, i) => new { rank = i + 1, user_id = p.u.id, name = p.u.name, value = p.value.ToString(r["category"] == "average_pr" ? "F3" : "F0") });
			};
		}

		static object IconList(List<Icon> icons, User u, string selected) {
			return icons.Select(i => new { i.id, enabled = u.level >= i.level, selected = i.id == selected });
		}

		static bool Choose(List<Icon> icons, User u, string id, Action<string> set) {
			bool open = icons.Any(i => i.id == id && u.level >= i.level);
			if (open) { set(id); }
			return open;
		}

		// A bar chart of the values over the request's width and height.
		static byte[] Bars(Request r, int[] values) {
			int w = Math.Max(1, int.Parse(r["width"])), h = Math.Max(1, int.Parse(r["height"])), max = Math.Max(1, values.Max());
			return Png(w, h, (x, y) => h - y <= values[x * values.Length / w] * h / max ? 0x3060C0u : 0xFFFFFFu);
		}

		static uint Color(string key) {
			var hash = MD5.HashData(Encoding.UTF8.GetBytes(key));
			return (uint)(hash[0] << 16 | hash[1] << 8 | hash[2]);
		}

		// An RGB PNG of w x h pixels coloured by rgb(x, y) = 0xRRGGBB.
		static byte[] Png(int w, int h, Func<int, int, uint> rgb) {
			var raw = new MemoryStream();
			for (int y = 0; y < h; y++) {
				raw.WriteByte(0);
				for (int x = 0; x < w; x++) { uint c = rgb(x, y); raw.Write(new[] { (byte)(c >> 16), (byte)(c >> 8), (byte)c }); }
			}
			var z = new MemoryStream();
			using (var zlib = new ZLibStream(z, CompressionLevel.Fastest, true)) { raw.WriteTo(zlib); }
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", BigEndian(w).Concat(BigEndian(h)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data) {
			var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body) {
				crc ^= b;
				for (int k = 0; k < 8; k++) { crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1)); }
			}
			s.Write(BigEndian(data.Length));
			s.Write(body);
			s.Write(BigEndian((int)~crc));
		}

		static byte[] BigEndian(int n) { return new[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n }; }
	}
}
