// What the notice server's lines turn into (NoticeGameTCPIP.DidReceiveLineToDelegate calls, NoticeManager takes them).
using System.Collections.Generic;

/// <summary>
/// Declares one receiver for each kind of notice-server message, and each receiver gets the
/// command's id first. The arguments arrive already parsed, as strings, ints, a bool, JSON objects
/// or a list. They cover ids, captions, user lists, the challenge lifecycle, a game start, notices
/// to show or hide, and errors and alerts.
/// </summary>
public interface NoticeGameTCPIPDelegate {
	void RecvCreateID(string cmdId, string type, string createdId);
	void RecvTelop(string cmdId, string telop);
	void RecvUserInfos(string cmdId, List<JSONObject> userInfos);
	/// <summary>
	/// Besides the challenger's details, a challenge carries the accept and reject actions as
	/// strings.
	/// </summary>
	void RecvChallenge(string cmdId, string challengeId, string userId, string name, int rating, string gameModeName, string gameModeDisplayName, string acceptAction, string rejectAction);
	void RecvCancelChallenge(string cmdId, string challengeId, string userId);
	void RecvRejectChallenge(string cmdId, string challengeId, string userId, string reason);
	void RecvGameStart(string cmdId, string matchingId, string userId, string gameModeName);
	void RecvShowNotice(string cmdId, string noticeId, string message, string imageUrl, string action, bool autoHide);
	void RecvHideNotice(string cmdId, string noticeId);
	void RecvError(string cmdId, string reason);
	void RecvAlert(string cmdId, JSONObject json);
}
