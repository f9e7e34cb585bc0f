// The blocking loading indicator (the "Indicator" prefab over the scene): shown while any caller's tag is in, hidden
// when the last one is dismissed.
using System.Collections.Generic;
using UnityEngine;

public static class Indicator {
	static readonly HashSet<int> tags = new HashSet<int>();
	static GameObject indicator;

	public static void ShowIndicator(int tag) {
		tags.Add(tag);
		if (indicator == null) { indicator = (GameObject)Object.Instantiate(Resources.Load("Indicator")); }
		indicator.SetActive(true);
	}

	public static void DismissIndicator(int tag) {
		tags.Remove(tag);
		if (tags.Count == 0 && indicator != null) { indicator.SetActive(false); }
	}
}
