/*
 * Adapts the URL navigator to backgammon. Logout returns to the sign-up scene, and the close,
 * indicator and mask hooks do nothing. The accept_challenge and reject_challenge actions go to
 * NoticeManager with the user id, challenge id and game mode read from the query. All other
 * actions go to the base class.
 */
using UnityEngine;
using System.Collections;

/**
 * バックギャモン:固有
 */
public class BackgammonToUnityURLNavigator : ToUnityURLNavigator {

	public JSONObject AlertJson;
	public System.Action AlertStartAction;
	public System.Action AlertCloseAction;

	protected override void CompleteLogout () {
		SceneManager.Instance.LoadNewScene (VelteVia.BackgammonSceneID.SignUpSceneID(SceneManager.Instance));
	}

	protected override void CloseThisScene (System.Collections.Hashtable query) {
	}
	
	protected override void SetIndicatorVisibility (bool visibility) {
	}
	
	protected override void SetMaskViewVisibility (bool visibility) {
	}
	
	protected override bool OverrideToUnityActionAndQuery (string action, System.Collections.Hashtable q) {
		// These two actions return true without reaching the base handler.
		if (action == "accept_challenge" || action == "reject_challenge") {
			// Missing or non-string query values become null through the as cast.
			var user_id = q["user_id"] as string;
			var challenge_id = q["challenge_id"] as string;
		var game_mode_name = q["game_mode_name"] as string;
			if (action == "accept_challenge") {
				NoticeManager.Instance.AcceptChallenge(challenge_id, user_id, game_mode_name);
			} else if (action == "reject_challenge") {
				// A rejection always passes the fixed reason "reject".
				NoticeManager.Instance.RejectChallenge(challenge_id, user_id, game_mode_name, "reject");
			}
			return true;
		}
		return base.OverrideToUnityActionAndQuery(action, q);
	}
	
}
