// The spectator's betting window: bet on white (Player1) or black (Player2) before the judge time runs out.
using UnityEngine;

/// <summary>
/// Runs a timed choice between two players: Init fills the names, the win and loss amounts and the
/// time, and Show starts the countdown. While judging is on, a tap on either side goes to the
/// delegate, and Update counts the time down each frame. Dismiss stops the countdown and destroys
/// the window.
/// </summary>
public class CasinoWindow : MonoBehaviour {
	public interface CasinoWindowDelegate {
		void CasinoWindow_Player1ActionCallback(CasinoWindow casinoWindow);
		void CasinoWindow_Player2ActionCallback(CasinoWindow casinoWindow);
		void CasinoWindow_CountDownEnd(CasinoWindow casinoWindow);
	}

	public UILabel Player1NameLabel;
	public UILabel Player2NameLabel;
	public UILabel GetMoneyLabel;
	public UILabel LostMoneyLabel;
	public UILabel CountDownLabel;

	CasinoWindowDelegate windowDelegate;
	float timeLeft;
	/// <summary>
	/// True only from Show until Dismiss, so taps made before Show or after Dismiss reach no
	/// delegate and the countdown does not run.
	/// </summary>
	bool judging;

	public void Init(GameObject modalParent, CasinoWindowDelegate d, User white, User black, int getMoney, int lostMoney, float judgeTime) {
		transform.parent = modalParent.transform;
		windowDelegate = d;
		Player1NameLabel.text = white.Name;
		Player2NameLabel.text = black.Name;
		GetMoneyLabel.text = "+$" + getMoney;
		LostMoneyLabel.text = "-$" + lostMoney;
		// Init only sets the time; the countdown waits for Show.
		timeLeft = judgeTime;
	}

	public void Show() {
		gameObject.SetActive(true);
		judging = true;
	}

	public void Dismiss() {
		judging = false;
		Destroy(gameObject);
	}

	void Player1Action() {
		if (judging) { windowDelegate.CasinoWindow_Player1ActionCallback(this); }
	}

	void Player2Action() {
		if (judging) { windowDelegate.CasinoWindow_Player2ActionCallback(this); }
	}

	void Update() {
		if (!judging) { return; }
		timeLeft -= Time.deltaTime;
		// The label shows whole seconds rounded up and never goes below zero: 2.3 seconds left
		// shows "3", and -0.1 shows "0".
		CountDownLabel.text = Mathf.CeilToInt(Mathf.Max(0, timeLeft)).ToString();
		// Judging stays on after the time runs out, so this check runs again each frame until
		// Dismiss turns it off.
		if (timeLeft <= 0) { windowDelegate.CasinoWindow_CountDownEnd(this); }
	}
}
