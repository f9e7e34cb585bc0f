/*
 * Shows one game in the replay list, with the white player on the left and the black player on the
 * right. Each side gets a name, rating, avatar and win/lose mark, and the cell also shows a time.
 * SetData must run before the buttons are used. The buttons open the game in watch mode by its id,
 * or either player's page by their sid.
 */
using UnityEngine;

public class ReplayCell : MonoBehaviour {
 
  [SerializeField]
  private UILabel LeftNameLabel;

  [SerializeField]
  private UILabel LeftRatingLabel;
  
  [SerializeField]
  private AvatarTexture LeftAvatarTexture;

  [SerializeField]
  private UISprite LeftWinLoseSprite;
  
  [SerializeField]
  private UILabel RightNameLabel;

  [SerializeField]
  private UILabel RightRatingLabel;

  [SerializeField]
  private UISprite RightWinLoseSprite;

  [SerializeField]
  private AvatarTexture RightAvatarTexture;

  [SerializeField]
  private UILabel TimeLabel;

  [SerializeField]
  private UISprite VsSprite;

  string GameID = string.Empty;

  JSONObject json;

  /// <summary>
  /// Uses the GameID saved by SetData; it stays empty if SetData never ran.
  /// </summary>
  public void GoReplay() {
    GameBGM.SoundEffect().PlayOK();
    SceneManager.Instance.LoadNewScene(
      VelteVia.BackgammonSceneID.GameSceneID(SceneManager.Instance),
      GameSceneSwitcher.SceneTypeKey, GameSceneSwitcher.SceneType.WATCH,
      GameSceneSwitcher.GameIDKey, GameID
      );
  }

  public void GoLeftUser() {
    GameBGM.SoundEffect().PlayOK();
    SceneManager.Instance.LoadNewScene(
      VelteVia.BackgammonSceneID.MyPageSceneID(SceneManager.Instance),
      "user_id", json["white_user"]["sid"].str
      );
  }

  public void GoRightUser() {
    GameBGM.SoundEffect().PlayOK();
    SceneManager.Instance.LoadNewScene(
      VelteVia.BackgammonSceneID.MyPageSceneID(SceneManager.Instance),
      "user_id", json["black_user"]["sid"].str
      );
  }

  public void SetData(JSONObject json) {
    this.json = json;
    GameID = json["game_id"].str;

    // When neither side is flagged as the winner, both result sprites are hidden rather than set.
    if (json["white_win"].b) {
      LeftWinLoseSprite.spriteName = "re_win";
      RightWinLoseSprite.spriteName = "re_loser";
    } else if (json["black_win"].b) {
      LeftWinLoseSprite.spriteName = "re_loser";
      RightWinLoseSprite.spriteName = "re_win";
    } else {
      if (LeftWinLoseSprite != null) {
        LeftWinLoseSprite.gameObject.SetActive(false);          
      }
      if (RightWinLoseSprite != null) {
        RightWinLoseSprite.gameObject.SetActive(false);
      }
    }
    TimeLabel.text = json["format_time"].str;
    LeftNameLabel.text = json["white_user"]["format_name"].str;
    RightNameLabel.text = json["black_user"]["format_name"].str;
    LeftRatingLabel.text = json["white_user"]["format_rating"].str;
    RightRatingLabel.text = json["black_user"]["format_rating"].str;
    LeftAvatarTexture.useSpecialBackground = false;
    RightAvatarTexture.useSpecialBackground = false;
    LeftAvatarTexture.LoadUserIcon(json["white_user"]["sid"].str);
    RightAvatarTexture.LoadUserIcon(json["black_user"]["sid"].str);
    // Non-exhibition games keep the prefab's versus sprite. ReplayPanel creates fresh cells for
    // each list, so no reset is needed.
    if(json["exhibition"].b) {
      VsSprite.spriteName = "replay_glive_bg_vs_friend";
    }
  }
}
