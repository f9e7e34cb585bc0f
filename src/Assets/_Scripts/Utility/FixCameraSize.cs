// Fits the orthographic camera to the screen's aspect and keeps the factors other code scales by.
using UnityEngine;

public class FixCameraSize : MonoBehaviour {
	public static float aspectRatio;
	public static float fixShowPointAreaEffectRate = 1f;

	// The aspect (width / height) the scenes were laid out for.
	public float designAspectRatio = 640f / 1136f;

	void Awake() {
		aspectRatio = (float)Screen.width / Screen.height;
		var camera = GetComponent<Camera>();
		float rate = aspectRatio < designAspectRatio ? designAspectRatio / aspectRatio : 1f;
		if (camera) { camera.orthographicSize *= rate; }
		fixShowPointAreaEffectRate = 1f / rate;
	}
}
