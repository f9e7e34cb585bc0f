// Curves for the effects' movements.
using UnityEngine;

public static class MyMath {
	// Cubic Bezier curve through the four control points, t in 0..1.
	public static Vector3 BezierCurve(float t, ref Vector3[] controlPoints) {
		float u = 1 - t;
		return u * u * u * controlPoints[0] + 3 * u * u * t * controlPoints[1] + 3 * u * t * t * controlPoints[2] + t * t * t * controlPoints[3];
	}
}
