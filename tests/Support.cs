using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide loop: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
	// Each test starts from an empty loop and its own PlayerPrefs folder, and ends everything it started.
	public abstract class LoopTest : IDisposable {
		readonly string data;

		protected LoopTest() {
			// A new GUID per test gives each test its own PlayerPrefs folder. The folder is
			// deleted recursively in Dispose.
			data = Path.Combine(Path.GetTempPath(), "backgammonace-tests-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("BACKGAMMONACE_DATA", data);
			Loop.Reset();
		}

		public virtual void Dispose() {
			Loop.Reset();
			if (Directory.Exists(data)) { Directory.Delete(data, true); }
		}
	}

	// A LoopTest with the server stand-in running in this process on current_environment.txt's ports.
	public abstract class ServerTest : LoopTest {
		/// <summary>
		/// Field initializers run before the LoopTest constructor, so the server is up before the
		/// data folder is chosen and the loop is reset.
		/// </summary>
		protected readonly BackgammonServer.Server Server = BackgammonServer.Server.Start();

		public override void Dispose() {
			// The loop is reset before the server stops.
			base.Dispose();
			Server.Dispose();
		}

		// Frames in real time (the server, the sockets and other players run in real time) until cond holds.
		protected static bool Until(Func<bool> cond, float seconds) {
			var clock = System.Diagnostics.Stopwatch.StartNew();
			// The condition is checked before each step, so a condition that already holds costs
			// no frame. A timeout returns false rather than throwing, and the caller asserts.
			while (!cond()) {
				if (clock.Elapsed.TotalSeconds > seconds) { return false; }
				Loop.Step(1 / 30f);
				// Each step of 1/30 s is matched by about the same real sleep, so the loop's time
				// keeps pace with the server and its sockets.
				System.Threading.Thread.Sleep(33);
			}
			return true;
		}
	}
}
