// The SNS sign-in plug-ins' common face (Facebook, Twitter) and the user data they hand back.
using System;

public interface SNSPlugin {
	bool IsLogin();
	bool IsAvailable();
	void UserInfo(Action<SNSUserData> userdataCallback, Action<string> errorCallback);
	string GetSNSName();
	bool CanGetAccessToken();
	string GetAccessToken();
	void Logout();
}

public interface SNSUserData {
	string GetSNSName();
	string GetID();
	string GetName();
	string GetIconURL();
}
