// Stand-in for the maker's three servers (web, game, notice) in one program with one in-memory store, seeded from data.json.
// It listens on 127.0.0.1 at the ports src/Assets/Resources/current_environment.txt names (or the file given with --env).
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;

namespace BackgammonServer {
	public partial class Server : IDisposable {
		public readonly Store Store;
		public readonly JsonObject Environment;
		Web web;
		Game game;

		Server(string environmentFile) {
			Environment = JsonNode.Parse(File.ReadAllText(environmentFile)).AsObject();
			Store = Store.Load(Path.Combine(AppContext.BaseDirectory, "data.json"));
		}

		// Starts every part on the environment's ports; Dispose stops them.
		public static Server Start(string environmentFile = null) {
			var server = new Server(environmentFile ?? DefaultEnvironmentFile());
			server.web = new Web(server, new Uri((string)server.Environment["http_host"]).Port);
			server.Notice = new Notice(server.Store, (int)server.Environment["tcpip_notice_port"]);
			server.game = new Game(server, (int)server.Environment["tcpip_port"]);
			return server;
		}

		public void Dispose() {
			web.Dispose();
			Notice.Dispose();
			game.Dispose();
		}

		// current_environment.txt of the game beside this folder: stubs/Server -> src/Assets/Resources.
		public static string DefaultEnvironmentFile() {
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent) {
				string file = Path.Combine(dir.FullName, "src", "Assets", "Resources", "current_environment.txt");
				if (File.Exists(file)) { return file; }
			}
			throw new FileNotFoundException("current_environment.txt not found above " + AppContext.BaseDirectory);
		}

		public static int Main(string[] args) {
			string env = args.Length == 2 && args[0] == "--env" ? args[1] : null;
			using (var server = Start(env)) {
				Console.WriteLine("BackgammonAce server stand-in: web " + server.Environment["http_host"] + ", game port " + server.Environment["tcpip_port"] + ", notice port " + server.Environment["tcpip_notice_port"]);
				string line;
				while ((line = Console.ReadLine()) != null) { server.Notice.Announce(line); } // each line typed goes to every notice client (Notice.Announce)
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}
	}
}
