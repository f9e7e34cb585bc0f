/*
 * Exercises the title scene (1) signed in as user 1, whose session the constructor writes both
 * into Server.Store and into PlayerPrefs, and checks labels, popups and the scene and scene info
 * each button leads to. Title resets the loop, sets the controller's static first-information flag
 * and waits for the polled name and visitors labels, and tests call it again whenever they need a
 * fresh title. Dispose restores the platform and clears the social user variable that some tests
 * set, then runs the base cleanup.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using BackgammonServer;
using UnityEngine;
using Xunit;

namespace Tests {
	// The title (scene 1) as the player builds it, signed in as the seeded Alice, against the server stand-in.
	public class OpeningTests : ServerTest {
		public OpeningTests() {
			// The store's session for user 1 is set under its lock to the same value PlayerPrefs
			// holds.
			lock (Server.Store) { Server.Store.ById("1").session = "alice-session"; }
			PlayerPrefs.SetString("login_info_id", "1");
			PlayerPrefs.SetString("login_info_password", "alice-pass");
			PlayerPrefs.SetString("login_info_session", "alice-session");
		}

		public override void Dispose() {
			Application.platform = RuntimePlatform.LinuxPlayer;
			System.Environment.SetEnvironmentVariable("BACKGAMMONACE_FACEBOOK_USER", null);
			base.Dispose();
		}

		void Title(bool launch = false) {
			Loop.Reset();
			// isFirstGetInformation is static, so it keeps its value across scenes and tests; it
			// is set before the scene starts, and with launch the title acts as on a fresh start,
			// while firstLogin marks the user's first login of the day.
			typeof(OpeningController).GetField("isFirstGetInformation", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, launch);
			Scenes.Start(1, new Hashtable());
			if (launch) { CurrentUser.Instance.firstLogin = true; }
			Assert.True(Loop.RunUntil(() => Text("NameLabel") == "Alice" && !string.IsNullOrEmpty(Text("VisitorsLabel")), 10)); // the polled information came
		}

		/// <summary>
		/// Null when the object is absent, so polls can compare before the label exists.
		/// </summary>
		static string Text(string name) { var go = GameObject.Find(name); return go == null ? null : go.GetComponent<UILabel>().text; }

		static void Click(string name) {
			Assert.True(Loop.RunUntil(() => GameObject.Find(name) != null, 5), name + " never showed");
			Assert.True(UICamera.Click(GameObject.Find(name)), name + " took no click");
			Loop.Run(0.2f);
		}

		[Fact]
		public void TheTitleShowsThePolledInformation() {
			lock (Server.Store) {
				// The added game gives the title a game to count and the news item a line to show.
				Server.Store.games.Add(new GameRecord { id = "g1", white = "1", black = "2" });
				Server.Store.news.Add("Tournament tonight");
			}
			Title();
			Assert.True(Loop.RunUntil(() => Text("VisitorsLabel") == "debug 1", 5));
			Assert.Equal("Rating 1620", Text("LevelLabel"));
			Assert.Equal("$50,000", Text("MoneyLabel"));
			Assert.Equal("Tournament tonight", Text("NewsLabel"));
			Assert.Equal("1", Text("BadgeLabel"));
			Assert.Equal("2", Text("NewsBadgeLabel"));
			Assert.Equal("00:00:00", Text("NextSlotLabel"));
			Assert.StartsWith("Version ", Text("VersionLabel"));
			Assert.NotNull(GameObject.Find("MochyButton"));
			Assert.Null(GameObject.Find("TopLinkButton"));
		}

		[Fact]
		public void AnUnreadAchievementPopsUpAndIsMarkedReadAtTheServer() {
			Title();
			// The seeded unread first_win achievement pops up; its OK marks it read at the server,
			// false in the achievements map, and the badge goes once the next poll sees that.
			Assert.True(Loop.RunUntil(() => Text("TitleLabel") == "First Win", 5));
			Assert.Equal("You got $500!", Text("RewardMessageLabel"));
			Click("AchievementOKButton");
			Assert.True(Loop.RunUntil(() => { lock (Server.Store) { return !Server.Store.ById("1").achievements["first_win"]; } }, 5));
			Assert.Null(GameObject.Find("AchievementOKButton"));
			Assert.True(Loop.RunUntil(() => GameObject.Find("Badge") == null, 5)); // polled again once read
		}

		[Fact]
		public void TheFirstLoginPopupLeadsToTheTodayBonusSlot() {
			// Clearing achievements leaves the welcome popup as the only one; its OK opens the web
			// scene (2) on the slot page with the session id.
			lock (Server.Store) { Server.Store.ById("1").achievements.Clear(); }
			Title(true);
			Assert.True(Loop.RunUntil(() => Text("TitleLabel") == "Welcome!", 5));
			Click("AchievementOKButton");
			Assert.True(Loop.RunUntil(() => Application.loadedLevel == 2, 5));
			Assert.Contains("/slot?session_id=alice-session", (string)SceneManager.Instance.nowSceneInfo["url"]);
		}

		[Fact]
		public void EachModeReachesTheGameSceneWithItsSceneInfo() {
			lock (Server.Store) { Server.Store.games.Add(new GameRecord { id = "g7", white = "1", black = "2" }); }
			var network = GameSceneSwitcher.SceneType.NETWORK;
			var bot = GameSceneSwitcher.SceneType.BOT;
			var watch = GameSceneSwitcher.SceneType.WATCH;
			// Each entry holds the taps from the title, the scene type expected and one scene info
			// key with its value; a null value passes when the key is absent, since the Hashtable
			// then returns null. Live and Mochy both reach g7, the one game added here.
			var modes = new (string[] taps, object type, string key, object value)[] {
				(new[] { "NetworkGameButton", "TenMinutesButton" }, network, "game_mode", "bg_t600:0"),
				(new[] { "NetworkGameButton", "ThreeMinutesButton" }, network, "game_mode", "bg_t180:0"),
				(new[] { "PracticeButton", "EasyButton" }, bot, "level", 0),
				(new[] { "PracticeButton", "NormalButton" }, bot, "level", 50),
				(new[] { "PracticeButton", "HardButton" }, bot, "level", 100),
				(new[] { "LocalGameButton" }, GameSceneSwitcher.SceneType.LOCAL, "game_id", null),
				(new[] { "WatchButton" }, watch, "game_id", null),
				(new[] { "LiveButton", "LiveCell" }, watch, "game_id", "g7"),
				(new[] { "MochyButton" }, watch, "game_id", "g7"),
			};
			foreach (var mode in modes) {
				// A new title is started for each mode, as each run ends in the game scene.
				Title();
				foreach (string tap in mode.taps) { Click(tap); }
				Assert.True(Loop.RunUntil(() => Application.loadedLevel == 3, 5), string.Join(" ", mode.taps));
				Assert.Equal(mode.type, SceneManager.Instance.nowSceneInfo["type"]);
				Assert.True(Equals(mode.value, SceneManager.Instance.nowSceneInfo[mode.key]), string.Join(" ", mode.taps) + ": " + SceneManager.Instance.nowSceneInfo[mode.key]);
				if (mode.type.Equals(network)) { Assert.True(Loop.RunUntil(() => Text("StatusLabel") == "Now Matching...", 5)); }
			}
		}

		[Fact]
		public void TheShareButtonsPostAndTheDebugPopupOpensTheDebugPage() {
			System.Environment.SetEnvironmentVariable("BACKGAMMONACE_FACEBOOK_USER", "4242:Dora");
			Title();
			Click("TwitterButton");
			// The last started activity carries the tweet intent in its extra; that intent's text
			// field holds the message.
			var tweet = (AndroidJavaObject)AndroidJavaObject.StartedActivities.Last().fields["android.intent.extra.INTENT"];
			Assert.StartsWith("BackgammonAce is a exciting online backgammon game!", (string)tweet.fields["android.intent.extra.TEXT"]);
			Click("FacebookButton");
			Assert.Equal("http://goo.gl/lCpi3g", Facebook.FB.Posts.Last()[0]);

			Click("DebugButton");
			Click("GoDebugButton");
			Assert.True(Loop.RunUntil(() => Application.loadedLevel == 2, 5));
			Assert.Contains("/debug/index?", (string)SceneManager.Instance.nowSceneInfo["url"]);
		}

		[Fact]
		public void MusicSwitchedOnAfterAStartWithMusicOffPlaysTheTitleTrack() {
			// Music is switched off in prefs before the title starts; Commands.Screen lists a
			// music line for each track played.
			GameBGM.SetPlayerPrefs(false);
			Title();
			Loop.Run(0.2f); // the title starts its music after a delay
			Assert.DoesNotContain("music ", Commands.Screen());
			Click("OptionButton");
			Assert.True(Loop.RunUntil(() => Application.loadedLevel == 6, 5));
			Click("MusicSwitchOff");
			Assert.Contains("music title\n", Commands.Screen());
		}

		[Fact]
		public void BackAsksBeforeQuittingAndHelpOpensTheHelpPage() {
			Title();
			// Commands.Back sends the back key: Cancel keeps the app running, while Quit sets
			// QuitRequested.
			Commands.Back();
			Assert.True(Loop.RunUntil(() => Text("AlertMessageLabel") == "Are you sure you want to quit?", 5));
			Click("AlertButton2"); // Cancel
			Assert.False(Loop.QuitRequested);
			Commands.Back();
			Click("AlertButton0"); // Quit
			Assert.True(Loop.QuitRequested);

			// Help opens the web scene (2) on the help page.
			Click("HelpButton");
			Assert.True(Loop.RunUntil(() => Application.loadedLevel == 2, 5));
			Assert.Contains("/misc/help?", (string)SceneManager.Instance.nowSceneInfo["url"]);
		}
	}
}
