// Conversions between the NGUI camera's world and the board camera's world; random colors for the background effects.
using UnityEngine;

public static class Utility {
	public static Vector3 NGUIWorldToWorld(Vector3 position) {
		var ngui = UICamera.mainCamera;
		var world = Camera.main;
		if (ngui == null || world == null || ngui == world) { return position; }
		var converted = world.ScreenToWorldPoint(ngui.WorldToScreenPoint(position));
		converted.z = position.z;
		return converted;
	}

	public static Color RandomColor(float alpha) {
		return new Color(Random.value, Random.value, Random.value, alpha);
	}
}
