// A count bubble on a button: hidden, or shown with its text.
using UnityEngine;

public class Badge : MonoBehaviour {
	[SerializeField] UILabel label;

	public void SetHidden(bool hidden) {
		gameObject.SetActive(!hidden);
	}

	public void SetText(string text) {
		label.text = text;
	}
}
