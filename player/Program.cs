// The start: what Unity's player does for BackgammonAce. Loads scene 0 (or --scene N with --info key=value),
// then runs frames in real time and reads typed commands from stdin between frames (see Commands).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program {
	public static int Main(string[] args) {
		int scene = 0;
		var info = new Hashtable();
		for (int i = 0; i < args.Length; i++) {
			// A value that fails to parse falls through to the usage error rather than being
			// skipped.
			if (args[i] == "--scene" && i + 1 < args.Length && int.TryParse(args[i + 1], out scene)) {
				i++;
			} else if (args[i] == "--info" && i + 1 < args.Length && args[i + 1].Contains("=")) {
				// The split keeps at most two parts, so "a=b=c" stores key "a" with value "b=c".
				var kv = args[++i].Split(new[] { '=' }, 2);
				int n;
				// For example "level=3" stores the int 3 and "room_id=42" stores the string "42".
				info[kv[0]] = int.TryParse(kv[1], out n) && !kv[0].EndsWith("_id") ? (object)n : kv[1]; // ids stay strings, as the game reads them
			} else {
				Console.Error.WriteLine("usage: player [--scene N] [--info key=value ...]");
				return 2;
			}
		}
		var lines = new BlockingCollection<string>();
		var reader = new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) { lines.Add(line); }
			// End of input queues "quit", so closing stdin ends the frame loop.
			lines.Add("quit");
		}) { IsBackground = true };
		reader.Start();

		Scenes.Start(scene, info);
		var commands = new Commands();
		var clock = Stopwatch.StartNew();
		const float frame = 1f / 30f;
		long frames = 0;
		while (!commands.Quit && !Loop.QuitRequested) { // the quit command, or the game's Application.Quit
			Loop.Step(frame);
			frames++;
			string line;
			// Stops taking lines once a command waits; the rest stay queued for later frames.
			while (!commands.Quit && !commands.Waiting && lines.TryTake(out line)) {
				commands.Run(line);
			}
			// The target time is frame count times 33.3 ms; after 30 frames, 950 ms elapsed sleeps
			// 50 ms. When behind, no sleep happens and frames are not skipped.
			var ahead = frames * frame * 1000 - clock.ElapsedMilliseconds;
			if (ahead > 0) { Thread.Sleep((int)ahead); }
		}
		Console.Out.Flush();
		// The game's socket threads are foreground threads, as in Unity: end the process as the player does.
		Environment.Exit(0);
		return 0;
	}
}
