/*
 * Shows the chance of each side winning as two percentage labels and a white bar whose height
 * grows with White's chance. Each update stores the new percentages, so the next update can
 * animate from them.
 */
using UnityEngine;

public class GameWinProbabilitys : MonoBehaviour {
    
    [SerializeField] protected GameObject WhiteWinProbabilityLabel;
    [SerializeField] protected GameObject BlackWinProbabilityLabel;
    [SerializeField] protected GameObject WhiteWinBarSprite;
    [SerializeField] private float WhiteBarSize;
    
    public int WhitePercent = 50;
    public int BlackPercent = 50;
    
    public void SetWhiteWinProbability(float whiteWin)
    {
        // Negative input is ignored, leaving the labels and bar unchanged.
        if(whiteWin < 0f) {
            return;
        }
        // Truncates toward zero: 0.627 gives White 62 and Black 38, so the two always add up to
        // 100.
        var whitePercent = (int)(whiteWin * 100);
        var blackPercent = 100 - whitePercent;
        if (WhiteWinProbabilityLabel.GetComponent<CountingLabel>()) {
            // The third argument is the size of the change divided by 20 in integer arithmetic,
            // with a floor of 3: from 50 to 62 the quotient is 0, so 3 is used.
            WhiteWinProbabilityLabel.GetComponent<CountingLabel>().StartCountDown(WhitePercent,
                                                                                  whitePercent,
                                                                                  Mathf.Max(Mathf.Abs(WhitePercent-whitePercent)/20, 3));
        } else {
            WhiteWinProbabilityLabel.GetComponent<UILabel>().text = whitePercent + "%";            
        }
        if (BlackWinProbabilityLabel.GetComponent<CountingLabel>()) {
            BlackWinProbabilityLabel.GetComponent<CountingLabel>().StartCountDown(BlackPercent,
                                                                                  blackPercent,
                                                                                  Mathf.Max(Mathf.Abs(BlackPercent-blackPercent)/20, 3));
        } else {
            BlackWinProbabilityLabel.GetComponent<UILabel>().text = blackPercent + "%";            
        }
        // Keeps the bar's x scale and tweens its y scale to `WhiteBarSize` times the raw
        // probability over 0.1 s.
        TweenScale.Begin(WhiteWinBarSprite,
                         0.1f,
                         new Vector3(WhiteWinBarSprite.transform.localScale.x, WhiteBarSize * whiteWin));
        // These values become the starting point of the next counting animation.
        WhitePercent = whitePercent;
        BlackPercent = blackPercent;
    }
    
    // Use this for initialization
	void Start () {        
	}

	// Update is called once per frame
	void Update () {        
	}

}
