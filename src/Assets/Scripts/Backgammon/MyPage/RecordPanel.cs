/*
 * Shows a user's record page: a summary of ratings, error rates, level and chips, and a paged,
 * horizontally scrolling collection of effects. ShowPanel starts two independent requests, one
 * filling the summary labels and one building the collection grids. Each is applied only while the
 * panel is still shown. The panel keeps one grid per page of CellPerPage cells in GridObjects and
 * reuses them across showings, and the scroll buttons and the end of a drag snap the view to a
 * page. Tapping a cell opens the collection popup on that entry; other buttons open dice or
 * doubling graph popups or a ranking scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RecordPanel : MyPagePanel {
  [SerializeField]
  private UILabel GameLabel;

  [SerializeField]
  private UILabel RatingLabel10min;
  
  [SerializeField]
  private UILabel BestRatingLabel10min;
    
  [SerializeField]
  private UILabel RatingLabel3min;
  
  [SerializeField]
  private UILabel BestRatingLabel3min;

  [SerializeField]
  private UILabel ErrorRateLabel10min;
  
  [SerializeField]
  private UILabel ErrorRateLabel3min;
  
  [SerializeField]
  private UILabel LevelLabel;
  
  [SerializeField]
  private UILabel ChipsLabel;

  [SerializeField]
  private UILabel BestChipsLabel;

  [SerializeField]
  private UILabel EarnedChipsLabel;

  [SerializeField]
  private UILabel EffectGetCountLabel;

  [SerializeField]
  private UIDraggablePanel CollectionPanel;

  [SerializeField]
  private List<GameObject> GridObjects = new List<GameObject>();

  [SerializeField]
  private GameObject GridPrefab;

  [SerializeField]
  private UIAnchor anchor;

  [SerializeField]
  private GameObject DicePrefabs;

  [SerializeField]
  private GameObject DoublePrefabs;

  [SerializeField]
  private GameObject LoadingObjectsUp;

  [SerializeField]
  private GameObject LoadingObjectsDown;

  [SerializeField]
  private CollectionPopupPanel collectionPopupPanel;

  private string user_id;

  private ArrayList effectJsons;
  
  /// <summary>
  /// Page p's grid sits at gridOrigin.x + gridWidth * p inside the scroll panel, and CurrentPage
  /// uses the same width to turn the scroll position back into a page.
  /// </summary>
  private Vector3 gridOrigin = new Vector3(0,0,0);
  private float gridWidth = 1000;
  /// <summary>
  /// Effects per page. Cells use global effect indices, so page p holds indices from p *
  /// CellPerPage onward.
  /// </summary>
  private int CellPerPage = 14;

  /// <summary>
  /// The summary and the effect list are fetched in parallel. A callback is ignored if its request
  /// failed or if the panel has been hidden by the time it arrives.
  /// </summary>
  public void ShowPanel(bool animated, string user_id = null) {
    WebServerEnvironment.GoogleAnalytics.D().TrackAppview("record&user_id=" + user_id);

    collectionPopupPanel.gameObject.SetActive(false);
    this.user_id = user_id;
    base.ShowPanel(false);
    CollectionPanel.gameObject.SetActive(true);
    new HTTPWWW().SetIndicator(LoadingObjectsUp)
      .SimpleGetURL(WebServerEnvironment.API.UserAppSummary(user_id), (WWW www) => {
        if (string.IsNullOrEmpty(www.error) && this.isShow) {
          UpdateUIs(new JSONObject(www.text));
        }
      });
    new HTTPWWW().SetIndicator(LoadingObjectsDown)
      .SimpleGetURL(WebServerEnvironment.API.UserEffectList(user_id), (WWW www) => {
        if (string.IsNullOrEmpty(www.error) && this.isShow) {
          UpdateScrollButtons(new JSONObject(www.text));
        }
      });
  }

  /// <summary>
  /// Grid objects are only hidden, not destroyed, so the next ShowPanel reuses them.
  /// </summary>
  public override void DismissPanel(bool animated = false) {
    base.DismissPanel(animated);
    foreach (var go in GridObjects) {
      go.SetActive(false);
    }
  }

  JSONObject EffectJson(int index) {
    return (JSONObject)effectJsons[index];
  }

  /// <summary>
  /// Number of collection pages, never below 1. Integer division truncates toward zero, so 0
  /// effects give (0 - 1) / 14 + 1 = 1, 14 give 1 and 15 give 2.
  /// </summary>
  int MaxPage() {
    return Mathf.Max((effectJsons.Count - 1) / CellPerPage + 1, 0); 
  }

  /// <summary>
  /// Rounds the clip centre to the nearest page: x = 1400 gives (1400 + 500) / 1000 = 1.9, which
  /// truncates to page 1.
  /// </summary>
  int CurrentPage() {
    var currentXPosition = CollectionPanel.panel.clipRange.x;
    return (int)((currentXPosition + gridWidth/2) / gridWidth);
  }

  /// <summary>
  /// GridObjects is indexed by page. An existing grid for the page is reactivated. Otherwise a new
  /// one is parented to the scroll panel, placed gridWidth * page to the right of gridOrigin, and
  /// appended. Either way the grid is told the total effect count.
  /// </summary>
  public GameObject SetCollectionGridObject(int page, int count) {
    if (GridObjects.Count > page) {
      var gridObject = GridObjects[page];
      gridObject.SetActive(true);
      gridObject.GetComponentInChildren<CollectionGrid>().ButtonEnable(count);
      return gridObject;
    } else {
      var gridObject = (GameObject)GameObject.Instantiate(
        GridPrefab,
        new Vector3(1,1,1),
        Quaternion.identity
      );
      gridObject.SetActive(true);
      gridObject.transform.parent = CollectionPanel.panel.transform;
      gridObject.transform.localScale = new Vector3(1,1,1);
      var position = gridOrigin;
      position.x += gridWidth * page;
      gridObject.transform.localPosition = position;
      var grid = gridObject.GetComponentInChildren<CollectionGrid>();
      grid.page = page;
      grid.ButtonEnable(count);
      GridObjects.Add(gridObject);
      return gridObject;
    }
  }

  public void UpdateScrollButtons(JSONObject json) {
    effectJsons = new ArrayList(json.list);
    var count = effectJsons.Count;
    var used = 0;
    
    // With 0 effects MaxPage is still 1, so one empty grid is shown and the inner loop runs zero
    // times.
    for(var page = 0; page < MaxPage(); page++) {
      var gridObject = SetCollectionGridObject(page, count);
      var grid = gridObject.GetComponentInChildren<CollectionGrid>();
      grid.buttonEvent = GridButtonEvent;

      // Cells on this page: all 14 on a full page and the remainder on the last, so 20 effects
      // give 14 and then 6.
      for(var iPage = 0; iPage < Mathf.Min(count - CellPerPage * page, CellPerPage); iPage++) {
        var index = page * CellPerPage + iPage;
        var texture = grid.Texture(index);
        // Each cell on this page starts locked with a shrunken texture. Only owned effects load an
        // image, and when it arrives the lock is hidden and full scale is restored.
        grid.LockSprite(index).gameObject.SetActive(true);
        texture.gameObject.transform.localScale = new Vector3(0.3f, 0.389f, 0f);
        if (EffectJson(index)["possession"].b) {
          used++;
          var imageURLString = WebServerEnvironment.Host.MakePath(EffectJson(index)["main_image_url"].str);
          new HTTPWWW()
            .Cache(true)
            .GetImage(imageURLString, (Texture2D texture2d) => {
            var t = grid.Texture(index);
            // Skips the update if the grid's texture no longer exists by the time the image
            // arrives.
            if (t != null) {
              grid.LockSprite(index).gameObject.SetActive(false);
              t.mainTexture = texture2d;
              texture.gameObject.transform.localScale = new Vector3(1f, 1f, 0f);
            }
          });
        }
      }
    }
    // Shows owned versus total effects, for example "3/20".
    EffectGetCountLabel.text = string.Empty + used + "/" + count;
  }

  /// <summary>
  /// The rating, best rating and error-rate labels are read by time-mode key: t600:0 for the
  /// 10-minute labels and t180:0 for the 3-minute labels. A missing key leaves that label's earlier
  /// text in place. Ratings print with no decimals and error rates with three.
  /// </summary>
  public void UpdateUIs(JSONObject json) {
    GameLabel.text = json["format_games"].str;
    if (json["ratings"].HasField("t600:0")) {
      RatingLabel10min.text = json["ratings"]["t600:0"].n.ToString("F0");
    }
    if (json["max_ratings"].HasField("t600:0")) {
      BestRatingLabel10min.text = json["max_ratings"]["t600:0"].n.ToString("F0");
    }
    if (json["ratings"].HasField("t180:0")) {
      RatingLabel3min.text = json["ratings"]["t180:0"].n.ToString("F0");
    }
    if (json["max_ratings"].HasField("t180:0")) {
      BestRatingLabel3min.text = json["max_ratings"]["t180:0"].n.ToString("F0");
    }
    if (json["performance_rates"].HasField("t600:0")) {
      ErrorRateLabel10min.text = json["performance_rates"]["t600:0"].n.ToString("F3");
    }
    if (json["performance_rates"].HasField("t180:0")) {
      ErrorRateLabel3min.text = json["performance_rates"]["t180:0"].n.ToString("F3");
    }

    LevelLabel.text = json["format_level"].str;
    ChipsLabel.text = json["priced_money"].str;
    BestChipsLabel.text = json["priced_max_money"].str;
    EarnedChipsLabel.text = json["format_earned_money"].str;
  }

  /// <summary>
  /// Scrolls to a page by setting a horizontal fraction of the scroll range; with 3 pages, page 1
  /// gives 1 / 2 = 0.5. A single page uses 0, which also avoids dividing by zero.
  /// </summary>
  void GoPage(int page) {
    if (MaxPage() == 1) {
      CollectionPanel.relativePositionOnReset = new Vector2(0, 0);
    } else {
      CollectionPanel.relativePositionOnReset = new Vector2(1.0f * page/ (MaxPage() - 1), 0);
    }
    CollectionPanel.ResetPosition();
  }

  public void GoNextPage() {
    GoPage(CurrentPage()+1);
  }

  public void GoPrevPage() {
    GoPage(CurrentPage()-1);
  }
  
  void OnDragFinished() {
    GoPage(CurrentPage());
  }

  void Start() {
    CollectionPanel.onDragFinished = OnDragFinished;
  }

  /// <summary>
  /// The modal's contents stay hidden while the dice log loads. The description is requested only
  /// after the table has been filled.
  /// </summary>
  public void OpenDiceProbabilities() {
    WebServerEnvironment.GoogleAnalytics.D().TrackAppview("dice");
    GameBGM.SoundEffect().PlayOK();
    var modal = ModalPopup.Show(anchor, DicePrefabs, null, null);
    modal.contents.SetActive(false);
    new HTTPWWW()
      .SetIndicator(modal.LoadingObjects)
      .SimpleGetURL(
        WebServerEnvironment.BGAPI.DiceLog(user_id),
        (WWW www) => {
          // A closed and destroyed popup compares equal to null in Unity, so these checks stop the
          // work if the user dismissed it before the response arrived.
          if (modal) {
            modal.contents.SetActive(true);
          }
          if (!modal) return;
          var diceGraph = modal.contents.GetComponentInChildren<DiceGraph>();
          diceGraph.UpdateUIs(new JSONObject(www.text));
          new HTTPWWW()
            .GetURL(
              WebServerEnvironment.BGAPI.DiceLogInfo(user_id),
              (WWW www0) => {
                if (string.IsNullOrEmpty(www0.error) && modal) {
                  var json = new JSONObject(www0.text);
                  diceGraph.SetDescription(json["description"].str);
                }
              });
        });
  }

  /// <summary>
  /// The description is requested first. Its callback reads the graph texture's size and then
  /// requests the graph image at that width and height, skipping it on error or if the popup has
  /// closed.
  /// </summary>
  public void OpenDoubleGraph() {
    WebServerEnvironment.GoogleAnalytics.D().TrackAppview("double");
    GameBGM.SoundEffect().PlayOK();
    var modal = ModalPopup.Show(anchor, DoublePrefabs, null, null);
    modal.contents.SetActive(false);

    new HTTPWWW().SetIndicator(modal.LoadingObjects)
      .SimpleGetURL(WebServerEnvironment.BGAPI.DoubleLogInfo(user_id), (WWW www0) => {
        if (modal) {
          modal.contents.SetActive(true);
        }
        if (!modal) return;
        var doubleGraph = modal.contents.GetComponentInChildren<DoubleGraph>();
        var width = doubleGraph.GetTextureWidth();
        var height = doubleGraph.GetTextureHeight();
        var json = new JSONObject(www0.text);
        doubleGraph.SetDescription(json["description"].str);
        new HTTPWWW()
          .SetIndicator(modal.LoadingObjects)
          .SimpleGetURL(WebServerEnvironment.BGAPI.DoubleLog(width, height, user_id), (WWW www) => {
            if (!string.IsNullOrEmpty(www.error) || !modal) {
              return;
            }
            doubleGraph.SetTexture(www.texture);
          });
    });
  }
  
  /// <summary>
  /// The index is the effect's position in the whole list, so the popup can step across page
  /// boundaries.
  /// </summary>
  public void GridButtonEvent(int index) {
    GameBGM.SoundEffect().PlayOK();
    ModalPopup.Show(anchor, collectionPopupPanel.gameObject, null, null);
    collectionPopupPanel.SetData(effectJsons, index);
  }

  /// <summary>
  /// Scene parameters are key/value pairs: a ranking category and a time mode matching the record
  /// labels.
  /// </summary>
  public void GoRankingErrorRate10min() {
    SceneManager.Instance.LoadNewScene(
      VelteVia.BackgammonSceneID.RankingSceneID(SceneManager.Instance),
      "category", "average_pr",
      "timeMode", "t600:0"
      );
  }

  public void GoRankingErrorRate3min() {
    SceneManager.Instance.LoadNewScene(
      VelteVia.BackgammonSceneID.RankingSceneID(SceneManager.Instance),
      "category", "average_pr",
      "timeMode", "t180:0"
      );
  }

  public void GoRankingRating10min() {
    SceneManager.Instance.LoadNewScene(
      VelteVia.BackgammonSceneID.RankingSceneID(SceneManager.Instance),
      "category", "rating",
      "timeMode", "t600:0"
      );
  }

  public void GoRankingRating3min() {
    SceneManager.Instance.LoadNewScene(
      VelteVia.BackgammonSceneID.RankingSceneID(SceneManager.Instance),
      "category", "rating",
      "timeMode", "t180:0"
      );
  }
}
