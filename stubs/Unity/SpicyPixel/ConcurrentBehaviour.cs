// Stand-in for SpicyPixel's Concurrency Kit: a behaviour whose taskFactory runs posted coroutines on the loop's thread.
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

namespace SpicyPixel.Threading {
	public class ConcurrentBehaviour : MonoBehaviour {
		Tasks.BehaviourTaskFactory factory;

		protected TaskFactory taskFactory { get {
			if (factory == null || factory.Owner != this) { factory = new Tasks.BehaviourTaskFactory(this); }
			return factory;
		}}
	}
}

namespace SpicyPixel.Threading.Tasks {
	public class BehaviourTaskFactory : TaskFactory {
		public readonly MonoBehaviour Owner;
		public BehaviourTaskFactory(MonoBehaviour owner) { Owner = owner; }
	}

	public static class TaskFactoryExtensions {
		// The returned task completes when the coroutine has run to its end on the loop's thread.
		public static Task StartNew(this TaskFactory factory, IEnumerator routine) {
			var done = new TaskCompletionSource<bool>();
			var owner = ((BehaviourTaskFactory)factory).Owner;
			Loop.Post(() => {
				if (owner == null) { done.TrySetResult(false); return; }
				owner.StartCoroutine(Run(routine, done));
			});
			return done.Task;
		}

		static IEnumerator Run(IEnumerator routine, TaskCompletionSource<bool> done) {
			try {
				while (routine.MoveNext()) { yield return routine.Current; }
			} finally {
				done.TrySetResult(true);
			}
		}
	}
}
