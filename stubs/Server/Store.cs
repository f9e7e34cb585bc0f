// The server stand-in's one in-memory store: users and their sessions, seeded from data.json. Each part of the server adds
// what it keeps with partial classes. Every handler runs under a lock on the store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BackgammonServer {
	public partial class User {
		public string id, name, password, uuid, session;
		public int money = 10000, rating = 1500;
		public double level = 1;
		public List<string> follows = new List<string>(); // ids this user follows
	}

	// A game of the game server, running or finished: its messages in order, as watchers and replays receive them.
	public partial class GameRecord {
		public string id, mode, white, black, winner;
		public bool running = true;
		public DateTime start = DateTime.UtcNow;
		public List<string> records = new List<string>();
	}

	public partial class Store {
		public string private_key;
		public List<User> users = new List<User>();
		public List<GameRecord> games = new List<GameRecord>();
		int nextId;

		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static Store Load(string file) {
			var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(file), options);
			store.nextId = store.users.Select(u => int.Parse(u.id)).DefaultIfEmpty(0).Max() + 1;
			return store;
		}

		public User ById(string id) { return users.FirstOrDefault(u => u.id == id); }
		public User BySession(string session) { return string.IsNullOrEmpty(session) ? null : users.FirstOrDefault(u => u.session == session); }
		public User ByName(string name) { return users.FirstOrDefault(u => u.name == name); }

		public User AddUser(string name, string password, string uuid) {
			var user = new User { id = (nextId++).ToString(), name = name, password = password, uuid = uuid };
			users.Add(user);
			return user;
		}

		// A new session for each sign-in.
		public string NewSession(User user) {
			return user.session = Guid.NewGuid().ToString("N");
		}
	}
}
