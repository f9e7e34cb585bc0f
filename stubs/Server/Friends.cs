// Stand-in for the web server's friend routes: whom a user follows and who follows them (User.follows),
// following a user, and the name search of the search popups. Users come as {user_id, name, status (the notice state),
// follow (whether the asking user follows them)}.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BackgammonServer {
	public partial class Web {
		void AddFriendRoutes() {
			Func<string, object> failure = reason => new { result = false, errors = new[] { reason } };
			Func<Request, IEnumerable<User>, object> users = (request, list) => request.User == null ? failure("Please sign in.") : new {
				result = true, errors = new string[0],
				users = list.Select(u => new { user_id = u.id, name = u.name, status = u.notice != null ? u.state : "offline", follow = request.User.follows.Contains(u.id) }),
			};
			// user_id, else the asking user
			Func<Request, User> of = request => request["user_id"] == null ? request.User : Store.ById(request["user_id"]);

			routes["users/following"] = request => of(request) == null ? failure("No such user.") : users(request, of(request).follows.Select(Store.ById));
			routes["users/follower"] = request => of(request) == null ? failure("No such user.") : users(request, Store.users.Where(u => u.follows.Contains(of(request).id)));
			routes["name_search"] = request => string.IsNullOrEmpty(request["name"]) ? failure("Please enter a name.")
				: users(request, Store.users.Where(u => u.name.Contains(request["name"], StringComparison.OrdinalIgnoreCase)));
			routes["users/follow"] = request => {
				var user = Store.ById(request["user_id"] ?? string.Empty);
				if (request.User == null || user == null) { return failure("No such user."); }
				if (!request.User.follows.Contains(user.id)) { request.User.follows.Add(user.id); }
				return new { result = true, errors = new string[0] };
			};
		}
	}
}
