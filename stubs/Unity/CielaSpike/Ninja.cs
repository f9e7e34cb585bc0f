// Stand-in for "Thread Ninja" (CielaSpike): a coroutine that runs on a worker thread until it yields Ninja.JumpToUnity.
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

namespace CielaSpike {
	public static class Ninja {
		public static readonly object JumpToUnity = new object();
		public static readonly object JumpBack = new object();
	}

	public static class ThreadNinjaMonoBehaviourExtensions {
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine) {
			return behaviour.StartCoroutine(Run(routine));
		}

		// Runs on the loop: background stretches go to the thread pool while this waits frame by frame.
		static IEnumerator Run(IEnumerator routine) {
			bool background = true;
			while (true) {
				if (background) {
					// Counted as a load in flight, so frames stepped without sleeping wait for the worker as they wait for a WWW.
					System.Threading.Interlocked.Increment(ref Loop.wwwInFlight);
					var step = Task.Run(() => {
						try {
							while (routine.MoveNext()) {
								if (routine.Current == Ninja.JumpToUnity) { return true; }
							}
							return false;
						} finally {
							System.Threading.Interlocked.Decrement(ref Loop.wwwInFlight);
							Loop.Wake();
						}
					});
					while (!step.IsCompleted) { yield return null; }
					if (!step.Result) { yield break; }
					background = false;
				} else {
					if (!routine.MoveNext()) { yield break; }
					if (routine.Current == Ninja.JumpBack) { background = true; }
					else if (routine.Current != Ninja.JumpToUnity) { yield return routine.Current; }
				}
			}
		}
	}
}
