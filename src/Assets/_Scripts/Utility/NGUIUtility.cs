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

	public static void DestroyAllChildren(GameObject parent) {
		foreach (Transform child in parent.transform) {
			Object.Destroy(child.gameObject);
		}
		parent.transform.DetachChildren();
	}

	// The index-th cell of a grid: the child there, else a new one from the prefab.
	public static GameObject GetCell(GameObject cellPrefab, GameObject gridObject, int index) {
		if (index < gridObject.transform.childCount) {
			return gridObject.transform.GetChild(index).gameObject;
		}
		return NGUITools.AddChild(gridObject, cellPrefab);
	}

	static Texture2D invisibleTexture;

	// A placeholder shown while an image loads: one transparent pixel, made once.
	public static Texture InvisibleTexture() {
		if (invisibleTexture == null) {
			invisibleTexture = new Texture2D(1, 1);
			invisibleTexture.SetPixel(0, 0, Color.clear);
			invisibleTexture.Apply();
		}
		return invisibleTexture;
	}
}
