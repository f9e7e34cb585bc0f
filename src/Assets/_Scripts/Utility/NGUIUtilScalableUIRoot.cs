// Scales a UIRoot so that a layout of a fixed design size fits the screen, whatever its aspect.
using UnityEngine;

public static class NGUIUtilScalableUIRoot {
	public static void SetUIRootAspectFit(UIRoot root, float designWidth, float designHeight) {
		float screenAspect = (float)Screen.width / Screen.height;
		root.scalingStyle = UIRoot.Scaling.FixedSize;
		// a screen narrower than the design shows more height, so that the whole width fits
		root.manualHeight = Mathf.RoundToInt(screenAspect < designWidth / designHeight ? designWidth / screenAspect : designHeight);
	}
}
