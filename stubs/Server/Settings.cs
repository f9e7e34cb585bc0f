// The web server's settings and shop part: the account's e-mail and password (users/config, users/login_config), whether it
// may log out (users/can_logout: only with an e-mail and password to sign in with again), the logout (users/logout ends the
// session) and the products on sale by type.
using System.Collections.Generic;
using System.Linq;

namespace BackgammonServer {
	public class Product {
		public string product_id, title, type;
	}

	public partial class Store {
		public List<Product> products = new List<Product>();
	}

	public partial class Web {
		void AddSettingsRoutes() {
			routes["users/config"] = request => {
				var config = new Dictionary<string, object>();
				if (request.User?.email != null) { config["email"] = request.User.email; }
				if (request.User != null) { config["default_password"] = request.User.email == null; }
				return config;
			};
			routes["users/login_config"] = request => {
				string email = request["email"] ?? "", password = request.Form["password"] ?? "";
				string reason = request.User == null ? "Please sign in again."
					: !email.Contains("@") ? "Enter a valid e-mail address."
					: password.Length == 0 ? "Enter a password."
					: Store.users.Any(u => u != request.User && u.email == email) ? "This e-mail address is already in use."
					: null;
				if (reason == null) {
					request.User.email = email;
					request.User.password = password;
				}
				return new { result = reason == null, reason = reason ?? "" };
			};
			routes["users/can_logout"] = request => {
				bool can = request.User?.email != null;
				return new { result = can, reason = can ? "" : "Register an e-mail address and a password first: you will need them to sign in again." };
			};
			routes["users/logout"] = request => {
				if (request.User == null) { return new { result = false, reason = "Please sign in again." }; }
				request.User.session = null; // the session ends
				return new { result = true, reason = "" };
			};
			// The app asks for the iOS list on any platform other than Android and iPhone.
			routes["api/available_android_product_infos"] = routes["api/available_ios_product_infos"] =
				request => Store.products.Where(p => p.type == request["type"]).ToList();
		}
	}
}
