// Stand-in for the maker's notice server: "<cmd_id> <command> <args>" text lines on the LineServer
// transport. It keeps who is online and in which state, relays friend challenges and their answers, starts a friend match by
// sending game_start with a new matching id to both players, answers user searches with users_info, and sends what is typed on
// the server program's standard input (Announce): notices, alerts and errors, else telops.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Web;

namespace BackgammonServer {
	public partial class User {
		public string state, system_info; // what the notice client last set
		[JsonIgnore] public Connection notice; // while online
	}

	public partial class Server {
		public Notice Notice;
	}

	public class Notice : IDisposable {
		readonly Store store;
		readonly LineServer server;
		readonly List<Connection> connections = new List<Connection>();
		readonly Dictionary<string, (User from, User to, string mode)> challenges = new Dictionary<string, (User, User, string)>();
		string telop;
		int lastId;

		public Notice(Store store, int port) {
			this.store = store;
			server = new LineServer(port, store, connections.Add, Received, Closed);
		}

		void Received(Connection c, string line) {
			if (line == "hello") {
				c.Send("hello");
				return;
			}
			string[] a = line.Split(' ');
			string id = a[0];
			var me = c.State as User;
			switch (a[1]) {
			case "set_user_id":
				c.State = me = store.ById(a[2]);
				me.notice = c;
				break;
			case "set_system_info":
				me.system_info = string.Join(" ", a.Skip(2));
				break;
			case "set_state":
				me.state = a[2];
				break;
			case "create_id":
				c.Send(id + " create_id " + a[2] + " " + ++lastId);
				break;
			case "challenge": {
				var to = store.ById(a[3]);
				if (to == null || to.notice == null) {
					c.Send(id + " reject_challenge " + a[2] + " " + a[3] + " offline");
					break;
				}
				challenges[a[2]] = (me, to, a[4]);
				string query = "?challenge_id=" + a[2] + "&user_id=" + me.id + "&game_mode_name=" + HttpUtility.UrlEncode(a[4]);
				to.notice.Send(id + " challenge " + a[2] + " " + me.id + " " + me.name + " " + me.rating + " " + a[4] + " " + (a[4] == "bg_t180:0" ? "3min" : "10min")
					+ " " + HttpUtility.UrlEncode("accept_challenge" + query) + " " + HttpUtility.UrlEncode("reject_challenge" + query));
				break;
			}
			case "cancel_challenge":
				if (challenges.Remove(a[2], out var cancelled)) { Send(cancelled.to, id + " cancel_challenge " + a[2] + " " + me.id); }
				break;
			case "reject_challenge":
				if (challenges.Remove(a[2], out var rejected)) { Send(rejected.from, id + " reject_challenge " + a[2] + " " + me.id + " " + a[5]); }
				break;
			case "accept_challenge":
				if (challenges.Remove(a[2], out var accepted)) {
					string matching = "m" + ++lastId;
					Send(accepted.from, id + " game_start " + matching + " " + me.id + " " + accepted.mode);
					c.Send(id + " game_start " + matching + " " + accepted.from.id + " " + accepted.mode);
				}
				break;
			case "search_users":
				c.Send(id + " users_info " + string.Join(" ", Search(me, a).Select(Info)));
				break;
			case "get_telop":
				if (telop != null) { c.Send(id + " telop " + HttpUtility.UrlEncode(telop)); }
				break;
			}
		}

		// search_users ids <id> <id> ... [options without_me] | name <escaped name or *> [options without_me] | id <escaped id>
		IEnumerable<User> Search(User me, string[] a) {
			if (a[2] == "ids") { return a.Skip(3).Select(store.ById).Where(u => u != null && !(u == me && a.Contains("without_me"))); }
			string key = HttpUtility.UrlDecode(a[3]);
			if (a[2] == "id") { return store.users.Where(u => u.id == key); }
			return store.users.Where(u => (key == "*" || u.name.Contains(key, StringComparison.OrdinalIgnoreCase)) && !(u == me && a.Contains("without_me")));
		}

		string Info(User u) {
			string state = u.notice != null ? u.state : "offline";
			string game = store.games.LastOrDefault(g => g.running && (g.white == u.id || g.black == u.id))?.id;
			return HttpUtility.UrlEncode(JsonSerializer.Serialize(new { user_id = u.id, state, last_game_id = game }));
		}

		static void Send(User u, string line) {
			if (u.notice != null) { u.notice.Send(line); }
		}

		void Closed(Connection c) {
			connections.Remove(c);
			var u = c.State as User;
			if (u != null && u.notice == c) { u.notice = null; }
		}

		// A telop to everyone connected; get_telop answers the last one.
		public void Telop(string text) {
			lock (store) {
				telop = text;
				foreach (var c in connections) { c.Send("telop telop " + HttpUtility.UrlEncode(text)); }
			}
		}

		// A line typed on the server: "show_notice", "hide_notice", "error" or "alert", then key=value pairs split by "|", is that
		// command to everyone connected (show_notice and hide_notice name their notice with id=); any other line is a telop.
		public void Announce(string line) {
			string command = line.Split(' ')[0];
			var pairs = line.Substring(command.Length).Split('|').Where(p => p.Contains('=')).Select(p => p.Split('=', 2)).ToDictionary(p => p[0].Trim(), p => p[1].Trim());
			string id = HttpUtility.UrlEncode(pairs.GetValueOrDefault("id"));
			string args = command == "hide_notice" ? id
				: command == "show_notice" ? id + string.Concat(pairs.Where(p => p.Key != "id").Select(p => " " + HttpUtility.UrlEncode(p.Key) + " " + HttpUtility.UrlEncode(p.Value)))
				: command == "error" || command == "alert" ? HttpUtility.UrlEncode(JsonSerializer.Serialize(pairs)) : null;
			if (args == null) {
				Telop(line);
				return;
			}
			lock (store) {
				foreach (var c in connections) { c.Send(command + " " + command + " " + args); }
			}
		}

		public void Dispose() {
			server.Dispose();
			lock (store) {
				foreach (var c in connections.ToArray()) { c.Close(); }
			}
		}
	}
}
