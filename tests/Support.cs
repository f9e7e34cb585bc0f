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
		protected readonly BackgammonServer.Server Server = BackgammonServer.Server.Start();

		public override void Dispose() {
			base.Dispose();
			Server.Dispose();
		}
	}
}
