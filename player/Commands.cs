// The player's typed commands: click NAME, touch X Y, drag X1 Y1 X2 Y2, type NAME TEXT, url unity:..., wait SECONDS, screen, back, quit.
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
			case "click":
				if (!UICamera.Click(Find(words[1]))) { Console.WriteLine("click: " + words[1] + " does not take clicks now"); }
				break;
			case "touch": Report("touch", UICamera.Touch(Point(words, 1))); break;
			case "drag": Report("drag", UICamera.Drag(Point(words, 1), Point(words, 3))); break;
			case "type":
				var input = Find(words[1]).GetComponent<UIInput>();
				input.text = string.Join(" ", words.Skip(2));
				input.Submit();
				break;
			case "url": UnityEngine.Object.FindObjectOfType<UniWebView>().Follow(words[1]); break;
			case "screen": Console.Write(Screen()); break;
			case "back": Back(); break;
			default: Console.WriteLine("unknown command: " + words[0]); break;
			}
		} catch (Exception e) {
			Console.WriteLine(words[0] + ": " + e.Message);
		}
	}

	// The phone's Back key, pressed for one frame.
	public static void Back() {
		Application.platform = RuntimePlatform.Android;
		Input.SetKey(KeyCode.Escape, true);
		Loop.Step(1f / 30f);
		Input.SetKey(KeyCode.Escape, false);
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static Vector3 Point(string[] words, int at) { return new Vector3(Number(words[at]), Number(words[at + 1]), 0); }

	static void Report(string command, GameObject hit) {
		Console.WriteLine(command + ": " + (hit == null ? "nothing there" : NGUITools.GetHierarchy(hit)));
	}

	// An active GameObject by name, or by a path a/b/c from a root object.
	public static GameObject Find(string nameOrPath) {
		var go = GameObject.Find(nameOrPath);
		if (go == null) { throw new ArgumentException("no active object " + nameOrPath); }
		return go;
	}

	// Every active label with its text, sprite (with its sprite name), thrown die (with its number), texture and collider, at its world position;
	// a shown web view's url and page.
	public static string Screen() {
		var lines = UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.gameObject.activeInHierarchy && l.enabled)
			.Select(l => Line("label", l) + " \"" + l.text + "\"")
			.Concat(UnityEngine.Object.FindObjectsOfType<UISprite>().Where(Shown).Select(s => Line("sprite", s) + (string.IsNullOrEmpty(s.spriteName) ? "" : " [" + s.spriteName + "]")))
			.Concat(UnityEngine.Object.FindObjectsOfType<DiceEffect>().Where(OnBoard).Select(d => Line("dice", d) + " " + d.Number))
			.Concat(UnityEngine.Object.FindObjectsOfType<UITexture>().Where(Shown).Select(t => Line("texture", t)))
			.Concat(UnityEngine.Object.FindObjectsOfType<Collider>().Where(Shown).Select(c => Line("collider", c)))
			.Concat(UnityEngine.Object.FindObjectsOfType<GameBGM>().Where(b => b.IsPlaying()).Select(b => "music " + b.audio.clip.name))
			.Concat(UnityEngine.Object.FindObjectsOfType<UniWebView>().Where(w => w.shown).Select(w => "webview " + w.url + "\n" + w.text));
		return string.Concat(lines.OrderBy(l => l, StringComparer.Ordinal).Select(l => l + "\n"));
	}

	// A die counts once it lies on the board (dismissed dice are thrown off it).
	static bool OnBoard(DiceEffect d) {
		var board = UnityEngine.Object.FindObjectOfType<Board>();
		if (board == null || !d.gameObject.activeInHierarchy || d.Number <= 0) { return false; }
		var p = d.transform.position;
		return board.GetComponent<Collider>().bounds.Contains(new Vector3(p.x, p.y, board.transform.position.z));
	}

	static bool Shown(Behaviour b) { return b.gameObject.activeInHierarchy && b.enabled; }
	static bool Shown(Collider c) { return c.gameObject.activeInHierarchy && c.enabled; }

	static string Line(string kind, Component c) {
		var p = c.transform.position;
		return string.Format(CultureInfo.InvariantCulture, "{0} {1} ({2:0.###}, {3:0.###})", kind, NGUITools.GetHierarchy(c.gameObject), p.x, p.y);
	}
}
