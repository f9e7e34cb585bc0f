// The player's builder for scenes 0 (SignUp) and 2 (Web): the web view's scene, opening the scene info's url or the sign-up page.
using UnityEngine;

public static class WebScene {
	public static void Build() {
		GameScene.Sound(); // the page's unity:sound plays through GameBGM
		new GameObject("WebViewPlugin").AddComponent<BGWebViewPlugin>();
	}
}
