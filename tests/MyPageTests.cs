/*
 * Drives the my-page scene (4), its profile edit popup and the ranking scene (5) through clicks
 * and typed input, then checks both the labels on screen and the user and game records in
 * Server.Store. Each test starts with Open, which writes the sign-in id and session into
 * PlayerPrefs before scene 4 starts, so the scene signs in as user 1. Click and Shows poll the
 * frame loop with a timeout, because the page fills in only after its server requests are
 * answered. Tests that change Server.Store take its lock, as the polls in other tests here do when
 * they read it.
 */
using System;
using System.Collections;
using System.Linq;
using BackgammonServer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	// My page (scene 4), its edit popup and the ranking (scene 5) as the player builds them, against the server stand-in,
	// signed in as the seeded Alice (id 1), who won the seeded 10-minute game against Bob.
	public class MyPageTests : ServerTest {
		/// <summary>
		/// Signs in as user 1 and starts scene 4 with info as its scene info: a user_id entry opens
		/// that user's page, and null becomes an empty table. The half-second run lets the scene
		/// start and send its first requests.
		/// </summary>
		void Open(Hashtable info = null) {
			PlayerPrefs.SetString("login_info_id", "1");
			PlayerPrefs.SetString("login_info_session", "alice-session");
			Scenes.Start(4, info ?? new Hashtable());
			Loop.Run(0.5f);
		}

		/// <summary>
		/// Waits up to 10 s for the named object and fails with its name if it never appears or
		/// ignores the click; the 0.3 s run afterwards lets the click's effects begin.
		/// </summary>
		void Click(string name) {
			Assert.True(Loop.RunUntil(() => GameObject.Find(name) != null, 10), name + " never showed");
			Assert.True(UICamera.Click(GameObject.Find(name)), name + " took no click");
			Loop.Run(0.3f);
		}

		/// <summary>
		/// Sets the text and submits it; an empty string is submitted too, which the greeting test
		/// relies on to reach its blank-message alert.
		/// </summary>
		void Type(string name, string text) {
			var input = GameObject.Find(name).GetComponent<UIInput>();
			input.text = text;
			input.Submit();
		}

		/// <summary>
		/// Throws if the object or its UILabel is absent, so it is used only after something has
		/// waited for the object.
		/// </summary>
		static string Label(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }

		/// <summary>
		/// Only labels active in the hierarchy count, so text on a hidden panel never satisfies the
		/// wait, and the text must match exactly.
		/// </summary>
		static void Shows(string text) {
			Assert.True(Loop.RunUntil(() => Object.FindObjectsOfType<UILabel>().Any(l => l.gameObject.activeInHierarchy && l.text == text), 10), "never shown: " + text);
		}

		[Fact]
		public void RecordAndReplayListShowAStoredGame() {
			// The added game is a 3-minute game (bg_t180:0) won by user 2, with user 1 as Black;
			// its result moves user 1 from 51000 to 50000 chips and gives user 1 an error rate of
			// 0.05.
			lock (Server.Store) {
				Server.Store.games.Add(new GameRecord { id = "g2", mode = "bg_t180:0", white = "2", black = "1", winner = "2", running = false,
					records = { "{\"cmd\":\"game_start\",\"data\":{\"2\":{\"rating\":1490},\"1\":{\"rating\":1625}}}",
						"{\"cmd\":\"game_result\",\"winner_id\":\"2\",\"data\":{\"2\":{\"start_money\":7000,\"end_money\":8000,\"start_rating\":1490,\"end_rating\":1500},"
						+ "\"1\":{\"start_money\":51000,\"end_money\":50000,\"start_rating\":1625,\"end_rating\":1620}},\"total_error_rates\":{\"1\":0.05}}" } });
			}
			Open();
			Click("RecordTab");
			// Two games, one won: the seeded 10-minute win and this loss. The best 3-minute rating
			// is 1625, the higher of the two ratings in the record, and the error rate is shown
			// with three decimals.
			Shows("2 played, 1 won");
			Assert.Equal("1625", Label("BestRatingLabel3min"));
			Assert.Equal("0.050", Label("ErrorRateLabel3min"));
			Assert.Equal("-500", Label("EarnedChipsLabel"));
			Assert.True(Loop.RunUntil(() => Label("EffectGetCountLabel") == "1/2", 10)); // the seeded game showed the first cut-in

			Click("ReplayTab");
			Assert.True(Loop.RunUntil(() => GameObject.Find("List/LeftNameLabel")?.GetComponent<UILabel>().text == "Alice", 10));
			// Click3min switches the replay list to 3-minute games, whose only row is g2; its left
			// side is White, user 2, with his starting rating 1490 and the win sprite.
			Click("Click3min");
			Assert.True(Loop.RunUntil(() => GameObject.Find("List/LeftNameLabel")?.GetComponent<UILabel>().text == "Bob", 10));
			Assert.Equal("1490", Label("List/LeftRatingLabel"));
			Assert.Equal("Alice", Label("List/RightNameLabel"));
			Assert.Equal("re_win", GameObject.Find("List/LeftWinLoseSprite").GetComponent<UISprite>().spriteName);
			// Replay opens the game scene (3) in WATCH mode with the row's game id in its scene
			// info.
			Click("List/ReplayButton");
			Assert.Equal(3, SceneManager.Instance.nowSceneID);
			Assert.Equal("g2", SceneManager.Instance.nowSceneInfo[GameSceneSwitcher.GameIDKey]);
			Assert.Equal(GameSceneSwitcher.SceneType.WATCH, SceneManager.Instance.nowSceneInfo[GameSceneSwitcher.SceneTypeKey]);
		}

		[Fact]
		public void RecordShownAgainShowsTheNewCollection() {
			Open();
			Click("RecordTab");
			Shows("1/2");
			// The effect is added only after the first count of 1/2 is shown, so the later 1/3
			// proves the record data is asked for again.
			lock (Server.Store) { Server.Store.effects.Add(new Effect { title = "Double fives", main_image_url = "effects/double5_main.png" }); }
			// Leaving the record tab and coming back makes it load again, which shows 1/3 and a
			// button for the added collection.
			Click("MyInfoTab");
			Click("RecordTab");
			Shows("1/3");
			Assert.NotNull(GameObject.Find("CollectionButton2"));
		}

		[Fact]
		public void HeldBackKeyGoesBackOneScene() {
			Open(new Hashtable { { "user_id", "2" } });
			SceneManager.Instance.LoadNewScene(4); // Bob's page, then her own
			Loop.Run(0.5f);
			// The back key is handled here only on Android, so the platform is switched for the
			// test and restored in finally, keeping it from carrying into later tests.
			Application.platform = RuntimePlatform.Android;
			try {
				Input.SetKey(KeyCode.Escape, true);
				Loop.Run(0.3f);
				Assert.Equal(4, SceneManager.Instance.nowSceneID);
				Assert.Equal("2", SceneManager.Instance.nowSceneInfo["user_id"]);
			} finally {
				Application.platform = RuntimePlatform.LinuxPlayer;
			}
		}

		[Fact]
		public void GreetingReachesTheStoreAndThePageButNotWhenEmpty() {
			Open();
			Click("ProfileEditButton");
			// A blank greeting is refused with an alert and leaves the stored greeting empty; a
			// non-blank one is stored for user 1 and, once the page reloads, shown on the my-info
			// panel.
			Type("CommentInput", "");
			Click("CommentOKButton");
			Shows("Greeting message can't be blank");
			Click("AlertButton1");
			Assert.Equal("", Server.Store.ById("1").greeting);

			Type("CommentInput", "Good game!");
			Click("CommentOKButton");
			Shows("Success");
			Assert.Equal("Good game!", Server.Store.ById("1").greeting);
			Click("AlertButton1");
			Click("CloseButton"); // the page reloads
			Shows("Good game!");
			Assert.Equal("Good game!", Label("MyInfoPanel/GreetingMessage"));
		}

		[Fact]
		public void RankingShowsItsCategoryAndGoesBack() {
			Open();
			Click("RecordTab");
			Click("RecordPanel/GoRankingErrorRate10min");
			Assert.Equal(5, SceneManager.Instance.nowSceneID);
			// The 10-minute error-rate ranking lists users lowest rate first, one per line, and
			// its title is the category key followed by the mode.
			Shows("1. Alice 0.012\n2. Bob 0.034\n");
			Assert.Equal("average_pr t600:0", Label("RankingTitle"));
			Click("BackButton");
			// Back returns to scene 4 with the record tab still open, which counts only the seeded
			// 10-minute game.
			Assert.Equal(4, SceneManager.Instance.nowSceneID);
			Shows("1 played, 1 won"); // back on the record tab

			Click("RecordPanel/GoRankingRating3min"); // nobody has played 3 minutes
			Shows("rating t180:0");
			// The loading objects disappear once the server has answered, so the empty
			// RankingLabel then means an empty list rather than a request still pending.
			Assert.True(Loop.RunUntil(() => GameObject.Find("Panel/LoadingObjects") == null, 10)); // answered
			Assert.Equal("", Label("RankingLabel"));
		}

		[Fact]
		public void BacHistoryAndRankingPagesComeFromTheStoredTournament() {
			Open();
			Click("BacHistoryButton");
			// The history and ranking pages are HTML built by the server and shown in the web
			// view; the apostrophe in the title arrives HTML-escaped.
			Assert.True(Loop.RunUntil(() => Page().Contains("Alice&#39;s BAC history</h1><p>2026/12/06 BAC December Cup: place 1, 300 points"), 10));
			// Following the unity:back link leaves the history page before the ranking button is
			// clicked.
			Object.FindObjectOfType<UniWebView>().Follow("unity:back");
			Click("BacRankingButton");
			Assert.True(Loop.RunUntil(() => Page().Contains("<p>1. Alice: 300 points</p><p>2. Dave: 200 points</p><p>3. Bob: 100 points</p>"), 10));
		}

		/// <summary>
		/// Empty when no web view exists yet, so the polls above stay false instead of throwing.
		/// </summary>
		static string Page() { return Object.FindObjectOfType<UniWebView>()?.text ?? ""; }

		[Fact]
		public void AFacebookShareUploadsTheScreenshotAsItsPicture() {
			// The environment variable supplies a signed-in social user for the share and is
			// cleared in finally so later tests start without it.
			Environment.SetEnvironmentVariable("BACKGAMMONACE_FACEBOOK_USER", "4242:Dora");
			try {
				Open();
				Shows("Attacker"); // the summary came: the share's message is set
				// Counts posts before the click so only a new one ends the wait; the post's third
				// field is the picture URL, which is fetched to check the upload is as wide as the
				// screen.
				int posts = Facebook.FB.Posts.Count;
				new GameObject().AddComponent<FacebookButton>().Click();
				Assert.True(Loop.RunUntil(() => Facebook.FB.Posts.Count > posts, 10));
				var picture = new WWW(Facebook.FB.Posts.Last()[2]);
				Assert.True(Loop.RunUntil(() => picture.isDone, 10));
				Assert.Equal(Screen.width, picture.texture.width);
			} finally {
				Environment.SetEnvironmentVariable("BACKGAMMONACE_FACEBOOK_USER", null);
			}
		}

		[Fact]
		public void AnotherUsersPageCanBeFollowedButNotEdited() {
			Open(new Hashtable { { "user_id", "2" } });
			Shows("Bob");
			Assert.Null(GameObject.Find("ProfileEditButton"));
			Click("FollowButton");
			// Following adds user 2 to user 1's follow list at the server; the list is read under
			// the store lock.
			Assert.True(Loop.RunUntil(() => { lock (Server.Store) return Server.Store.ById("1").follows.Contains("2"); }, 10));
		}

		[Fact]
		public void AvatarAndCountryAreSavedAndOnlyOpenAvatarsTakeTaps() {
			Open();
			Click("ProfileEditButton");
			Assert.True(Loop.RunUntil(() => Object.FindObjectsOfType<AvatarCell>().Length == 8, 10)); // 4 avatars and facebook, 3 frames
			// Only cells under AvatarGrid are keyed by icon id, so frame cells stay out of the
			// dictionary; a repeated icon id under the grid would make ToDictionary throw.
			var cells = Object.FindObjectsOfType<AvatarCell>().Where(c => c.transform.parent.name == "AvatarGrid").ToDictionary(c => c.GetIconId());
			Assert.False(cells["crown"].GetComponent<Collider>().enabled); // level 20; Alice is 12
			// Tapping an open avatar saves it at once, with no OK step, and the server stores its
			// icon id.
			Assert.True(UICamera.Click(cells["cube"].gameObject));
			Shows("Success");
			Assert.Equal("cube", Server.Store.ById("1").icon);
			Click("AlertButton1");

			Click("EditCountryButton");
			// Single requires exactly one country cell labeled Japan; the store then keeps the
			// three-letter code JPN.
			UICamera.Click(Object.FindObjectsOfType<CountryCell>().Single(c => c.GetComponentInChildren<UILabel>().text == "Japan").gameObject);
			Click("CountryOKButton");
			Shows("Success");
			Assert.Equal("JPN", Server.Store.ById("1").country);
		}

		[Fact]
		public void BonusCodeTakesItsErrorAndSuccessPaths() {
			// An unknown code only raises an alert; WELCOME adds 1,000 chips to the seeded 50,000
			// and swaps the code cell's input objects for its entered objects.
			Open();
			Click("ProfileEditButton");
			Type("PromotionCodeInput", "NOSUCH");
			Shows("Unknown code");
			Click("AlertButton1");
			Type("PromotionCodeInput", "WELCOME");
			Shows("1,000 chips added");
			Assert.Equal(51000, Server.Store.ById("1").money);
			Assert.NotNull(GameObject.Find("PromotionCodeCell/EnteredObjects"));
			Assert.Null(GameObject.Find("PromotionCodeCell/InputObjects"));
		}
	}
}
