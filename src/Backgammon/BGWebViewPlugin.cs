// The SignUp and Web scenes' web view (scenes 0 and 2): the scene info's url, else the sign-up page. A sign-up or sign-in
// saves the login and goes on to the title in place of this scene; a logout goes back to the sign-up scene.
using System.Collections;
using VelteVia;

public class BGWebViewPlugin : WebViewPlugin {

	protected override void WillStart () {
		url = SceneManager.Instance.nowSceneInfo["url"] as string;
	}

	protected override ToUnityURLNavigator toUnityURLNavigator () {
		return new BGWebViewToUnityURLNavigator (webViewObject, this);
	}

	class BGWebViewToUnityURLNavigator : WebViewDefaultToUnityURLNavigator {
		public BGWebViewToUnityURLNavigator (WebViewObject webViewObject, WebViewPlugin webViewPlugin) : base(webViewObject, webViewPlugin) {
		}

		protected override void CompleteSignUp (bool create_user, string id, string password, string session_id, Hashtable query) {
			LoginInfo.Instance.SaveLoginInfo (id, password, session_id);
			CurrentUser.Instance.firstLogin = create_user; // the title then shows the first-login message
			SceneManager.Instance.LoadNewSceneWithReplacing (SceneManager.Instance.OpeningSceneID ());
		}

		protected override void CompleteLogout () {
			SceneManager.Instance.LoadNewScene (BackgammonSceneID.SignUpSceneID (SceneManager.Instance));
		}
	}
}
