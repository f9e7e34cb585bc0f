/*
 * Implements a line-based text protocol for notice, challenge and user-search traffic over the
 * inherited GameTCPIP connection. Each outgoing command is prefixed with a random 12-character id,
 * and the id is returned so the caller can match it against the first token of a reply. Incoming
 * lines are parsed by the static DidReceiveLineToDelegate, which splits on spaces and routes each
 * command name to one method of a NoticeGameTCPIPDelegate. URL escaping is used on both sides for
 * free-text fields such as names, telops and JSON payloads, so they can hold no raw spaces.
 */
using System;
using System.Text;
using System.Collections.Generic;

public class NoticeGameTCPIP : GameTCPIP
{
	/// <summary>
	/// Alphabet for nonces: 26 lowercase, 26 uppercase and 10 digits, 62 characters in all.
	/// </summary>
	private static string validChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
	/// <summary>
	/// One shared generator for every instance, so nonces created in quick succession are not
	/// produced from the same seed.
	/// </summary>
	private static System.Random random = new System.Random();

	public override void Initialize(string host, int port)
	{
		// Runs before the base initialization, so anything it prepares exists before the
		// connection is set up.
		WebServerEnvironment.App.EnvironmentJSONObject ();
		base.Initialize(host, port);
		// Assigned after base.Initialize, so this value overrides anything the base call assigned.
		ReconnectLimit = 0;
	}

	public static string GenerateNonce()
	{
		return GenerateNonce (12);
	}

	/// <summary>
	/// Each character is drawn independently; Next(0, 62) yields 0..61, so every index is valid. A
	/// length of zero or less skips the loop and returns an empty string.
	/// </summary>
	public static string GenerateNonce(int length)
	{
		StringBuilder builder = new StringBuilder();
		for (int i = 0; i < length; i++)
		{
			builder.Append (validChars [random.Next (0, validChars.Length)]);
		}
		return builder.ToString();
	}

	private string SendWithCmdID(string line)
	{
		string cmd_id = GenerateNonce ();
		return SendWithCmdID(cmd_id, line);
	}

	private string SendWithCmdID(string cmd_id, string line)
	{
		// The wire format is "<cmd_id> <command> <args...>", which matches the parser's reading of
		// arr[0] as the id and arr[1] as the name.
		Send (string.Format ("{0} {1}", cmd_id, line), true);
		return cmd_id;
	}

	public string SendCreateID (string type)
	{
		return SendWithCmdID (string.Format ("create_id {0}", type));
	}

	public string SendChallenge(string challenge_id, string user_id, string game_mode_name)
	{
		return SendWithCmdID (string.Format ("challenge {0} {1} {2}", challenge_id, user_id, game_mode_name));
	}

	public string SendCancelChallenge(string challenge_id, string user_id)
	{
		return SendWithCmdID (string.Format ("cancel_challenge {0} {1}", challenge_id, user_id));
	}

	public string SendAcceptChallenge(string challenge_id, string user_id, string game_mode_name)
	{
		return SendWithCmdID (string.Format ("accept_challenge {0} {1} {2}", challenge_id, user_id, game_mode_name));
	}

	public string SendRejectChallenge(string challenge_id, string user_id, string game_mode_name, string reason)
	{
		return SendWithCmdID (string.Format ("reject_challenge {0} {1} {2} {3}", challenge_id, user_id, game_mode_name, reason));
	}

	public void SendState(string state)
	{
		SendWithCmdID (string.Format ("set_state {0}", state));
	}

	public void SendMyData()
	{
		// Sends two separate commands, each with its own id; neither id is returned, so their
		// replies cannot be matched by the caller.
		SendWithCmdID (string.Format ("set_user_id {0}", LoginInfo.Instance.id));
		SendWithCmdID (string.Format ("set_system_info {0} {1} {2}", WebServerEnvironment.App.BundleVersion(), WebServerEnvironment.App.Platform(), "backgammon"));
	}

	public string SendSearchByUserIDs (string[] user_ids, bool without_me = false)
	{
		string ids = string.Empty;
		foreach (string id in user_ids) {
			// Every id is followed by a space, so ["a","b"] with without_me gives "search_users
			// ids a b options without_me".
			ids += id + " ";
		}
		if (without_me) {
			ids += "options without_me";
		}
		return SendWithCmdID(string.Format ("search_users ids {0}", ids));
	}

	public string SendSearchByName(string user_name, bool without_me = false)
	{
		// An empty or null name becomes the "*" pattern. The name is URL-escaped so that spaces in
		// it cannot split the command.
		string name = string.IsNullOrEmpty(user_name) ? "*" : user_name;
		if (without_me) {
			return SendWithCmdID(string.Format ("search_users name {0} options without_me", UnityEngine.WWW.EscapeURL(name)));
		} else {
			return SendWithCmdID(string.Format ("search_users name {0}", UnityEngine.WWW.EscapeURL(name)));
		}
	}

	public string SendGetUserInfo(string user_name)
	{
		return SendWithCmdID(string.Format ("search_users id {0}", UnityEngine.WWW.EscapeURL(user_name)));
	}

	public void SendGetTelop()
	{
		SendWithCmdID ("get_telop");
	}

	/// <summary>
	/// The line "hello" is ignored, as is any line with fewer than two tokens. Unknown command
	/// names match no case, so no delegate method is called.
	/// </summary>
	public static void DidReceiveLineToDelegate(NoticeGameTCPIPDelegate d, string line)
	{
		if (line == "hello") {
		} else {
			string[] arr = line.Split (' ');
			if (arr.Length < 2) {
				return;
			}
			string cmd_id = arr [0];
			string cmd_name = arr [1];
			string[] cmd_args = BackgammonJSONObject.SubArray (arr, 2, arr.Length - 2);
			switch (cmd_name) {
			case "create_id":
				if (cmd_args.Length < 2) {
					break;
				}
				d.RecvCreateID (cmd_id, cmd_args [0], cmd_args [1]);
				break;
			case "telop":
				if (cmd_args.Length < 1) {
					break;
				}
				d.RecvTelop (cmd_id, UnityEngine.WWW.UnEscapeURL (cmd_args [0]));
				break;
			case "users_info":
				List<JSONObject> user_info = new List<JSONObject>();
				for (int i = 0; i < cmd_args.Length; i++) {
					// Splitting on single spaces yields empty tokens for doubled or trailing
					// spaces; these are skipped rather than parsed as JSON.
					if(string.IsNullOrEmpty(cmd_args[i])){
						continue;
					}
					user_info.Add(new JSONObject(UnityEngine.WWW.UnEscapeURL(cmd_args [i])));
				}
				d.RecvUserInfos(cmd_id, user_info);
				break;
			case "challenge":
				int challenge_value;
				// Needs eight arguments and an integer fourth one; otherwise the whole challenge
				// is dropped. Only the last two arguments are unescaped.
				if (cmd_args.Length < 8 || !int.TryParse(cmd_args[3], out challenge_value)) {
					break;
				}
				d.RecvChallenge(cmd_id, cmd_args[0], cmd_args[1], cmd_args[2], challenge_value, cmd_args[4], cmd_args[5], UnityEngine.WWW.UnEscapeURL(cmd_args[6]), UnityEngine.WWW.UnEscapeURL(cmd_args[7]));
				break;
			case "cancel_challenge":
				if (cmd_args.Length < 2) {
					break;
				}
				d.RecvCancelChallenge(cmd_id, cmd_args[0], cmd_args[1]);
				break;
			case "reject_challenge":
				if (cmd_args.Length < 2) {
					break;
				}
				// A third argument is optional; without it the reason passed on is "reject".
				string reason = cmd_args.Length > 2 ? cmd_args[2] : "reject";
				d.RecvRejectChallenge(cmd_id, cmd_args[0], cmd_args[1], reason);
				break;
			case "game_start":
				if (cmd_args.Length < 3) {
					break;
				}
				d.RecvGameStart(cmd_id, cmd_args[0], cmd_args[1], cmd_args[2]);
				break;
			case "show_notice":
				if (cmd_args.Length < 1) {
					break;
				}
				string message = string.Empty;
				string icon = string.Empty;
				string action = string.Empty;
				bool auto_hide = false;
				// Argument 0 is the notice id; the rest are key/value pairs read two at a time
				// from index 1. With ["n1","message","Hi","auto_hide","true"], i=1 sets message to
				// "Hi", i=3 sets auto_hide, and i=5 stops. A trailing key without a value is
				// dropped.
				for(int i = 1; i + 1 < cmd_args.Length; i+=2){
					string key = UnityEngine.WWW.UnEscapeURL(cmd_args[i]);
					string value = UnityEngine.WWW.UnEscapeURL(cmd_args[i+1]);
					switch(key){
					case "message":
						message = value;
						break;
					case "action":
						action = value;
						break;
					case "image_url":
						// image_url and avatar_id both write icon, so whichever appears later in
						// the line wins.
						icon = value;
						break;
					case "auto_hide":
						auto_hide = value == "true";
						break;
					case "avatar_id":
						icon = WebServerEnvironment.API.UserIcon(value);
						break;
					}
				}
				d.RecvShowNotice(cmd_id, cmd_args[0], message, icon, action, auto_hide);
				break;
			case "hide_notice":
				if (cmd_args.Length < 1) {
					break;
				}
				d.RecvHideNotice(cmd_id, cmd_args[0]);
				break;
			case "error":
				if (cmd_args.Length < 1) {
					break;
				}
				// The argument is an escaped JSON object, and only its "reason" string reaches the
				// delegate.
				d.RecvError(cmd_id, new JSONObject(UnityEngine.WWW.UnEscapeURL (cmd_args [0]))["reason"].str);
				break;
			case "alert":
				if (cmd_args.Length < 1) {
					break;
				}
				d.RecvAlert(cmd_id, new JSONObject(UnityEngine.WWW.UnEscapeURL (cmd_args [0])));
				break;
			}
		}
	}

	#region implemented abstract members of GameTCPIP

	protected override int ReconnectID (string s)
	{
		return -1;
	}

	protected override string ConvertRawToSend (string s, int count)
	{
		return s;
	}

	#endregion
}
