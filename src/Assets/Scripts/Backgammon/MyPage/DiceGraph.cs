/*
 * Fills a 6×6 grid of percentage labels, one per pair of dice faces, and shows a description text.
 */
using UnityEngine;

public class DiceGraph : MonoBehaviour {
  [SerializeField]
  private UILabel[] labels;

  [SerializeField]
  private UILabel DescriptionLabel;

  public void SetDescription(string text) {
    DescriptionLabel.text = text;
  }

  private UILabel label(int d0, int d1) {
    // Labels are stored row by row, so faces 2 and 3 map to (2 - 1) * 6 + (3 - 1) = 8.
    return labels[(d0 - 1) * 6 + (d1 - 1)];
  }
  
  public void UpdateUIs(JSONObject json) {
    for(var i = 0; i < 6; i++) {
      for(var j = 0; j < 6; j++) {
        label(i + 1, j + 1).text = string.Empty + json[i][j].n + "%";
      }
    }
  }
}
