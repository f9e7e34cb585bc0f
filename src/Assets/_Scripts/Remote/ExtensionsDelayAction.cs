// this.Delay(action, seconds): the existing DelayAction, called from any behaviour.
using System;
using UnityEngine;

namespace ExtensionsDelayAction {
	public static class DelayActionExtensions {
		public static void Delay(this MonoBehaviour behaviour, Action action, float seconds) {
			DelayAction.Delay(action, seconds);
		}
	}
}
