// Curves for the effects' movements.
using UnityEngine;

public static class MyMath {
	// Bezier curve over the control points (a line for two, cubic for four), t in 0..1.
	public static Vector3 BezierCurve(float t, ref Vector3[] controlPoints) {
		var p = (Vector3[])controlPoints.Clone();
		for (int n = p.Length - 1; n > 0; n--) {
			for (int i = 0; i < n; i++) { p[i] = (1 - t) * p[i] + t * p[i + 1]; }
		}
		return p[0];
	}
}
