/*
 * Passes Google Play Games connection and player events to callbacks that receive the signed-in
 * player's id and name as a JSON string. Start subscribes to connection and manager events, loads
 * the player at once if already connected, and starts the connection helper; OnDestroy
 * unsubscribes. UserInfo queues a callback, then either answers from the cached id and name or
 * connects. A connection triggers loadPlayer, and OnPlayerInfoLoaded then answers every queued
 * callback. The other handlers show their results as native Android messages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Facebook.MiniJSON;
using VelteVia;


public class GPGSPlugin : SingletonMonoBehaviour<GPGSPlugin> {

	private const string LEADERBOARD_NAME = "leaderboard_easy";
	private const string LEADERBOARD_ID = "REPLACE_WITH_YOUR_ID";
	private string playerLabel = "Player disconnected";

	public int score = 100;

	private string id = string.Empty;
	private string sns_name = string.Empty;
	/// <summary>
	/// Filled by UserInfo and emptied by UserInfoCallback; because it is a stack, waiting callbacks
	/// run newest first.
	/// </summary>
	public Stack<Action<string>> userInfoCallbacks = new Stack<Action<string>>();


	public string GetNameFromJson(JSONObject json) {
		return json["name"].str;
	}

	public string GetIDFromJson(JSONObject json) {
		return json["id"].str;
	}

	public string GetIconURLFromJson(JSONObject json) {
		return string.Empty;
	}

	public string GetSNSName() {
		return "google_plus";
	}
	
	void Start() {
		Singletone<GooglePlayConnection>.instance.addEventListener(GooglePlayConnection.PLAYER_CONNECTED, OnPlayerConnected);
		Singletone<GooglePlayConnection>.instance.addEventListener(GooglePlayConnection.PLAYER_DISCONNECTED, OnPlayerDisconnected);

		Singletone<GooglePlayManager>.instance.addEventListener(GooglePlayManager.ACHIEVEMENT_UPDATED, OnAchivmentUpdated);
		Singletone<GooglePlayManager>.instance.addEventListener(GooglePlayManager.PLAYER_LOADED, OnPlayerInfoLoaded);
		Singletone<GooglePlayManager>.instance.addEventListener(GooglePlayManager.SCORE_SUBMITED, OnScoreSubmited);
		
		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) {
			OnPlayerConnected();
		}
		
		Singletone<GooglePlayConnection>.instance.start(5);

	}

	//callback: success or not
	public void Authorize(Action<string> callback) {
		// Always reports a grant without contacting the service.
		callback("{\"granted\":\"true\"}");
	}

	public void SetAccountID(string id) {
	}
	public void Account(Action<string> callback) {
		UserInfo(callback);
	}

	public void UserInfo(Action<string> callback) {
		userInfoCallbacks.Push(callback);
		// When connected, answers from the id and name cached by the last successful player load,
		// which are still empty if no load has finished.
		if (IsConnected()) {
			UserInfoCallback(id, sns_name, true);
		}else {
			// When not connected, the answer waits for the chain of connect, player load and
			// OnPlayerInfoLoaded.
			Connect();
		}
	}

	public bool IsAvailable() {
		return true;
	}

	bool IsConnected() {
		return (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED);
	}

	void Connect() {
		if (!IsConnected()) {
			Singletone<GooglePlayConnection>.instance.connect();
		}
	}
	void Disconnect() {
		if (IsConnected()) {
			Singletone<GooglePlayConnection>.instance.disconnect();
		}
	}

	void UserInfoCallback( string _id, string _sns_name, bool success) {
		string json;
		if (success) {
			id = _id;
			sns_name = _sns_name;
			// Backslashes and quotes in the name are escaped before it is inserted, while the id
			// is inserted as it is; e.g. id 7 and name Al"x give {"id":"7","name":"Al\"x"}.
			json = "{\"id\":\"" + id + "\",\"name\":\"" + sns_name.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
		}else {
			// On failure every waiting callback gets an error object, and the cached id and name
			// stay unchanged.
			json = "{\"error\":\"true\"}";
		}
		while (userInfoCallbacks.Count > 0) {
			userInfoCallbacks.Pop()(json);
		}
	}

	// UI methods
	void ShowAchivmentsUI() {
		Singletone<GooglePlayManager>.instance.showAchivmentsUI();
	}
	
	void ShowLeaderBoardsUI() {
		Singletone<GooglePlayManager>.instance.showLeaderBoardsUI();
	}
	
	
	private void OnAchivmentsLoaded(CEvent e)	{
		// The handler unregisters itself first, so it runs once per registration.
		Singletone<GooglePlayManager>.instance.removeEventListener(GooglePlayManager.ACHIEVEMENTS_LOADED, OnAchivmentsLoaded);
		
		GooglePlayResult result = e.data as GooglePlayResult;
		if(result.isSuccess) {
			AndroidNative.showMessage("OnAchivmentsLoaded", "Total Achivments: " + Singletone<GooglePlayManager>.instance.achievements.Count.ToString());
		} else {
			AndroidNative.showMessage("OnAchivmentsLoaded error: ", result.message);
		}
	}
	
	private void OnAchivmentUpdated(CEvent e)	{
		GooglePlayResult result = e.data as GooglePlayResult;
		AndroidNative.showMessage("OnAchivmentUpdated ", "Id: " + result.achievementId + "\n status: " +  result.message);
	}
	
	private void OnLeaderBoardsLoaded(CEvent e)	{
		Singletone<GooglePlayManager>.instance.removeEventListener(GooglePlayManager.LEADERBOARDS_LOADED, OnLeaderBoardsLoaded);
		
		GooglePlayResult result = e.data as GooglePlayResult;
		// Shows the all-time public score of the configured leaderboard, or shows a notice and
		// returns early if that board is not in the list.
		if(result.isSuccess) {
			
			//lets check that we have our leader board loaded
			if(Singletone<GooglePlayManager>.instance.GetLeaderBoard(LEADERBOARD_ID ) == null) {
				AndroidNative.showMessage("Leader boards loaded", "REPLACE_WITH_YOUR_ID not found in leader boards list");
				return;
			}
			
			string message = Singletone<GooglePlayManager>.instance.GetLeaderBoard(LEADERBOARD_ID).GetScore(GPCollectionType.COLLECTION_PUBLIC, GPBoardTimeSpan.TIME_SPAN_ALL_TIME).ToString();
			AndroidNative.showMessage("leaderboard_easy  score",  message);
		} else {
			AndroidNative.showMessage("OnLeaderBoardsLoaded error: ", result.message);
		}
	}
	
	private void OnScoreSubmited(CEvent e) {
		GooglePlayResult result = e.data as GooglePlayResult;
		AndroidNative.showMessage("OnScoreSubmited", result.message);
	}
	
	private void OnPlayerInfoLoaded(CEvent e) {
		GooglePlayResult result = e.data as GooglePlayResult;
		if(result.isSuccess) {
			// Reads id and name from the manager's loaded player and passes them on, which updates
			// the cache and answers the waiting callbacks.
			playerLabel = Singletone<GooglePlayManager>.instance.player.name;
			UserInfoCallback(Singletone<GooglePlayManager>.instance.player.id, Singletone<GooglePlayManager>.instance.player.name, true);
		} else {
			playerLabel = "error: " + result.message;
			UserInfoCallback(null, null, false);
		}
	}
	
	
	
	void OnPlayerDisconnected() {
		// Only the label changes; the cached id and name stay, but IsConnected is now false, so
		// UserInfo connects again.
		playerLabel = "Player disconnected";
	}
	
	void OnPlayerConnected() {
		Singletone<GooglePlayManager>.instance.loadPlayer();
	}
	
	void OnDestroy() {
		// IsDestroyed is checked first so teardown doesn't reach for the instance of a singleton
		// that is already destroyed.
		if(!Singletone<GooglePlayConnection>.IsDestroyed) {
			Singletone<GooglePlayConnection>.instance.removeEventListener(GooglePlayConnection.PLAYER_CONNECTED, OnPlayerConnected);
			Singletone<GooglePlayConnection>.instance.removeEventListener(GooglePlayConnection.PLAYER_DISCONNECTED, OnPlayerDisconnected);
		}
		if(!Singletone<GooglePlayManager>.IsDestroyed) {
			Singletone<GooglePlayManager>.instance.removeEventListener(GooglePlayManager.ACHIEVEMENT_UPDATED, OnAchivmentUpdated);
			Singletone<GooglePlayManager>.instance.removeEventListener(GooglePlayManager.PLAYER_LOADED, OnPlayerInfoLoaded);
			Singletone<GooglePlayManager>.instance.removeEventListener(GooglePlayManager.SCORE_SUBMITED, OnScoreSubmited);
		}
	}
}
