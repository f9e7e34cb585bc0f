// Checks that only warn: a false condition is logged and the game goes on.
using UnityEngine;

namespace VelteVia {
	public static class Assert {
		public static void Warning(bool condition, string message) {
			if (!condition) { Debug.LogWarning(message); }
		}
	}
}
