// The web server's accounts: the sign-up page the game opens (plain HTML naming the unity: links it offers), sign-up or
// sign-in by device (uuid) or by Facebook/Twitter account, and sign-in by e-mail and password. Each sign-in is a new session.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace BackgammonServer {
	public partial class User {
		public string email;
		public Dictionary<string, string> sns = new Dictionary<string, string>(); // sns_name -> the account's id there
	}

	public partial class Web {
		void AddAccountRoutes() {
			routes["signup"] = SignupPage;
			routes["users/simple_create.json"] = request => SignUp(request.Body, null);
			routes["users/simple_create_with_sns.json"] = request => SignUp(request.Body, request.Body["sns"][0]);
			routes["users/try_login_with_email_and_password.json"] = request => {
				var user = Store.users.FirstOrDefault(u => u.email != null && u.email == request["email"] && u.password == request.Form["password"]);
				if (user == null) { return new { result = false, reason = "wrong e-mail or password" }; }
				return new { result = true, id = user.id, password = user.password, session_id = Store.NewSession(user) };
			};
		}

		// Page.Signup(): the links for this device's uuid, with a new password for a new account.
		object SignupPage(Request request) {
			string host = (string)server.Environment["https_host"], uuid = request["uuid"] ?? "";
			string device = "&uuid=" + Uri.EscapeDataString(uuid) + "&password=" + Guid.NewGuid().ToString("N").Substring(0, 12);
			var known = Store.users.FirstOrDefault(u => u.uuid == uuid);
			return "<html><head><title>BackgammonAce: sign up</title></head><body>\n<h1>BackgammonAce</h1>\n"
				+ (known == null ? "" : "<p>This device is signed up as " + known.name + ": each link below signs it in.</p>\n")
				+ "<p>Choose a name (in place of NAME): <a href=\"unity:simple_signin?callback_url=" + Uri.EscapeDataString(host + "/users/simple_create.json") + "&name=NAME" + device + "\">start</a></p>\n"
				+ "<p><a href=\"unity:facebook_signin?callback_url=" + Uri.EscapeDataString(host + "/users/simple_create_with_sns.json") + device + "\">Sign up with Facebook</a></p>\n"
				+ "<p><a href=\"unity:twitter_signin?callback_url=" + Uri.EscapeDataString(host + "/users/simple_create_with_sns.json") + device + "\">Sign up with Twitter</a></p>\n"
				+ "<p>Signed up with an e-mail address: a POST of password=PASSWORD to " + host + "/users/try_login_with_email_and_password.json?email=EMAIL answers the account, then "
				+ "<a href=\"unity:signup_success?id=ID&password=PASSWORD&create_user=false&session_id=SESSION_ID\">sign in</a></p>\n</body></html>\n";
		}

		// The account of this SNS id or this device signs in (already_signup); else a free, non-empty name makes a new user.
		object SignUp(JsonNode body, JsonNode sns) {
			string name = (string)body["name"] ?? "", uuid = (string)body["uuid"], snsName = (string)sns?["sns_name"], snsId = (string)sns?["id"];
			var user = Store.users.FirstOrDefault(u => sns != null && u.sns.GetValueOrDefault(snsName) == snsId) ?? Store.users.FirstOrDefault(u => u.uuid == uuid);
			if (user == null && (name.Length == 0 || Store.ByName(name) != null)) {
				string stem = name.Length == 0 ? "Player" : name;
				var names = Enumerable.Range(1, 100).Select(i => stem + i).Where(n => Store.ByName(n) == null).Take(3);
				return new { result = false, reason = name.Length == 0 ? "no name" : name + " is taken", reinput_name = true, suggested_names = names, sns = sns != null };
			}
			bool create = user == null;
			user = user ?? Store.AddUser(name, (string)body["password"], uuid);
			if (sns != null) { user.sns[snsName] = snsId; }
			string query = Uri.EscapeDataString("session_id=" + Store.NewSession(user));
			if (create) { return new { result = true, id = user.id, password = user.password, create_user = true, query }; }
			return new { result = false, reason = "already_signup", id = user.id, password = user.password, query };
		}
	}
}
