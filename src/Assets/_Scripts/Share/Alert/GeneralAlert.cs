// Alerts the servers define ({"title", "message", "buttons": ["OK", ...]}), and raising an alert above every panel.
using System;
using System.Linq;
using UnityEngine;

public static class GeneralAlert {
	public static void Show(JSONObject alertJson) {
		Show(alertJson, null);
	}

	public static void Show(JSONObject alertJson, Action onClosed) {
		// When "buttons" is missing a single "OK" button is shown; otherwise each entry's str
		// becomes a button label.
		var buttons = alertJson.HasField("buttons") ? alertJson["buttons"].list.Select(b => b.str).ToArray() : new[] { "OK" };
		// A null title or message becomes empty text, and the pressed button's index is ignored,
		// so every button runs onClosed.
		new Alert().Show(alertJson.GetString("title") ?? string.Empty, alertJson.GetString("message") ?? string.Empty, buttons, index => {
			if (onClosed != null) { onClosed(); }
		});
	}

	public static void SetDepth(GameObject alertRoot) {
		var others = UnityEngine.Object.FindObjectsOfType<UIPanel>().Where(p => !p.transform.IsChildOf(alertRoot.transform));
		// top is the highest depth among panels outside alertRoot (0 when there are none), and
		// each panel inside gains top + 1, keeping their order: others at 3 and 7 turn alert
		// panels at 0 and 1 into 8 and 9.
		int top = others.Select(p => p.depth).DefaultIfEmpty(0).Max();
		foreach (var panel in alertRoot.GetComponentsInChildren<UIPanel>(true)) {
			panel.depth += top + 1;
		}
	}
}
