/*
 * Runs the friend scene as Alice against a live notice server and a raw socket client as Bob,
 * checking challenges, following, telops and server notices through what the UI shows. Start signs
 * Alice in through PlayerPrefs, optionally connects Bob and waits until the server's store sees
 * him, then opens scene 7 and waits for Alice to reach the server. Server lines arrive in real
 * time on other threads, so Until pumps frames while polling, Bob's lines queue up from a reader
 * thread, and store reads lock Server.Store.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	// Scene 7 as the player builds it, signed in as Alice (id 1), with the notice server; Bob (id 2) is a bare notice client.
	public class FriendTests : ServerTest {
		TcpClient bob;
		StreamWriter toBob;
		/// <summary>
		/// Filled by the reader thread with one split line per entry; BobGets drains it.
		/// </summary>
		readonly BlockingCollection<string[]> bobGot = new BlockingCollection<string[]>();

		void Start(bool bobOnline) {
			PlayerPrefs.SetString("login_info_id", "1");
			PlayerPrefs.SetString("login_info_session", "alice-session");
			if (bobOnline) {
				bob = new TcpClient("127.0.0.1", (int)Server.Environment["tcpip_notice_port"]);
				toBob = new StreamWriter(bob.GetStream()) { AutoFlush = true, NewLine = "\n" };
				var lines = new StreamReader(bob.GetStream());
				new Thread(() => { try { for (string l; (l = lines.ReadLine()) != null;) bobGot.Add(l.Split(' ')); } catch (Exception) { } }) { IsBackground = true }.Start(); // ends when the socket closes
				// Bob registers as user 2, and the wait below makes sure the store shows him
				// online before Alice's scene starts.
				BobSays("set_user_id 2");
				BobSays("set_state opening");
				Assert.True(SpinWait.SpinUntil(() => { lock (Server.Store) return Server.Store.ById("2").state == "opening"; }, 5000));
			}
			Scenes.Start(7, new Hashtable());
			Assert.True(Until(() => { lock (Server.Store) return Server.Store.ById("1").notice != null; }), "Alice never reached the notice server");
		}

		/// <summary>
		/// Each line is framed as "b", its length and a space: "set_user_id 2" goes as "b13
		/// set_user_id 2".
		/// </summary>
		void BobSays(string line) { toBob.WriteLine("b" + line.Length + " " + line); }

		// Runs frames until cond holds, for up to 10 s of real time: the notice server's lines come in real time.
		static bool Until(Func<bool> cond) {
			for (DateTime end = DateTime.Now.AddSeconds(10); !cond(); Thread.Sleep(10)) {
				if (DateTime.Now > end) return false;
				// Each pass runs 0.1 s of frames and sleeps 10 ms, until the condition holds or
				// the deadline passes.
				Loop.Run(0.1f);
			}
			return true;
		}

		// The next line Bob gets with this command.
		string[] BobGets(string command) {
			string[] line = null;
			// Lines with other commands are taken and dropped; index 1 is the command, index 2
			// onward its arguments.
			Assert.True(Until(() => bobGot.TryTake(out line) && line[1] == command), "Bob got no " + command);
			return line;
		}

		void Click(string path) {
			Assert.True(Until(() => GameObject.Find(path) != null), path + " never showed");
			// Half a second of frames after the click lets the UI react.
			Assert.True(UICamera.Click(GameObject.Find(path)), path + " took no click");
			Loop.Run(0.5f);
		}

		static string[] Labels() { return Object.FindObjectsOfType<UILabel>().Where(l => l.gameObject.activeInHierarchy).Select(l => l.text).ToArray(); }

		static bool Shows(string text) { return Until(() => Labels().Contains(text)); }

		// Alice challenges Bob for 10 minutes from her friend list.
		string[] Challenge() {
			// Alice must follow Bob for his cell and challenge button to show.
			lock (Server.Store) Server.Store.ById("1").follows.Add("2");
			Start(true);
			Click("FriendCell/ChallengeButton");
			Click("AlertButton0");
			string[] challenge = BobGets("challenge");
			// Fields 3 to 7 carry Alice's id and name, 1620, the mode and its label; field 8 is an
			// escaped accept URL with the challenge id.
			Assert.Equal(new[] { "1", "Alice", "1620", "bg_t600:0", "10min" }, challenge.Skip(3).Take(5));
			Assert.StartsWith("accept_challenge?challenge_id=" + challenge[2] + "&user_id=1", WWW.UnEscapeURL(challenge[8]));
			return challenge;
		}

		[Fact]
		public void AnAcceptedChallengeStartsTheFriendMatchForBoth() {
			string[] challenge = Challenge();
			BobSays("accept_challenge " + challenge[2] + " 1 bg_t600:0");
			string[] start = BobGets("game_start");
			Assert.Equal(new[] { "1", "bg_t600:0" }, start.Skip(3));

			// Scene 3 gets the match id from game_start, Bob's id, the mode and the friend flag.
			Assert.True(Until(() => SceneManager.Instance.nowSceneID == 3));
			Hashtable info = SceneManager.Instance.nowSceneInfo;
			Assert.Equal(new object[] { start[2], "2", "bg_t600:0", true }, new[] { info["matching_id"], info["user_id"], info["game_mode"], info["friend"] });
		}

		[Fact]
		public void ARejectedOrUnansweredChallengeTellsTheChallengerWhy() {
			string[] challenge = Challenge();
			BobSays("reject_challenge " + challenge[2] + " 1 bg_t600:0 reject");
			Assert.True(Shows("Your challenge has been rejected"));

			// not answered: withdrawn after 60 seconds
			Loop.Run(3);
			Click("FriendCell/ChallengeButton");
			Click("AlertButton0");
			challenge = BobGets("challenge");
			// 62 seconds of frames in 0.25 s steps pass the 60-second limit, so Alice withdraws
			// the challenge.
			Loop.Run(62, 0.25f);
			Assert.Equal(new[] { challenge[2], "1" }, BobGets("cancel_challenge").Skip(2));

			bob.Close();
			// Once Bob's socket closes the server drops his notice link, and a new challenge
			// reports him offline.
			Assert.True(SpinWait.SpinUntil(() => { lock (Server.Store) return Server.Store.ById("2").notice == null; }, 5000));
			NoticeManager.Instance.Challenge("2", "bg_t180:0");
			Assert.True(Shows("The player is not online."));
		}

		[Fact]
		public void FollowingAndUnfollowingShowInTheLists() {
			Start(false);
			Assert.True(Shows("0 Following"));
			Click("FindFriendButton");
			GameObject.Find("NameInput").GetComponent<UIInput>().text = "bo";
			Click("SearchButton");
			Click("FindFriendPopup(Clone)/FriendList/FriendGrid/FriendCell/FollowButton");
			Assert.True(Until(() => { lock (Server.Store) return Server.Store.ById("1").follows.SequenceEqual(new[] { "2" }); }));
			Click("CloseButton");
			Assert.True(Shows("1 Following"));
			Assert.Contains("Bob", Labels());

			// Follower changes are made in the store directly; each press of the followers button
			// reloads the list.
			lock (Server.Store) Server.Store.ById("2").follows.Add("1");
			Click("FollowerButton");
			Assert.True(Shows("1 Followers"));
			lock (Server.Store) Server.Store.ById("2").follows.Clear();
			Click("FollowerButton");
			Assert.True(Shows("0 Followers"));
			Assert.DoesNotContain("Bob", Labels());
		}

		[Fact]
		public void ATelopShowsAndTheServerAnswersGetTelopWithIt() {
			Start(true);
			Server.Notice.Telop("Maintenance at 3:00");
			Assert.True(Shows("Maintenance at 3:00"));
			BobSays("get_telop");
			// Bob receives the telop URL-encoded, with spaces as "+" and the colon as "%3a".
			Assert.Equal("Maintenance+at+3%3a00", BobGets("telop")[2]);
		}

		[Fact]
		public void NoticesAlertsAndErrorsTypedOnTheServerShow() {
			Start(false);
			// Announce sends raw notice commands: show and hide by id, an alert with title and
			// message, an error with a reason.
			Server.Notice.Announce("show_notice id=n1|message=Maintenance at 3:00|action=no_action");
			Assert.True(Shows("Maintenance at 3:00"));
			Server.Notice.Announce("hide_notice id=n1");
			Assert.True(Until(() => !Labels().Contains("Maintenance at 3:00")));
			Server.Notice.Announce("alert title=Maintenance|message=Back at 4:00");
			Assert.True(Shows("Back at 4:00") && Labels().Contains("Maintenance"));
			Server.Notice.Announce("error reason=The server is busy");
			Assert.True(Shows("The server is busy"));
		}

		// The clients stop first, so that their threads end when the server closes their sockets.
		public override void Dispose() {
			foreach (GameTCPIP tcpip in Object.FindObjectsOfType<GameTCPIP>()) tcpip.StopProcess();
			if (bob != null) bob.Close();
			base.Dispose();
		}
	}
}
