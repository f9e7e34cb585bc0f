/*
 * Shows one entry of a list of effect JSON objects in a popup, and Next and Prev step through the
 * list with wrap-around. SetData stores the list and position and starts cached HTTP loads for the
 * icon, the title image and the audio, plus the main image for owned entries. It then fills the
 * description and up to four title/value label rows. The stored index is shared with the image
 * callbacks, so a response that arrives after the user has moved to another entry is dropped.
 */
using UnityEngine;
using System.Collections;

public class CollectionPopupPanel : MonoBehaviour {

  [SerializeField]
  private UILabel[] Param1Labels;

  [SerializeField]
  private UILabel[] Param2Labels;

  [SerializeField]
  private UILabel[] Param3Labels;

  [SerializeField]
  private UILabel[] Param4Labels;

  [SerializeField]
  private UILabel DescriptionLabel;

  [SerializeField]
  private UITexture TitleTexture;

  [SerializeField]
  private UITexture IconTexture;

  [SerializeField]
  private UITexture MainTexture;
  
  private ArrayList effectJsons;
  private int index;
  
  public void SetData(ArrayList effectJsons, int index) {
    this.index = index;
    this.effectJsons = effectJsons;
    JSONObject json = effectJsons[index] as JSONObject;

    IconTexture.mainTexture = NGUIUtility.InvisibleTexture();
    new HTTPWWW()
      .Cache(true)
      .GetImage(WebServerEnvironment.Host.MakePath(json["icon_url"].str), (Texture2D texture2d) => {
        // Drops this image if the popup has since moved to another entry; the parameter captured
        // here is compared with the current field.
        if (this.index != index) return;
        IconTexture.mainTexture = texture2d;
      });

    new HTTPWWW()
      .Cache(true)
      .GetAudio(WebServerEnvironment.Host.MakePath(json["audio_url"].str), null);
    
    if (json["possession"].b) {
      MainTexture.gameObject.SetActive(true);
      new HTTPWWW()
        .Cache(true)
        .GetImage(WebServerEnvironment.Host.MakePath(json["main_image_url"].str), (Texture2D texture2d) => {
          if (this.index != index) return;
          MainTexture.mainTexture = texture2d;
        });
    } else {
      MainTexture.gameObject.SetActive(false);
    }
    
    TitleTexture.mainTexture = NGUIUtility.InvisibleTexture();
    new HTTPWWW()
      .Cache(true)
      .GetImage(WebServerEnvironment.Host.MakePath(json["title_image_url"].str), (Texture2D texture2d) => {
        if (this.index != index) return;
        TitleTexture.mainTexture = texture2d;
        TitleTexture.MakePixelPerfect();
      });

    DescriptionLabel.text = json["description"].str;

    var allLabels = new UILabel[][]{
      Param1Labels, 
      Param2Labels, 
      Param3Labels, 
      Param4Labels
    };

    foreach (var labels in allLabels) {
      foreach (var label in labels) {
        label.gameObject.SetActive(false);
      }
    }

    // Row i of user_infos fills label set i: label 0 gets the title and label 1 the value, which
    // stays blank for entries the user does not own.
    for (var i = 0; i < json["user_infos"].list.Count; i++) {
      var param = json["user_infos"].list[i];
      foreach (var label in allLabels[i]) {
        label.gameObject.SetActive(true);
      }
      allLabels[i][0].text = param["title"].str;
      allLabels[i][1].text = json["possession"].b ? param["value"].str : string.Empty;
    }
  }

  public void Next() {
    index++;
    // Wraps forward. For example, with 5 entries, index 4 becomes 5 and 5 % 5 shows entry 0;
    // SetData then stores the wrapped value.
    SetData(effectJsons, index % effectJsons.Count);
  }

  public void Prev() {
    index--;
    // Stepping back from entry 0 wraps to the last entry.
    if (index < 0) {
      index = effectJsons.Count - 1;
    }
    SetData(effectJsons, index);
  }
}
