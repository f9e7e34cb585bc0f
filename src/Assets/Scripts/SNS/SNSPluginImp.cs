// An SNS plug-in's platform backend (SDK, iOS, Android or dummy): the SNSPlugin calls plus sign-in.
using System;

public interface SNSPluginImp : SNSPlugin {
	void Login(Action<string> successCallback, Action<string> failureCallback, Action<string> cancelCallback);
}
