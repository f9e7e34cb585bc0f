// Small NGUI helpers the scenes share.
using UnityEngine;

public static class NGUIUtility {
	public static void SetUILabelAlpha(GameObject labelObject, float alpha) {
		labelObject.GetComponent<UILabel>().alpha = alpha;
	}

	// Moves child under newParent, keeping its local scale and position as they were.
	public static void SetParentRemainLocalScaleAndPosition(GameObject child, GameObject newParent) {
		var scale = child.transform.localScale;
		var position = child.transform.localPosition;
		child.transform.parent = newParent.transform;
		child.transform.localScale = scale;
		child.transform.localPosition = position;
	}
}
