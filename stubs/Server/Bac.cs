// The web server's pages for the BAC tournaments (the title's BAC, my page's BAC history and ranking) and the debug page: plain
// HTML computed from the store's tournaments (each with its date and every entrant's place and points) and users.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace BackgammonServer {
	public class Tournament {
		public string name;
		public DateTime date;
		public List<Entrant> entrants = new List<Entrant>();
	}

	public class Entrant {
		public string user_id;
		public int place, points;
	}

	public partial class Store {
		public List<Tournament> tournaments = new List<Tournament>();
	}

	public partial class Web {
		void AddBacRoutes() {
			routes["event/tours/schedule"] = r => Page("BAC schedule", Store.tournaments.OrderBy(t => t.date).Select(t => t.date.ToString("yyyy/MM/dd") + " " + t.name + ": " + t.entrants.Count + " entrants"));
			// user_id's results, else the signed-in user's
			routes["event/tours/history"] = r => (r["user_id"] == null ? r.User : Store.ById(r["user_id"])) is User u ? Page(u.name + "'s BAC history",
				Store.tournaments.SelectMany(t => t.entrants.Where(e => e.user_id == u.id).Select(e => t.date.ToString("yyyy/MM/dd") + " " + t.name + ": place " + e.place + ", " + e.points + " points"))) : null;
			routes["event/tours/ranking"] = r => Page("BAC ranking", Store.tournaments.SelectMany(t => t.entrants).GroupBy(e => e.user_id)
				.Select(g => new { name = Store.ById(g.Key).name, points = g.Sum(e => e.points) }).OrderByDescending(p => p.points).Select((p, i) => (i + 1) + ". " + p.name + ": " + p.points + " points"));
			routes["debug/index"] = r => Store.ById(r["id"]) is User u ? Page("Debug", new[] { "id " + u.id, "name " + u.name, "uuid " + u.uuid, "session " + u.session,
				"e-mail " + u.email, "money " + u.money, "rating " + u.rating, "level " + u.level, "platform " + r["platform"] }) : null;
		}

		static string Page(string title, IEnumerable<string> lines) {
			return "<html><body><h1>" + WebUtility.HtmlEncode(title) + "</h1>" + string.Concat(lines.Select(l => "<p>" + WebUtility.HtmlEncode(l) + "</p>")) + "<a href=\"unity:back\">Back</a></body></html>";
		}
	}
}
