/*
 * Drives the my page scene, which shows either the player's own profile or another user's, chosen
 * by the "user_id" entry in the current scene info. Start loads sources, plays music, activates
 * the listed objects, picks the own or the other tab strip, and then opens the tab saved under
 * "main_tab", or the info tab by default. Each tab method hides all four panels, switches the tab
 * sprites and writes its index back into scene info. This lets a later visit reopen the same tab.
 * The se flag keeps the OK sound from playing for the tab opened in Start.
 */
using UnityEngine;
using VelteVia;

public class MyPageController : MonoBehaviour {
	[SerializeField]
	private TabSprites myTabSprites;
	
	[SerializeField]
	private TabSprites otherTabSprites;
	
	/// <summary>
	/// Points to whichever strip is shown; ResetAndChangeTab calls SwitchTabs on it, so it must be
	/// set before any tab method runs.
	/// </summary>
	private TabSprites tabSprites;
	
	[SerializeField]
	private MyInfoPanel myInfoPanel;
	
	[SerializeField]
	private RecordPanel recordPanel;
	
	[SerializeField]
	private AchievementPanel achievementPanel;
	
	[SerializeField]
	private ReplayPanel replayPanel;

	[SerializeField]
	private GameObject[] ActiveObjects;

	private string user_id;
	
	/// <summary>
	/// Stays false until Start ends, so only tab changes made after that play the OK sound.
	/// </summary>
	private bool se;
	
	public MyPagePanel[] tabContentPanels() {
		 return new MyPagePanel[] {
			myInfoPanel,
			recordPanel,
			achievementPanel,
			replayPanel
			};
	}

	void Start () {
		WebServerEnvironment.App.LoadSource();
		BackgammonBGM.PlayMyPage(SingletonMonoBehaviour<GameBGM>.Instance);
		
		NoticeManager.Instance.SetState("mypage");
		
		foreach (GameObject go in ActiveObjects) {
			go.SetActive (true);
		}

		var sceneInfo = SceneManager.Instance.nowSceneInfo;
		if (sceneInfo != null) {
			// Without a "user_id" entry, user_id stays null and the page shows the logged-in
			// player.
			if (sceneInfo.ContainsKey ("user_id")) {
				user_id = (string)sceneInfo ["user_id"];
			}
		}

		// A user_id equal to the logged-in id also picks the own strip, but user_id stays
		// non-null, so the switch below calls the Other methods while the own strip is showing.
		if (user_id == null || (user_id == LoginInfo.Instance.id)) {
			myTabSprites.gameObject.SetActive (true);
			otherTabSprites.gameObject.SetActive (false);
			tabSprites = myTabSprites;
		} else {
			myTabSprites.gameObject.SetActive (false);
			otherTabSprites.gameObject.SetActive (true);
			tabSprites = otherTabSprites;
		}

		if (sceneInfo != null && sceneInfo.ContainsKey ("main_tab")) {
			// The cast expects an int under "main_tab", as ResetAndChangeTab stores it.
			switch ((int)sceneInfo ["main_tab"]) {
			case 0:
				if (user_id != null) {
					OtherInfo ();
				} else {
					MyInfo ();
				}
				break;
			case 1:
				if (user_id != null) {
					OtherRecord ();
				} else {
					Record ();
				}
				break;
			case 2:
				// Index 2 depends on the strip: the other-user strip opens replays there, while
				// the own strip opens achievements. Values outside 0 to 3 open no tab.
				if (tabSprites == otherTabSprites) {
					OtherReplay ();
				} else {
					Achievement ();
				}
				break;
			case 3:
				Replay ();
				break;
			}
		} else {
			if (user_id != null) {
				OtherInfo ();
			} else {
				MyInfo ();
			}
		}
		se = true;
	}

	private void HideAllTabContentPanels() {
		// Every panel is dismissed before one is shown, so only one panel stays visible.
		foreach (MyPagePanel panel in tabContentPanels()) {
			panel.DismissPanel(false);
		}
	}

	public void ResetAndChangeTab (int index)
	{
		if(se) GameBGM.SoundEffect().PlayOK();
		HideAllTabContentPanels ();
		tabSprites.SwitchTabs (index);

		var sceneInfo = SceneManager.Instance.nowSceneInfo;
		if (sceneInfo != null) {
			// Saving the index lets a later Start of this scene reopen the same tab.
			sceneInfo ["main_tab"] = index;
		}
	}

	public void OtherInfo() {
		ResetAndChangeTab (0);
		myInfoPanel.ShowPanel (true, user_id);
	}

	public void OtherRecord() {
		ResetAndChangeTab (1);
		recordPanel.ShowPanel (true, user_id);
	}

	public void OtherReplay() {
		ResetAndChangeTab (2);
		replayPanel.ShowPanel (true, user_id);
	}


	public void MyInfo() {
		ResetAndChangeTab (0);
		myInfoPanel.ShowPanel (true, user_id);
	}

	public void Record() {
		ResetAndChangeTab (1);
		recordPanel.ShowPanel (true, user_id);
	}

	public void Achievement() {
		ResetAndChangeTab (2);
		// Achievements take no user id, so they always show the logged-in player's.
		achievementPanel.ShowPanel (false);
	}

	public void Replay() {
		ResetAndChangeTab (3);
		replayPanel.ShowPanel (true, user_id);
	}

	public void BacHistory() {
		// Null is passed for the own history, while OtherBacHistory passes the stored user_id.
		SceneManager.Instance.LoadNewScene(VelteVia.BackgammonSceneID.WebSceneID(SceneManager.Instance),
			"url", WebServerEnvironment.Page.BacHistory(null));
	}
	
	public void OtherBacHistory() {
		SceneManager.Instance.LoadNewScene(VelteVia.BackgammonSceneID.WebSceneID(SceneManager.Instance),
			"url", WebServerEnvironment.Page.BacHistory(user_id));
	}

	public void BacRanking() {
		SceneManager.Instance.LoadNewScene(VelteVia.BackgammonSceneID.WebSceneID(SceneManager.Instance),
			"url", WebServerEnvironment.Page.BacRanking(user_id));
	}

	public void Back () {
		GameBGM.SoundEffect().PlayCancel();
		SceneManager.Instance.LoadOldScene ();
	}

	void Update() {
		// The Android back key goes to the previous scene without the cancel sound that Back
		// plays.
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
			SceneManager.Instance.LoadOldScene ();
		}
	}
}
