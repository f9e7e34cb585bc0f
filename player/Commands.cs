// The player's typed commands: click NAME, touch X Y, drag X1 Y1 X2 Y2, type NAME TEXT, url unity:..., wait SECONDS, screen, quit.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class Commands {
	public bool Quit;
	float waitUntil;

	public bool Waiting { get { return Time.time < waitUntil; } }

	public void Run(string line) {
		var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) { return; }
		try {
			switch (words[0]) {
			case "quit": Quit = true; break;
			case "wait": waitUntil = Time.time + Number(words[1]); break;
			case "click": Click(Find(words[1])); break;
			default: Console.WriteLine("unknown command: " + words[0]); break;
			}
		} catch (Exception e) {
			Console.WriteLine(words[0] + ": " + e.Message);
		}
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// A GameObject by name, or by a path a/b/c from a root object.
	public static GameObject Find(string nameOrPath) {
		var go = GameObject.Find(nameOrPath);
		if (go == null) { throw new ArgumentException("no active object " + nameOrPath); }
		return go;
	}

	public static void Click(GameObject go) {
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
