// Stands in for Stan's Assets "Android Native Plugin" (older API): Google Play Games. Nobody ever connects here, so every attempt fails.
using System.Collections.Generic;
using UnityEngine;

public enum GPConnectionState { STATE_UNCONFIGURED = 0, STATE_DISCONNECTED = 1, STATE_CONNECTING = 2, STATE_CONNECTED = 3 }
public enum GPCollectionType { COLLECTION_PUBLIC = 0 }
public enum GPBoardTimeSpan { TIME_SPAN_ALL_TIME = 2 }

public class GooglePlayResult {
	public readonly bool isSuccess;
	public readonly string message;
	public string achievementId = string.Empty;
	public GooglePlayResult(bool isSuccess, string message) { this.isSuccess = isSuccess; this.message = message; }
}

public class GooglePlayConnection : Singletone<GooglePlayConnection> {
	public const string PLAYER_CONNECTED = "player_connected";
	public const string PLAYER_DISCONNECTED = "player_disconnected";
	static GPConnectionState _state = GPConnectionState.STATE_UNCONFIGURED;
	public static GPConnectionState state { get { return _state; } }

	public void start(int clientsToUse) { if (_state == GPConnectionState.STATE_UNCONFIGURED) { _state = GPConnectionState.STATE_DISCONNECTED; } }
	// Sign-in never succeeds here: the attempt ends disconnected.
	public void connect() {
		if (_state == GPConnectionState.STATE_CONNECTED || _state == GPConnectionState.STATE_CONNECTING) { return; }
		_state = GPConnectionState.STATE_CONNECTING;
		Loop.Post(() => { _state = GPConnectionState.STATE_DISCONNECTED; if (this) { dispatch(PLAYER_DISCONNECTED); } });
	}
	public void disconnect() {
		if (_state != GPConnectionState.STATE_CONNECTED) { return; }
		_state = GPConnectionState.STATE_DISCONNECTED;
		dispatch(PLAYER_DISCONNECTED);
	}
}

public class GooglePlayerTemplate {
	public readonly string id;
	public readonly string name;
	public GooglePlayerTemplate(string id, string name) { this.id = id; this.name = name; }
}
public class GPAchievement { }
public class GPScore { }
public class GPLeaderBoard {
	/// <summary>
	/// Always null here, while the plug-in's board gives the score it loaded for that collection
	/// and time span.
	/// </summary>
	public GPScore GetScore(GPCollectionType collection, GPBoardTimeSpan timeSpan) { return null; }
}

public class GooglePlayManager : Singletone<GooglePlayManager> {
	public const string ACHIEVEMENT_UPDATED = "achievement_updated";
	public const string PLAYER_LOADED = "player_loaded";
	public const string SCORE_SUBMITED = "score_submited";
	public const string ACHIEVEMENTS_LOADED = "achievements_loaded";
	public const string LEADERBOARDS_LOADED = "leaderboards_loaded";
	const string NotConnected = "not connected to Google Play";

	// Filled only by a connected player, so here the player stays null and the lists empty.
	public GooglePlayerTemplate player { get; private set; }
	public readonly Dictionary<string, GPAchievement> achievements = new Dictionary<string, GPAchievement>();
	readonly Dictionary<string, GPLeaderBoard> leaderBoards = new Dictionary<string, GPLeaderBoard>();
	public GPLeaderBoard GetLeaderBoard(string leaderboardId) { GPLeaderBoard board; return leaderBoards.TryGetValue(leaderboardId, out board) ? board : null; }

	public void loadPlayer() { dispatchLater(PLAYER_LOADED, new GooglePlayResult(false, NotConnected)); }
	public void showAchivmentsUI() { Debug.Log("GooglePlayManager.showAchivmentsUI: " + NotConnected); }
	public void showLeaderBoardsUI() { Debug.Log("GooglePlayManager.showLeaderBoardsUI: " + NotConnected); }
}
