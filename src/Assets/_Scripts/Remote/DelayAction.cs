/*
 * Runs an action once after a delay. Delay creates a throwaway GameObject carrying this component,
 * starts a coroutine that waits with WaitForSeconds (scaled game time), then runs the action and
 * destroys the host object.
 */
using System;
using System.Collections;
using UnityEngine;

public class DelayAction : MonoBehaviour {
	Action action;

	public static void Delay(Action action, float delay) {
		var go = new GameObject();

		var dd = go.AddComponent<DelayAction>();
		dd._Delay(()=>{
			action();
			Destroy(go);
		}, delay);
	}

	public void _Delay(Action action, float delay) {
		this.action = action;
		StartCoroutine (__Delay(action, delay));
	}

	private IEnumerator __Delay(Action action, float delay) {
		yield return new WaitForSeconds(delay);
		action();
	}
}
