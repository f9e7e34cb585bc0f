/*
 * Shows a paged list of a user's games for one time mode. The page and time mode are kept in the
 * scene info, so they survive leaving and returning to the scene. Any change of page or mode
 * clears the grid, fetches the list again and builds one ReplayCell per game.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReplayPanel : MyPagePanel {
  [SerializeField]
  private GameObject ReplayPrefab;

  [SerializeField]
  private UIDraggablePanel GamePanel;

  [SerializeField]
  private UIGrid Grid;

  [SerializeField]
  private GameObject LoadingObjects;

  [SerializeField]
  private TabSprites minTabSprites;

  string user_id;
  string time_mode = "t600:0";

  /// <summary>
  /// Pages start at 1. LastPage requests page -1, and NextPage does nothing while on it.
  /// </summary>
  int page = 1;

  /// <summary>
  /// Maps each time mode to its tab index; a mode restored from the scene info must be one of these
  /// keys.
  /// </summary>
  Dictionary<string, int> TimeModeToIndex = new Dictionary<string, int>{
    {"t600:0", 0},
    {"t180:0", 1}
  };

  public void ShowPanel(bool animated, string user_id = null) {
    WebServerEnvironment.GoogleAnalytics.D().TrackAppview("replay&user_id=" + user_id);

    var nowSceneInfo = SceneManager.Instance.nowSceneInfo;
    if (nowSceneInfo != null) {
      if (nowSceneInfo.ContainsKey("replay_page")) {
        page = (int)nowSceneInfo["replay_page"];
      }
      if (nowSceneInfo.ContainsKey("replay_time_mode")) {
        time_mode = (string)nowSceneInfo["replay_time_mode"];
        minTabSprites.SwitchTabs(TimeModeToIndex[time_mode]);
      }
    }

    this.user_id = user_id;
    base.ShowPanel(animated);
    GamePanel.gameObject.SetActive(true);
    UpdateUIs();
  }

  public override void DismissPanel(bool animated = false) {
    base.DismissPanel(animated);
    GamePanel.gameObject.SetActive(false);
  }

  public void UpdateUIs() {
    // Clears the cells of the previous page before the new list arrives.
    foreach(Transform childTransform in Grid.gameObject.transform) {
      Destroy(childTransform.gameObject);
    }
    new HTTPWWW()
      .SetIndicator(LoadingObjects)
      .SimpleGetURL(WebServerEnvironment.API.UserGameList(page, user_id, time_mode), (WWW www) => {
         SetGames(new JSONObject(www.text));
       });
  }

  public GameObject GetCell(JSONObject json, int index) {
    var childGameObject = (GameObject)GameObject.Instantiate(
      ReplayPrefab,
      new Vector3(1,1,1),
      Quaternion.identity
      );
    // Names grow longer with the index, so an alphabetical sort keeps list order: index 0 gives
    // "List" and index 2 gives "List00".
    var prefix = "List";
    for(var i = 0; i < index; i++) {
      prefix += "0";
    }
    childGameObject.SetActive(true);
    childGameObject.name = prefix;
    childGameObject.transform.parent = Grid.transform;
    childGameObject.transform.localScale = new Vector3(1,1,1);
    childGameObject.transform.localPosition = new Vector3(0,0,-1);
    var replayCell = childGameObject.GetComponentInChildren<ReplayCell>();
    if (replayCell) {
      replayCell.SetData(json);
    }
    return childGameObject;
  }

  void SetGames(JSONObject json) {
    var index = 0;
    foreach(JSONObject gameJson in json.list) {
      GetCell(gameJson, index);
      index++;
    }
    // Lays the cells out once all are added, then resets the scroll position.
    Grid.Reposition();
    GamePanel.ResetPosition();
  }

  /// <summary>
  /// Writes the page and mode back to the scene info so ShowPanel can restore them later.
  /// </summary>
  public void ChangePage(int page, string time_mode) {
    this.page = page;
    this.time_mode = time_mode;
    var nowSceneInfo = SceneManager.Instance.nowSceneInfo;
    if (nowSceneInfo != null) {
      nowSceneInfo["replay_page"] = page;
      nowSceneInfo["replay_time_mode"] = time_mode;
      
    }
    UpdateUIs();
  }

  public void FirstPage() {
    ChangePage(1, time_mode);
    GameBGM.SoundEffect().PlayOK();
  }
  public void PrevPage() {
    if (this.page != 1) {
      ChangePage(this.page - 1, time_mode);      
    }
    GameBGM.SoundEffect().PlayOK();
  }
  public void NextPage() {
    if (this.page != -1) {
      ChangePage(this.page + 1, time_mode);
    }
    GameBGM.SoundEffect().PlayOK();
  }
  public void LastPage() {
    ChangePage(-1, time_mode);
    GameBGM.SoundEffect().PlayOK();
  }

  /// <summary>
  /// Switching mode starts again at page 1 and updates the tabs.
  /// </summary>
  public void Click10min() {
    ChangePage(1, "t600:0");
    minTabSprites.SwitchTabs(TimeModeToIndex["t600:0"]);
  }
  public void Click3min() {
    ChangePage(1, "t180:0");
    minTabSprites.SwitchTabs(TimeModeToIndex["t180:0"]);
  }
}
