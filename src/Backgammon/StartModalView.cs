/*
 * Shows the pre-game modal: money, fee and bet labels filled from a GameMoneyManager, a status
 * line, and a news ticker. Each frame the ticker shows the polling message and scrolls left,
 * wrapping back to its start once it has fully passed. Start records the ticker's starting
 * position, then hides the listed objects and, when there is no message, the ticker. Dismiss sets
 * the status to "Game Start!", starts the panel's alpha tween and stores a callback. _Destroy,
 * invoked one second after the private Destroy, runs that callback and removes the object.
 */
using UnityEngine;
using System;
using VelteVia;

public class StartModalView : MonoBehaviour
{
	[SerializeField]
	private GameObject[] StartDisableObjects;
	
	[SerializeField]
	private GameObject HouseInfoObject;
	[SerializeField]
	private GameObject TerasenLabel;
	[SerializeField]
	private GameObject UsersBetLabel;
	[SerializeField]
	private GameObject AceCostLabel;
	[SerializeField]
	private GameObject CurrentMoneyLabel;
	[SerializeField]
	private GameObject CurrentMoneyDownLabel;
	[SerializeField]
	private GameObject StatusLabel;
	[SerializeField]
	private GameObject NewsLabel;
	[SerializeField]
	private GameObject VisitorLabel;
	[SerializeField]
	private UIButton CancelButton;
	
	/// <summary>
	/// Captured in Start; each frame the ticker's y and z are reset to this value, and its x wraps
	/// back to it.
	/// </summary>
	private Vector3 currentNewsStartPosition;
	
	void Start ()
	{
		currentNewsStartPosition = NewsLabel.transform.localPosition;
		
		foreach (GameObject go in StartDisableObjects) {
			go.SetActive (false);
		}
		
		if (string.IsNullOrEmpty (SingletonMonoBehaviour<PollingInformation>.Instance.Message)) {
			NewsLabel.SetActive (false);
		}
	}
	
	void Update ()
	{
		// Only an active ticker updates, so while it stays hidden, messages that arrive later are
		// not displayed.
		if (NewsLabel.activeSelf) {
			NewsLabel.GetComponent<UILabel> ().text = SingletonMonoBehaviour<PollingInformation>.Instance.Message;
			VisitorLabel.GetComponent<UILabel> ().text = "" + SingletonMonoBehaviour<PollingInformation>.Instance.Visitors;
			// 座標の更新
			{
				// The rendered width is the scale times the relative size, so the label's right
				// edge is at x plus this width.
				float length = NewsLabel.transform.localScale.x * NewsLabel.GetComponent<UILabel> ().relativeSize.x;
				float right = NewsLabel.transform.localPosition.x + length;
				
				// The ticker moves 1.5 units per frame, so its speed follows the frame rate.
				// Example: with start x 100 and width 50, once x falls below 50 the right edge is
				// left of 100, and x jumps back to 100.
				float after = NewsLabel.transform.localPosition.x - 1.5f;
				if (right < currentNewsStartPosition.x) {
					after = currentNewsStartPosition.x;
				}
				
				Vector3 v = currentNewsStartPosition;
				v.x = after;
				
				NewsLabel.transform.localPosition = v;
			}
		}
	}
	
	private UIPanel panel {
		get { return GetComponentInChildren<UIPanel> (); }
	}

	private UIRoot root {
		get { return GetComponent<UIRoot> (); }
	}


	private TweenAlpha dismissTween {
		get { return panel.GetComponent<TweenAlpha> (); }
	}

	private static void SetTextWithActivate (GameObject go, string text)
	{
		go.SetActive (true);
		go.GetComponent<UILabel> ().text = text;
	}
	
	public void SetCurrentMoney(GameMoneyManager moneyManager) {
		SetTextWithActivate (CurrentMoneyLabel, "$" + moneyManager.CurrentMoney);
	}
	
	public void SetStatusByMoneyManger (GameMoneyManager moneyManager)
	{
		HouseInfoObject.SetActive (true);
		SetTextWithActivate (CurrentMoneyLabel, "$" + moneyManager.CurrentMoney);
		SetTextWithActivate (TerasenLabel, "$" + moneyManager.Terasen);
		SetTextWithActivate (UsersBetLabel, "$" + moneyManager.Bet);
	}
	
	public void TerasenMinusCountDown(GameMoneyManager moneyManager) {
		SetTextWithActivate (CurrentMoneyDownLabel, "-$" + moneyManager.Terasen);
		// Counts the money label down from the current money to the current money minus the fee.
		CurrentMoneyLabel.GetComponent<CountingLabel>().StartCountDown(moneyManager.CurrentMoney, moneyManager.CurrentMoney-moneyManager.Terasen, 3);
	}

	private Action callback;

	public void Dismiss (Action callback)
	{
		SetState ("Game Start!");
		dismissTween.duration = 0.5f;
		// Starting from the panel's current alpha keeps an already faded panel from jumping back
		// to full opacity.
		dismissTween.from = panel.alpha;
		dismissTween.enabled = true;

		this.callback = callback;
	}
	
	public void DismissCancelButton() {
		// DestroyImmediate removes the button at once, not at the end of the frame.
		DestroyImmediate(CancelButton.gameObject);
	}
	
	public void SetState(string state) {
		var w = StatusLabel.GetComponent<UILabel>();
		w.text = state;
	}
	
	private void Destroy() {
		// _Destroy is invoked by name, so renaming it stops this call without any error.
		Invoke("_Destroy", 1.0f);
	}
	
	private void _Destroy() {
		// Dismiss must have stored a callback before this runs.
		callback();
		callback=null;
		Destroy(gameObject);
	}
}
