using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the start's own levels in a fresh copy of game/, frame by frame with a fixed time step, and
/// clicks the controls that OnGUI drew.
/// </summary>
public sealed class Harness : IDisposable {
	public static readonly string GameFolder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../game"));
	public readonly string Root = Path.Combine(Path.GetTempPath(), "replay-" + Guid.NewGuid().ToString("N"));
	public readonly StringWriter Output = new StringWriter();
	readonly string oldDirectory = Directory.GetCurrentDirectory();
	readonly TextWriter oldOut = Console.Out;
	StringBuilder launched;

	public Harness (string webPlayerUrl = null, Action<string> prepare = null, bool toGameLevel = true) {
		foreach (string file in Directory.GetFiles(GameFolder, "*", SearchOption.AllDirectories)) {
			string copy = Path.Combine(Root, Path.GetRelativePath(GameFolder, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			if (new FileInfo(file).LinkTarget != null) File.CreateSymbolicLink(copy, file); else File.Copy(file, copy);
		}
		if (prepare != null) prepare(Root);
		Directory.SetCurrentDirectory(Root);
		Console.SetOut(Output);
		Scenes.Start(webPlayerUrl);
		Engine.Frame(1f / 30);
		if (toGameLevel) Run(1.2f);
	}

	public void Dispose () {
		Console.SetOut(oldOut);
		Directory.SetCurrentDirectory(oldDirectory);
		Directory.Delete(Root, true);
	}

	public static T Find<T> () where T : Component {
		return Engine.objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
	}

	public GameController Controller { get { return Find<GameController>(); } }

	public void Run (float seconds) {
		for (int i = 0; i < seconds * 30; i++) Engine.Frame(1f / 30);
	}

	/// <summary>
	/// Runs frames until done; in real time where game time must keep pace with a server.
	/// </summary>
	public void Until (Func<bool> done, bool realTime = false) {
		Stopwatch clock = Stopwatch.StartNew();
		while (!done()) {
			Assert.True(clock.Elapsed.TotalSeconds < 120, "timed out\n" + string.Join("\n", Engine.Controls));
			Engine.Frame(1f / 30);
			if (realTime) Thread.Sleep(33);
		}
	}

	/// <summary>
	/// The last frame's control lines that contain the text.
	/// </summary>
	public string[] Shown (string text) {
		return Engine.Controls.Where(c => c.Contains(text)).ToArray();
	}

	public static Rect RectOf (string control) {
		float[] r = control.Split(' ').First(w => w.Count(ch => ch == ',') == 3).Split(',').Select(float.Parse).ToArray();
		return new Rect(r[0], r[1], r[2], r[3]);
	}

	/// <summary>
	/// Clicks the middle of the first control drawn with that text (or kind), then runs one frame.
	/// </summary>
	public void Click (string text) {
		string[] shown = Shown(text);
		Assert.True(shown.Length > 0, "not shown: " + text + "\n" + string.Join("\n", Engine.Controls));
		Rect r = RectOf(shown[0]);
		Click(r.x + r.width / 2, r.y + r.height / 2);
	}

	public void Click (float x, float y) {
		Engine.Click(x, y);
		Engine.Frame(1f / 30);
	}

	public void LoadGame (string box = "BOX Sample Game.txt") {
		Click(box);
		Click("\"Load Game\"");
		Until(() => Controller.state == State.Game);
	}

	/// <summary>
	/// Runs the start itself in its own process, with these arguments, from a copy of game/.
	/// </summary>
	public Process Launch (string arguments) {
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "ReplayPlayer.dll") + "\" " + arguments) {
			WorkingDirectory = Root, RedirectStandardInput = true, RedirectStandardOutput = true
		};
		Process process = Process.Start(info);
		StringBuilder output = new StringBuilder();
		process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
		process.BeginOutputReadLine();
		launched = output;
		return process;
	}

	/// <summary>
	/// Types show into the launched start until what it prints holds the text.
	/// </summary>
	public string ShowUntil (Process process, string text) {
		for (int i = 0; i < 100; i++) {
			process.StandardInput.WriteLine("show");
			Thread.Sleep(200);
			lock (launched) {
				string all = launched.ToString();
				if (all.Contains(text)) return all;
			}
		}
		lock (launched) Assert.Fail("not shown: " + text + "\n" + launched);
		return null;
	}
}
