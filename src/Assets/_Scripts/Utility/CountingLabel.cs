// Counts the number in its UILabel from one value to another, a step of `speed` a frame, keeping the text around it ("$", "%").
using System.Text.RegularExpressions;
using UnityEngine;

public class CountingLabel : MonoBehaviour {
	int current;
	int target;
	int speed;
	string prefix = string.Empty;
	string suffix = string.Empty;

	public void StartCountDown(int from, int to, int speed) {
		var text = GetComponent<UILabel>().text ?? string.Empty;
		var match = Regex.Match(text, @"^(\D*?)-?\d+(\D*)$");
		if (match.Success) {
			prefix = match.Groups[1].Value;
			suffix = match.Groups[2].Value;
		}
		current = from;
		target = to;
		this.speed = Mathf.Max(1, speed);
		Show();
	}

	void Update() {
		if (current == target) { return; }
		current = current < target ? Mathf.Min(target, current + speed) : Mathf.Max(target, current - speed);
		Show();
	}

	void Show() {
		GetComponent<UILabel>().text = prefix + current + suffix;
	}
}
