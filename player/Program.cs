using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start, in the part of the Unity player: builds the levels, then runs about 30 frames a second
/// on the commands typed on standard input (click X Y, move X Y, key K, type TEXT, show, quit).
/// </summary>
public static class Program {
	const float FrameTime = 1f / 30;

	public static int Main (string[] args) {
		string webPlayerUrl = null;
		for (int i = 0; i < args.Length - 1; i++) {
			if (args[i] == "-webplayer") webPlayerUrl = args[i + 1];
		}
		Scenes.Start(webPlayerUrl);

		ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
		Thread reader = new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
			commands.Enqueue("quit");
		});
		reader.IsBackground = true;
		reader.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double last = 0;
		while (true) {
			string command;
			// A click or a key takes a frame of its own.
			while (commands.TryDequeue(out command)) {
				if (command.Trim() == "quit") return 0;
				if (Run(command)) break;
			}
			double now = clock.Elapsed.TotalSeconds;
			Engine.Frame((float)(now - last));
			last = now;
			double wait = FrameTime - (clock.Elapsed.TotalSeconds - now);
			if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
		}
	}

	/// <summary>
	/// Carries out one command; true when it is an event for the next frame.
	/// </summary>
	static bool Run (string command) {
		string[] words = command.Trim().Split(' ');
		float x, y;
		switch (words[0]) {
			case "click":
			case "move":
				if (words.Length < 3 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) {
					Console.WriteLine("usage: " + words[0] + " X Y");
					return false;
				}
				if (words[0] == "click") Engine.Click(x, y); else Engine.Move(x, y);
				return words[0] == "click";
			case "key":
				if (words.Length > 1) Engine.Key(words[1]);
				return true;
			case "type":
				Engine.Type(command.TrimStart().Length > 5 ? command.TrimStart().Substring(5) : string.Empty);
				return false;
			case "show":
				foreach (string control in Engine.Controls) Console.WriteLine(control);
				Console.WriteLine("--");
				return false;
			case "":
				return false;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				return false;
		}
	}
}
