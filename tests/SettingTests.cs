/*
 * Exercises the Option scene, scene 6, against the in-process server. Each test copies a seeded
 * user's server session into LoginInfo, runs the loop, then clicks buttons by GameObject name and
 * reads the text of active UILabels. A click runs the loop for half a second, and waits that
 * depend on a server answer poll for up to five seconds. The tests cover the e-mail registration
 * that logout demands, shop failures, the sound switch surviving a restart, back navigation and
 * URL sharing.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using Object = UnityEngine.Object;

namespace Tests {
	// The Option scene's SettingPanel and the shop, as the player builds them (player/OptionScene.cs), with a seeded user signed in.
	public class SettingTests : ServerTest {
		void Open(string id, string password) {
			Scenes.Start(6, new Hashtable());
			// The session is taken from the server's store, so the client holds the same session
			// the server issued to that user.
			LoginInfo.Instance.SaveLoginInfo(id, password, Server.Store.ById(id).session);
			Loop.Run(1f);
		}

		/// <summary>
		/// Only labels active in the hierarchy count, so text left on hidden popups cannot satisfy
		/// an assertion.
		/// </summary>
		static string[] Labels() { return Object.FindObjectsOfType<UILabel>().Where(l => l.gameObject.activeInHierarchy).Select(l => l.text).ToArray(); }

		static void Click(string name) {
			Assert.True(UICamera.Click(GameObject.Find(name)), name + " took no click");
			Loop.Run(0.5f);
		}

		// Waits for a label with this text in it (the server answers in real time).
		static void Shows(string text) {
			Assert.True(Loop.RunUntil(() => Labels().Any(l => l.Contains(text)), 5), text + " never showed");
		}

		static void Type(string name, string text) {
			var input = GameObject.Find(name).GetComponent<UIInput>();
			input.text = text;
			// Submit is called after the text is set, so the input's submit handlers run with the
			// new value.
			input.Submit();
		}

		[Fact]
		public void LogoutNeedsAnEmailAddressThenLandsOnSceneZeroWithoutTheLogin() {
			Open("2", "bob-pass");
			Click("LogoutButton");
			// The first confirmation does not log out while no e-mail address is registered; the
			// prompt to register one appears instead.
			Click("AlertButton0");
			Shows("Register an e-mail address");
			Click("AlertButton1");

			Type("EmailInput", "bob@example.com");
			Type("PasswordInput", "secret");
			Type("PasswordConfirmInput", "other");
			Click("RegisterButton");
			// The mismatch is reported straight after the click, without a server round trip, so
			// Labels is checked directly rather than through Shows.
			Assert.Contains("'Confirm password' and 'Password' do not match.", Labels());
			Click("AlertButton1");
			Type("PasswordConfirmInput", "secret");
			Click("RegisterButton");
			Shows("Success");
			Click("AlertButton1");
			Assert.Equal("bob@example.com", Server.Store.ById("2").email);
			Assert.Equal("secret", Server.Store.ById("2").password); // posted: the stand-in reads no password from the URL
			Assert.Equal("secret", LoginInfo.Instance.password);

			Click("LogoutButton");
			Click("AlertButton0");
			Assert.True(Loop.RunUntil(() => Application.loadedLevel == 0, 5));
			Assert.False(LoginInfo.Instance.IsLogin());
			Assert.Equal("", LoginInfo.Instance.password);
			Assert.Null(Server.Store.ById("2").session); // the logout ended the server's session
		}

		[Fact]
		public void APurchaseAnsweredUnpaidShowsTheFailureAlert() {
			Open("2", "bob-pass");
			ShopPopup.ShowShopPopup(Object.FindObjectOfType<UIAnchor>(), null);
			Assert.True(Loop.RunUntil(() => Object.FindObjectsOfType<ShopCell>().Length == 3, 5));
			Assert.Contains("60,000 chips", Labels());
			Assert.Contains("¥600", Labels());

			Click("BuyButton");
			Shows("chip10000 was not paid for.");
			Assert.Contains("Error", Labels());
			Assert.Equal(8000, Server.Store.ById("2").money);
		}

		[Fact]
		public void AShopWhoseProductRequestFailsSaysSo() {
			Open("2", "bob-pass");
			Server.Dispose(); // the web server is gone
			ShopPopup.ShowShopPopup(Object.FindObjectOfType<UIAnchor>(), null);
			Shows("Network error");
			Assert.Empty(Object.FindObjectsOfType<ShopCell>());
		}

		[Fact]
		public void TheSoundEffectSwitchIsKeptInPlayerPrefsAcrossARestart() {
			Open("2", "bob-pass");
			Click("SESwitchOn");
			Assert.False(GameSoundEffect.SoundOn);

			Loop.Reset(); // a restart: PlayerPrefs are read again from their file
			Open("2", "bob-pass");
			// Right after the restart the switch is in its off state, which shows the setting was
			// read back from PlayerPrefs.
			Assert.Null(GameObject.Find("SESwitchOn"));
			Click("SESwitchOff");
			Assert.True(GameSoundEffect.SoundOn);
			Assert.NotNull(GameObject.Find("SESwitchOn"));
		}

		[Fact]
		public void BackFromTheOptionSceneStartedDirectlyReachesTheTitle() {
			Open("2", "bob-pass");
			Click("BackButton");
			// Scene 1 is reached even though no scene was visited before the Option scene.
			Assert.True(Loop.RunUntil(() => Application.loadedLevel == 1, 5));
		}

		[Fact]
		public void ThePersonalUrlIsTweetedAndCopied() {
			Open("2", "bob-pass");
			string url = GameObject.Find("PersonalWebUrlInput").GetComponent<UIInput>().text;
			Assert.EndsWith("/games/users_game?name=Guest", url);

			Click("TwitterShareButton");
			// The last started activity wraps the share intent in its INTENT extra, and that inner
			// intent carries the package and the text.
			var tweet = (AndroidJavaObject)AndroidJavaObject.StartedActivities.Last().fields["android.intent.extra.INTENT"];
			Assert.Equal("com.twitter.android", tweet.fields["package"]);
			Assert.Contains(url + "\n", (string)tweet.fields["android.intent.extra.TEXT"]);
			Click("CopyUrlButton");
			Assert.Equal(url, AndroidJavaObject.ClipboardText);
		}
	}
}
