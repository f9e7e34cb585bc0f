// Sign-in through an SNSAccountSystemPlugin: Authorize, then Account, then (if several) let the user pick one with an Alert.
using System;
using System.Collections.Generic;

public static class SNSPluginUtility {
	public static void Login(SNSAccountSystemPlugin plugin, Action<string> onSuccess, Action<string> onFailure, Action<string> onCancel) {
		plugin.Authorize(grantedJson => {
			if (!IsTrue(new JSONObject(grantedJson), "granted")) { onFailure(grantedJson); return; }
			plugin.Account(accountJson => {
				List<JSONObject> accounts = Accounts(new JSONObject(accountJson));
				if (accounts.Count == 0) { onFailure(accountJson); return; }
				Action<JSONObject> use = account => { plugin.SetAccountID(account.GetString("id")); onSuccess(account.ToString()); };
				if (accounts.Count == 1) { use(accounts[0]); } else { Pick(accounts, 0, use, () => onCancel("cancel")); }
			});
		});
	}

	static bool IsTrue(JSONObject json, string key) {
		if (json == null || !json.HasField(key)) { return false; }
		JSONObject v = json[key];
		return v.type == JSONObject.Type.BOOL ? v.b : v.str == "true";
	}

	// The accounts with an id, from an array, an "accounts" array or a single account object ({"error":"true"} has none).
	static List<JSONObject> Accounts(JSONObject json) {
		if (json.type == JSONObject.Type.OBJECT && json.HasField("accounts")) { json = json["accounts"]; }
		List<JSONObject> all = json.type == JSONObject.Type.ARRAY ? json.list : new List<JSONObject> { json };
		return all.FindAll(a => a.type == JSONObject.Type.OBJECT && !string.IsNullOrEmpty(a.GetString("id")) && !IsTrue(a, "error"));
	}

	static string Label(JSONObject account) {
		string user = account.GetString("username");
		return string.IsNullOrEmpty(user) ? (account.GetString("name") ?? account.GetString("id")) : "@" + user;
	}

	// An alert has at most three buttons: two accounts fit beside "Cancel"; more are offered one at a time with "Next".
	static void Pick(List<JSONObject> accounts, int from, Action<JSONObject> onPick, Action onCancel) {
		bool paged = accounts.Count > 2;
		List<string> buttons = paged ? new List<string> { Label(accounts[from]), "Next" } : accounts.ConvertAll(Label);
		buttons.Add("Cancel");
		string message = paged ? string.Format("Sign in with this account? ({0}/{1})", from + 1, accounts.Count) : "Choose the account to sign in with.";
		new Alert().Show("Twitter", message, buttons.ToArray(), index => {
			if (index == buttons.Count - 1) { onCancel(); }
			else if (paged && index == 1) { Pick(accounts, (from + 1) % accounts.Count, onPick, onCancel); }
			else { onPick(accounts[paged ? from : index]); }
		});
	}
}
