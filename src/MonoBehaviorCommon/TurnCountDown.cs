// A player's per-turn countdown: shows the seconds left in its label and calls back when they run out.
using System;
using UnityEngine;

public class TurnCountDown : MonoBehaviour {
	public float timeLimit = 120f;
	public bool counting { get; private set; }

	float left;
	Action onTimeout;

	public void CountDownReset() {
		left = timeLimit;
		Show();
	}

	public void CountDownStart(Action onTimeout) {
		if (left <= 0) { left = timeLimit; } // the first turn starts with no reset
		this.onTimeout = onTimeout;
		counting = true;
	}

	public void CountDownStop() {
		counting = false;
	}

	void Update() {
		if (!counting) { return; }
		left = Mathf.Max(0, left - Time.deltaTime);
		Show();
		if (left <= 0) {
			counting = false;
			if (onTimeout != null) { onTimeout(); }
		}
	}

	void Show() {
		var label = GetComponent<UILabel>();
		if (label) { label.text = Mathf.CeilToInt(left).ToString(); }
	}
}
