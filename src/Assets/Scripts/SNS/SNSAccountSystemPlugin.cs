// An SNS backend whose accounts live on the device (iOS's Twitter accounts): ask for access, list the accounts, pick one.
using System;

public interface SNSAccountSystemPlugin {
	// Answers {"granted":"true"} once the user lets the app use the accounts.
	void Authorize(Action<string> json);
	// Answers the account(s): {"id", "username"} objects (one, an array or under "accounts"), or {"error":"true"}.
	void Account(Action<string> json);
	void SetAccountID(string id);
}
