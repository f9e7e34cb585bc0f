/*
 * Lists the player's achievements in a scrolling grid loaded from the server. Each time the panel
 * is shown, UpdateUIs clears the grid and fetches the list. Unread achievements are first
 * presented through the response's own popup, and the list is fetched again after it closes, so
 * the grid is filled only once a fetch returns nothing unread.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AchievementPanel : MyPagePanel
{
	[SerializeField] GameObject achievementPrefab;
	[SerializeField] UIDraggablePanel draggablePanel;
	[SerializeField] UIAnchor anchor;
	[SerializeField] UIGrid Grid;
	[SerializeField] UILabel TitleLabel;
	[SerializeField] GameObject LoadingObjects;
	
	#region override modes

	override public void ShowPanel (bool animated = false)
	{
		WebServerEnvironment.GoogleAnalytics.D().TrackAppview("achievement");
		base.ShowPanel(false);
		draggablePanel.gameObject.SetActive(true);
		UpdateUIs();
	}
	
	override public void DismissPanel (bool animated = false)
	{
		base.DismissPanel(animated);
		draggablePanel.gameObject.SetActive(false);
	}
	#endregion

	public void UpdateUIs()
	{
		// Destroy is deferred until the end of the frame, so the child count and the indices stay
		// stable while this loop runs.
		for (int i = Grid.gameObject.transform.childCount, j = 0; j < i; j++) {
			GameObject.Destroy(Grid.gameObject.transform.GetChild(j).gameObject);
		}
		new HTTPWWW().SetIndicator(LoadingObjects).
			SimpleGetURL(WebServerEnvironment.API.Achievement(), (WWW www) => {
				var response = new AchievementListResponse(www.text);
				// Each close starts a fresh fetch, and this repeats until the server reports no
				// unread entries.
				if (response.Unreads().Count > 0) {
					response.ShowUnreadMessage(anchor, () => {
						UpdateUIs();
					});
				} else {
					SetGames(response);
				}
			});
	}
	void SetGames(AchievementListResponse response)
	{
		var index = 0;
		foreach(JSONObject json in response.All()) {
			GetCell(json, index);
			index++;
		}
		Grid.Reposition();
		draggablePanel.ResetPosition();
		// Shows owned achievements over the total, for example "3/20".
		TitleLabel.text = "" + response.PossessionCount() + "/" + response.Count();

	}

	public GameObject GetCell(JSONObject json, int index) {
		var go = (GameObject)Instantiate(achievementPrefab, new Vector3(1, 1, 1), Quaternion.identity);
		// gameobjectの名前を連番にしておく ソートされてほしい
		var name = "List";
		for (int i = 0; i < index; i++) {
			name += "0";
		}
		go.SetActive(true);
		go.name = name;
		go.transform.parent = Grid.transform;
		go.transform.localScale = new Vector3(1, 1, 1);
		go.transform.localPosition = new Vector3(0, 0, -1);
		var achiCell = go.GetComponentInChildren<AchievementCell>();
		if (achiCell) {
			achiCell.SetData(json);
		}
		return go;

	}
}
