/*
 * Holds a popup's graph image and description. The image's local scale is reported as its pixel
 * width and height, so a caller can request a graph of matching size before setting it.
 */
using UnityEngine;

public class DoubleGraph : MonoBehaviour {
  [SerializeField]
  private UILabel DescriptionLabel;

  [SerializeField]
  private UITexture GraphTexture;

  public int GetTextureWidth() {
    return (int)GraphTexture.gameObject.transform.localScale.x;
  }

  public int GetTextureHeight() {
    return (int)GraphTexture.gameObject.transform.localScale.y;
  }

  public void SetTexture(Texture2D texture) {
    GraphTexture.mainTexture = texture;
    GraphTexture.MakePixelPerfect();
  }

  public void SetDescription(string text) {
    DescriptionLabel.text = text;
  }
  
}
