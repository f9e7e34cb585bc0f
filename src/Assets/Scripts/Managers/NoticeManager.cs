/*
 * Keeps a socket connection to a notice server open while the user is logged in, and turns server
 * messages into on-screen alerts, friend challenges and game scene loads. Connection events from
 * the TCP client drive the flow: on connect it sends the player's data and current state, then
 * runs actions queued before that; on loss it fails pending error callbacks and clears challenge
 * and callback state. Requests such as user searches store success and error callbacks under the
 * command id the client returns, and the matching Recv method calls and clears them. One alert is
 * shared by every notice, and currentNoticeID decides which notice still owns it, so delayed hides
 * only act on the notice they were started for.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ExtensionsDelayAction;
using VelteVia;

public class NoticeManager : SingletonMonoBehaviour<NoticeManager>, GameTCPIPDelegate, NoticeGameTCPIPDelegate {

    /// <summary>
    /// Seconds a notice stays up before TimerHiddenNotice hides it when no other time is given.
    /// </summary>
    private const float AUTO_HIDE_TIME = 2f;
    [SerializeField]
    private NoticeGameTCPIP tcpip;
    /// <summary>
    /// Together with lastDisconnectTime and connectTimeSpan this paces reconnects in Update: a new
    /// attempt needs more than 5 seconds since both the last attempt and the last disconnect.
    /// </summary>
    private float lastConnectTime;
    private float connectTimeSpan = 5f;
    private float lastDisconnectTime;
    /// <summary>
    /// Stays false until SendMyData runs for the current connection; Reset sets it back so actions
    /// queue again until the next connect.
    /// </summary>
    private bool isMyDataSend;
    /// <summary>
    /// Actions held until player data is sent, then run in the order they were queued.
    /// </summary>
    private Queue<Action> afterMyDataQueue = new Queue<Action>();
    /// <summary>
    /// Set by RecvChallenge; Challenge calls it when the player challenges back the same user and
    /// mode that challenged them.
    /// </summary>
    private Action acceptAction;
    private bool isBackground;
    /// <summary>
    /// Deferred hides compare against this id, so a timer started for an old notice does not close
    /// a newer one.
    /// </summary>
    private string currentNoticeID = string.Empty;
    private Dictionary<string, Action<List<JSONObject>>> successJSONObjectsCallbacks = new Dictionary<string, Action<List<JSONObject>>>();
    private Dictionary<string, Action<string>> successStringObjectsCallbacks = new Dictionary<string, Action<string>>();
    private Dictionary<string, Action<string>> errorCallbacks = new Dictionary<string, Action<string>>();
    /// <summary>
    /// Last state given to SetState; SendMyData resends it on every connect, and the value "game"
    /// makes IsPlayingGame true.
    /// </summary>
    private string state = "init";

    /// <summary>
    /// challenged_* describe the incoming challenge and challenging_* the outgoing one; an empty id
    /// means none.
    /// </summary>
    private string challenged_id = string.Empty;
    private string challenged_user_id = string.Empty;
    private string challenged_game_mode = string.Empty;
    private string challenging_id = string.Empty;
    private string challenging_user_id = string.Empty;

    private bool challenging { get { return !string.IsNullOrEmpty(challenging_id); } }
    private bool challenged { get { return !string.IsNullOrEmpty(challenged_id); } }

    private void SetupChallengeAcceptFromNotification(string gameObjectName, string methodName) {
    }

    /// <summary>
    /// Acceptance is deferred until player data has been sent on the current connection.
    /// </summary>
    private void CallbackChallengeAcceptFromNotification(string jsonString) {

        JSONObject json = new JSONObject(jsonString);
        string challenge_id = json["challenge_id"].str;
        string user_id = json["user_id"].str;
        string game_mode_name = json["game_mode_name"].str;

        SendAfterMyData(() => {
            AcceptChallenge(challenge_id, user_id, game_mode_name);
        });
    }

	private void Start () {
        SetupChallengeAcceptFromNotification(this.name, "CallbackChallengeAcceptFromNotification");
        var env = WebServerEnvironment.App.EnvironmentJSONObject();
        tcpip.Initialize(env["tcpip_notice_host"].str, (int)env["tcpip_notice_port"].n);
        tcpip.ReconnectLimit = 0;
        tcpip.Delegate = this;

		// Connects at once only when already logged in; otherwise Update starts the connection
		// after login.
		if( LoginInfo.Instance.IsLogin() ){
            lastConnectTime = Time.realtimeSinceStartup;
            tcpip.StartProcess();
		}
        alert = new NoticeAlert();
        alert.inactivate();
	}

	/// <summary>
	/// Example: a disconnect at 100 s blocks any new attempt until after 105 s, whatever
	/// lastConnectTime is. While logged out, a running connection is stopped and the stop time
	/// recorded.
	/// </summary>
	private void Update(){
        if (LoginInfo.Instance.IsLogin()) {
            if (!isBackground && !tcpip.IsProcessing() && Time.realtimeSinceStartup - lastConnectTime > connectTimeSpan && Time.realtimeSinceStartup - lastDisconnectTime > connectTimeSpan) {
                lastConnectTime = Time.realtimeSinceStartup;
                tcpip.StartProcess();
            }
        }
        else {
            if (tcpip.IsProcessing()) {
                lastDisconnectTime = Time.realtimeSinceStartup;
                tcpip.StopProcess();
            }
        }
	}
    
    private void SetTelopAvatarAction(string user_id) {
    }

    /* GUI */
    public void SearchUsersInfoByIDs(string[] ids, Action<List<JSONObject>> successCallback, Action<string> errorCallback = null) {
        // The command id returned by the send is the key that RecvUserInfos or RecvError later
        // uses to find these callbacks.
        string cmd_id = tcpip.SendSearchByUserIDs(ids, true);
        successJSONObjectsCallbacks[cmd_id] = successCallback;
        errorCallbacks[cmd_id] = errorCallback;
    }
    public void SearchUsersInfoByName(string name, Action<List<JSONObject>> successCallback, Action<string> errorCallback = null) {
        string cmd_id = tcpip.SendSearchByName(name, true);
        successJSONObjectsCallbacks[cmd_id] = successCallback;
        errorCallbacks[cmd_id] = errorCallback;
    }
    public void GetUserInfo(string user_id, Action<JSONObject> successCallback, Action<string> errorCallback = null) {
        string cmd_id = tcpip.SendGetUserInfo(user_id);
        // Only the first result is passed on to the caller.
        successJSONObjectsCallbacks[cmd_id] = (jsons) => successCallback(jsons[0]);
        errorCallbacks[cmd_id] = errorCallback;
    }

	/// <summary>
	/// Returns false when, instead of sending a new challenge, it accepts a pending incoming one
	/// from the same user and mode. Otherwise it cancels any outgoing challenge, rejects any
	/// incoming one, and asks the server for a new challenge id.
	/// </summary>
	public bool Challenge(string user_id, string game_mode_name){
        if (challenged_user_id == user_id && challenged_game_mode == game_mode_name) {
            acceptAction();
            return false;
        }
        if (challenging) {
            CancelChallenge(challenging_id, challenging_user_id);
        }
        if (challenged) {
            RejectChallenge(challenged_id, challenged_user_id, challenged_game_mode, "reject");
        }

        SetTelopAvatarAction(user_id);
		string icon_url = WebServerEnvironment.API.UserIcon(user_id);
        // Only "bg_t180:0" is labelled 3 min; every other mode is labelled 10 min.
        string gameTypeTxt = game_mode_name == "bg_t180:0" ? "(3min)" : "(10min)";
        string message = "You are now challenging." + gameTypeTxt;

        // Placeholder that marks a challenge as pending before the server-created id arrives.
        challenging_id = "challenging";
        challenging_user_id = user_id;
		string cmd_id = tcpip.SendCreateID("challenge_id");
        successStringObjectsCallbacks[cmd_id] = (challenge_id) => {
            // Ignores a late id if the player cancelled or challenged someone else meanwhile,
            // since either changes challenging_id or challenging_user_id.
            if (challenging_id != "challenging" || challenging_user_id != user_id) return;
            currentNoticeID = challenging_id = challenge_id;
            tcpip.SendChallenge(challenging_id, user_id, game_mode_name);
            // On timeout the countdown passes index 0, which cancels just as the Cancel button
            // does.
            AutoCancelShowAlert(0, 60, challenge_id, string.Empty, message, new String[] { "Cancel" }, (i) => {
                CancelChallenge(challenge_id, user_id);
            });
        };
        return true;
	}

    public void AcceptChallenge(string challenge_id, string user_id, string game_mode_name) {
		tcpip.SendAcceptChallenge(challenge_id, user_id, game_mode_name);
        // The alert is hidden only if it still shows this challenge.
        if (currentNoticeID == challenge_id) {
            alert.inactivate();
        }
        challenged_user_id = challenged_id = challenged_game_mode = string.Empty;
    }
    public void RejectChallenge(string challenge_id, string user_id, string game_mode_name, string reason) {
        tcpip.SendRejectChallenge(challenge_id, user_id, game_mode_name, reason);
        if (currentNoticeID == challenge_id) {
            alert.inactivate();
        }
        challenged_user_id = challenged_id = challenged_game_mode = string.Empty;
	}
    public void CancelChallenge(string challenge_id, string user_id) {
        tcpip.SendCancelChallenge(challenge_id, user_id);
		// Only the id is cleared; the challenging property depends on it alone, so
		// challenging_user_id left set has no effect there.
		challenging_id = string.Empty;
		if (currentNoticeID == challenge_id){
			alert.Show(string.Empty, "You are now cancelling", new String[]{}, null);
			// Shows the cancelling message briefly, then hides it after AUTO_HIDE_TIME unless
			// another notice has taken the alert.
			TimerHiddenNotice(currentNoticeID);
		}
    }

	/// <summary>
	/// Order matters: player data first, then state, then queued actions. isMyDataSend is already
	/// true, so anything these actions pass to SendAfterMyData runs at once.
	/// </summary>
	public void SendMyData() {
		isMyDataSend = true;
        tcpip.SendMyData();
        tcpip.SendState(state);
        while (afterMyDataQueue.Count > 0) {
            afterMyDataQueue.Dequeue()();
        }
	}

    /// <summary>
    /// The stored state is what later connects resend; the queued send covers the current
    /// connection.
    /// </summary>
    public void SetState(string state) {
        SendAfterMyData(() => tcpip.SendState(state));
        this.state = state;
    }

    public void SendAfterMyData(Action action) {
        if (isMyDataSend) {
            action();
        }
        else {
            afterMyDataQueue.Enqueue(() => action());
        }
    }

    public void GetTelop() {
        SendAfterMyData(() => {
            tcpip.SendGetTelop();
        });
    }

    /* ALERT. EVENT-CALLBACK */

    public void RecvUserInfos(string cmd_id, List<JSONObject> userInfos) {
        // ResetCmdID sets the entries to null rather than removing them.
        successJSONObjectsCallbacks[cmd_id](userInfos); ResetCmdID(cmd_id);
    }
    public void RecvCreateID(string cmd_id, string type, string create_id) {
        successStringObjectsCallbacks[cmd_id](create_id); ResetCmdID(cmd_id);
    }
    public void RecvChallenge(string cmd_id, string challenge_id, string user_id, string name, int rating, string game_mode_name, string game_mode_display_name, string accept_action_str, string reject_action_str) {
        // A busy player auto-rejects with a reason, checked in order: incoming challenge, outgoing
        // challenge, then in a game ("matching").
        string challengeStateForReject = string.Empty;
        if (challenged) {
            challengeStateForReject = "challenged";
        }
        else if (challenging) {
            challengeStateForReject = "challenging";
        }
        else if (IsPlayingGame()) {
            challengeStateForReject = "matching";
        }

        if (!string.IsNullOrEmpty(challengeStateForReject)) {
            tcpip.SendRejectChallenge(challenge_id, user_id, game_mode_name, challengeStateForReject);
            return;
        }

        if (IsPlayingGame()) {
            return;
        }

        // The accept and reject actions are server-supplied strings run through the URL navigator.
        acceptAction = () => new BackgammonToUnityURLNavigator().LoadToUnityActionAndQuery(accept_action_str);
        Action rejectAction = () => new BackgammonToUnityURLNavigator().LoadToUnityActionAndQuery(reject_action_str);
        challenged_id = challenge_id;
        challenged_user_id = user_id;
        challenged_game_mode = game_mode_name;
        currentNoticeID = challenge_id;
        SetTelopAvatarAction(user_id);
		string icon_url = WebServerEnvironment.API.UserIcon(user_id);
        string gameTypeTxt = game_mode_name == "bg_t180:0" ? "(3min)" : "(10min)";
        // Index 1 on timeout makes an unanswered request run the reject action.
        AutoCancelShowAlert(1, 60, challenge_id, name, "You are now requested to play" + gameTypeTxt, new String[] { "Accept", "Reject" }, (i) => {
            if (i == 0) {
                acceptAction();
            }
            else {
                rejectAction();
            }
        });
    }
    public void RecvCancelChallenge(string cmd_id, string challenge_id, string user_id) {
        // Acts only when the cancelled challenge is the one currently on screen.
        if (currentNoticeID == challenge_id) {
            challenged_game_mode = challenged_user_id = challenged_id = string.Empty;
            SetTelopAvatarAction(user_id);
            string icon_url = WebServerEnvironment.API.UserIcon(user_id);
            alert.Show(string.Empty, "This challenge has been cancelled.", new String[] { "OK" }, null);
            TimerHiddenNotice(currentNoticeID);
        }
    }
    public void RecvRejectChallenge(string cmd_id, string challenge_id, string user_id, string reason) {
        if (currentNoticeID == challenge_id) {
            string targetLabel = "The player";
            string message = string.Empty;
            // An unlisted reason leaves the message empty but still shows the alert.
            switch (reason) {
                case "reject":
                    message = "Your challenge has been rejected";
                    break;
                case "offline":
                    message = targetLabel + " is not online.";
                    break;
                case "challenging":
                    message = targetLabel + " is now challenging another player.";
                    break;
                case "challenged":
                    message = targetLabel + " is being challenged by another player.";
                    break;
                case "matching":
                    message = targetLabel + " is now matching.";
                    break;
            }
            challenging_id = string.Empty;
            SetTelopAvatarAction(user_id);
            string icon_url = WebServerEnvironment.API.UserIcon(user_id);
            alert.Show(string.Empty, message, new String[] { "OK" }, null);
            TimerHiddenNotice(currentNoticeID);
        }
    }
    public void RecvGameStart(string cmd_id, string matching_id, string user_id, string game_mode_name) {
        // Challenge and alert state are cleared even when a game is already running and no scene
        // is loaded.
        ResetChallenge();
        currentNoticeID = string.Empty;
		alert.inactivate();
        if (IsPlayingGame()) {
            return;
        }
        // Scene parameters are passed as alternating key and value entries.
        SingletonMonoBehaviour<SceneManager>.Instance.LoadNewScene(BackgammonSceneID.GameSceneID(SingletonMonoBehaviour<SceneManager>.Instance), new object[] {
            "game_mode", game_mode_name,
            "matching_id", matching_id,
            "user_id", user_id,
            "friend", true,
        });
    }
    public void RecvTelop(string cmd_id, string telop) {
        alert.Show(string.Empty, telop, new String[] { "OK" }, null);
    }
    public void RecvShowNotice(string cmd_id, string notice_id, string message, string image_url, string action, bool auto_hide) {
        // true maps to AUTO_HIDE_TIME; false maps to 0, which leaves the notice up until it is
        // hidden.
        RecvShowNotice(cmd_id, notice_id, message, image_url, action, auto_hide ? AUTO_HIDE_TIME : 0f);
    }
    public void RecvShowNotice(string cmd_id, string notice_id, string message, string image_url, string action, float auto_hide_time) {
        // Notices are dropped while any challenge is active so they cannot replace the challenge
        // alert.
        if (challenged || challenging) {
            return;
        }
        currentNoticeID = notice_id;
        alert.Show(string.Empty, message, new String[] { "OK" }, (i) => new BackgammonToUnityURLNavigator().LoadToUnityActionAndQuery(action));
        if (auto_hide_time > 0f) {
            TimerHiddenNotice(notice_id, auto_hide_time);
        }
    }
    public bool IsPlayingGame() {
        return state == "game";
    }

    public void TimerHiddenNotice(string notice_id) {
        TimerHiddenNotice(notice_id,AUTO_HIDE_TIME);
    }
    /// <summary>
    /// Example: notice "A" is set to hide after 2 s; if notice "B" is shown at 1 s, currentNoticeID
    /// is "B" and A's timer does nothing.
    /// </summary>
    public void TimerHiddenNotice(string notice_id,float auto_hide_time) {
        this.Delay(() => {
            if (currentNoticeID == notice_id) {
                alert.inactivate();
                currentNoticeID = string.Empty;
            }
        }, auto_hide_time);
    }
    public void RecvHideNotice(string cmd_id, string notice_id) {
        if (currentNoticeID == notice_id) {
            alert.inactivate();
            currentNoticeID = string.Empty;
        }
    }
    public void RecvError(string cmd_id, string reason) {
        // The alert is always shown; the error callback runs only when a non-null one is
        // registered for this command.
        alert.Show(string.Empty, reason, new String[] { "OK" }, null);
        if (errorCallbacks.ContainsKey(cmd_id) && errorCallbacks[cmd_id] != null) {
            errorCallbacks[cmd_id](reason); ResetCmdID(cmd_id);
        }
    }
    public void RecvAlert(string cmd_id, JSONObject json) {
        GeneralAlert.Show(json);
    }
    /* DELEGATE */
    public void StartConnect() {
    }
    public void DidReceiveLine(string line) {
        // Parsing of each line is left to NoticeGameTCPIP, which calls back into the Recv methods
        // here.
        NoticeGameTCPIP.DidReceiveLineToDelegate(this, line);
    }
    public void DidConnect() {
        SendMyData();
    }
    public void DidReconnect() {
        SendMyData();
    }
    public void Reset() {
        // Using "disconnect" as the id makes the timer hide whatever alert is showing after
        // AUTO_HIDE_TIME, unless a newer notice takes over.
        currentNoticeID = "disconnect";
        TimerHiddenNotice(currentNoticeID);
        isMyDataSend = false;
        lastDisconnectTime = Time.realtimeSinceStartup;
        // Each registered non-null error callback gets "Disconnect" before the dictionaries are
        // replaced; already answered commands were set to null and are skipped.
        foreach (var item in errorCallbacks) {
            if (item.Value != null) {
                item.Value("Disconnect");
            }
        }
        /* challeng states */
        ResetChallenge();
        /* call back resets */
        ResetCallbacks();
    }
    void ResetChallenge() {
        challenged_user_id = challenging_id = challenged_id = challenged_game_mode = string.Empty;
    }
    void ResetCallbacks() {
        successJSONObjectsCallbacks = new Dictionary<string, Action<List<JSONObject>>>();
        successStringObjectsCallbacks = new Dictionary<string, Action<string>>();
        errorCallbacks = new Dictionary<string, Action<string>>();
    }
    void ResetCmdID(string cmd_id) {
        // Assigning null also adds the key to dictionaries that lacked it, which is why RecvError
        // and Reset check for null values.
        successJSONObjectsCallbacks[cmd_id] = null;
        successStringObjectsCallbacks[cmd_id] = null;
        errorCallbacks[cmd_id] = null;
    }
    string DebugChallengeState() {
        return string.Format("challenged id {0} user_id {1} game_mode {2}, challgenging id {3}"
                , challenged_id, challenged_user_id, challenged_game_mode, challenging_id);
    }
    /// <summary>
    /// All three connection-loss events reset the same way.
    /// </summary>
    public void DidDisconnect() { Reset(); }
    public void DidFailFirstConnect() { Reset(); }
    public void WillReconnect() { Reset(); }

	/// <summary>
	/// When a game starts by other means, an incoming challenge is rejected with the "matching"
	/// reason and an outgoing one is cancelled.
	/// </summary>
	public void ResetChallengeStateByStartGame(){
        if (challenged) {
            RejectChallenge(challenged_id, challenged_user_id, challenged_game_mode, "matching");
		}
		if (challenging) {
            CancelChallenge(challenging_id, challenging_user_id);
		}
	}

    private void OnApplicationPause(bool pause) {
        // While paused the connection is stopped, and Update does not restart it until the app
        // resumes.
        isBackground = pause;
        if (pause) {
            tcpip.StopProcess();
        }
    }

    private NoticeAlert alert = null;

    /// <summary>
    /// The remaining seconds are appended to the message, and the alert is tagged with id so the
    /// countdown can tell whether it still owns it. i is the button index passed to callback on
    /// timeout.
    /// </summary>
    private void AutoCancelShowAlert(int i, float t, string id, string title, string message, string[] buttonTitles, Action<int> callback) {
        alert.Show(title, message + "\n\n" + t, buttonTitles, callback);
        alert.Id = id;
        StartCoroutine(CountDownCoroutine(i,t, id, title, message, callback));
    }
    /// <summary>
    /// Each second the count drops and the text updates; if another alert has changed Id, the loop
    /// ends without calling back. With t = 60 the loop runs while t &gt;= 0, so the last text shown
    /// is -1 and the callback fires after 61 seconds.
    /// </summary>
    private IEnumerator CountDownCoroutine(int i,float t, string id, string title, string message, Action<int> callback) {
        while (t >= 0) {
            yield return new WaitForSeconds(1);
            --t;
            if (alert.Id == id) {
                alert.SetMessage(message + "\n\n" + t);
            } else {
                yield break;
            }
        }
        callback(i);
        alert.inactivate();
    }
}
