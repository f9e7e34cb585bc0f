/*
 * Opens scene 0's web sign-up page from the in-process server and follows its unity: links as a
 * web view would, then checks where the client lands. Every log message is captured from
 * construction on. This lets a test tell a refused sign-up, answered with JavaScript evaluated in
 * the page, from a login, which loads the title scene 1. The tests cover a new name, a known
 * device, empty or taken names, SNS sign-up driven by an environment variable, and logout from a
 * later web page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	// Scene 0 as the player builds it (player/WebScene.cs): the sign-up page from the server stand-in, its unity: links followed.
	public class SignUpTests : ServerTest {
		readonly List<string> log = new List<string>();

		public SignUpTests() {
			// Subscribing in the constructor catches messages from Start onward. Dispose removes
			// the handler so that later tests do not add to this list.
			Application.logMessageReceived += Log;
		}

		/// <summary>
		/// The static flag is reset by reflection because a static field keeps its value between
		/// tests in one process. Scene 0 then loads, and the page text is awaited.
		/// </summary>
		void Start() {
			// a fresh launch: the title's first information request is the launch's
			typeof(OpeningController).GetField("isFirstGetInformation", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, true);
			Scenes.Start(0, new Hashtable());
			Assert.True(Loop.RunUntil(() => WebView != null && WebView.text != null, 10), "the sign-up page never came");
		}

		public override void Dispose() {
			Application.logMessageReceived -= Log;
			Environment.SetEnvironmentVariable("BACKGAMMONACE_FACEBOOK_USER", null);
			base.Dispose();
		}

		void Log(string message, string stack, LogType type) { log.Add(message); }

		static UniWebView WebView { get { return Object.FindObjectOfType<UniWebView>(); } }

		// Follows the page's link for the action, with its NAME and uuid filled in.
		void Follow(string action, string name, string uuid) {
			// The pattern stops at the first double quote, which lifts the link out of its HTML
			// attribute.
			string link = Regex.Match(WebView.text, "unity:" + action + "[^\"]*").Value;
			// Log entries from before this point are skipped, so an earlier refusal cannot end the
			// wait.
			int seen = log.Count;
			// A link containing name=NAME&uuid=abc, with name Zoe and uuid d, becomes
			// name=Zoe&uuid=d. A null name leaves name= empty.
			WebView.Follow(Regex.Replace(link.Replace("name=NAME", "name=" + name), "uuid=[^&]*", "uuid=" + uuid));
			Loop.RunUntil(() => LoginInfo.Instance.IsLogin() || log.Skip(seen).Any(l => l.Contains("EvaluatingJavaScript")), 10);
		}

		BackgammonServer.User LoggedIn() {
			Assert.Equal(1, SceneManager.Instance.nowSceneID);
			Assert.Equal(1, Application.loadedLevel);
			// Locking the store keeps the server from changing the user while its fields are
			// compared.
			lock (Server.Store) {
				var user = Server.Store.ById(LoginInfo.Instance.id);
				Assert.Equal(user.session, LoginInfo.Instance.session);
				Assert.Equal(user.password, LoginInfo.Instance.password);
				return user;
			}
		}

		[Fact]
		public void NewNameSignsUpAndTheTitleLoads() {
			Start();
			Follow("simple_signin", "Zoe", "zoe-device");
			var user = LoggedIn();
			Assert.Equal("Zoe", user.name);
			Assert.Equal("zoe-device", user.uuid);
			Assert.True(Loop.RunUntil(() => Object.FindObjectsOfType<UILabel>().Any(l => l.text == "Welcome!"), 5), "no first-login message");
		}

		[Fact]
		public void KnownDeviceSignsInAsItsUser() {
			Start();
			int users = Server.Store.users.Count;
			Follow("simple_signin", "Someone", "alice-device");
			Assert.Equal("Alice", LoggedIn().name);
			Assert.Equal(users, Server.Store.users.Count);
		}

		[Fact]
		public void EmptyOrTakenNameIsAskedAgain() {
			Start();
			int users = Server.Store.users.Count;
			Follow("simple_signin", "", "new-device");
			Follow("simple_signin", "Bob", "new-device");
			// Each refusal evaluates the reinput script once, so the two attempts give a count of
			// two.
			Assert.Equal(2, log.Count(l => l.Contains("session_js.reinput_name()")));
			Assert.False(LoginInfo.Instance.IsLogin());
			Assert.Equal(0, SceneManager.Instance.nowSceneID);
			Assert.Equal(users, Server.Store.users.Count);
		}

		[Fact]
		public void FacebookSignsUpOnlyAsTheSetAccount() {
			Start();
			Follow("facebook_signin", null, "fb-device");
			Assert.Contains(log, l => l.Contains("window.alert('SNS Sigup Error."));
			Assert.False(LoginInfo.Instance.IsLogin());

			// The variable holds an account id and a name separated by a colon, as the asserts on
			// sns and name below show.
			Environment.SetEnvironmentVariable("BACKGAMMONACE_FACEBOOK_USER", "4242:Dora");
			Follow("facebook_signin", null, "fb-device");
			var user = LoggedIn();
			Assert.Equal("Dora", user.name);
			Assert.Equal("4242", user.sns["facebook"]);
		}

		[Fact]
		public void AWebPageLogsOutToTheSignUpScene() {
			Start();
			Follow("simple_signin", "Erin", "erin-device");
			LoggedIn();
			SceneManager.Instance.LoadNewScene(2, "url", WebServerEnvironment.Page.Help());
			Assert.True(Loop.RunUntil(() => Application.loadedLevel == 2 && WebView.text != null && WebView.text.Contains("unity:back"), 10));
			WebView.Follow("unity:logout");
			Assert.True(Loop.RunUntil(() => Application.loadedLevel == 0, 10));
			Assert.False(LoginInfo.Instance.IsLogin());
		}
	}
}
