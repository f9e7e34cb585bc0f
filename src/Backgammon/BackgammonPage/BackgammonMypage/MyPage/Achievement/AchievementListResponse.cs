/*
 * Wraps the achievement list JSON and answers counts and filters over it. ShowUnreadMessage chains
 * popups: closing each popup shows the next unread entry. Once the index passes the last entry,
 * the read API is requested, and the callback runs only if that request returns no error.
 */
using System.Collections;
using UnityEngine;
using System.Linq;

public class AchievementListResponse {
	
	private JSONObject json;
	
	public AchievementListResponse(string text) {
		json = new JSONObject(text);
	}
	
	public int Count() {
		return json.list.Count;
	}
	
	public int PossessionCount() {
		int count = 0;
		foreach (JSONObject j in json.list) {
			if(j["possession"].b) count++;
		}
		return count;
	}
	
	public ArrayList All() {
		return new ArrayList(json.list);
	}
	
	public ArrayList Unreads() {
		ArrayList list = new ArrayList();
		foreach (JSONObject j in json.list) {
			// Null entries are skipped here, but not in PossessionCount or All.
			if(j.type == JSONObject.Type.NULL)  continue;
			bool unread = j["unread"].b;
			if(unread) list.Add(j);
		}
		return list;
	}

	private void _ShowUnreadMessage(UIAnchor anchor, int index, System.Action action=null) {
		// Unreads() is rebuilt on every call, so the chain relies on the list staying the same.
		// Example: with two unread entries, index 0 and index 1 show popups, and index 2 calls
		// AchievementRead.
		if(index >= Unreads().Count) {
			(new HTTPWWW()).GetURL(WebServerEnvironment.API.AchievementRead(), www => {
				if(string.IsNullOrEmpty(www.error) && action != null) action();
			});
			return;
		}
		
		var popup = AchievementPopup.Show(anchor, achievementPopup => {
			achievementPopup.Close();
			_ShowUnreadMessage(anchor, index+1, action);
		});
		popup.SetData(Unreads()[index] as JSONObject);
	}
	
	public void ShowUnreadMessage(UIAnchor anchor, System.Action action=null) {
		// With no unread entries, nothing is shown, the read API is not requested, and action
		// never runs.
		if(Unreads().Count > 0) _ShowUnreadMessage(anchor, 0, action);
	}
}
