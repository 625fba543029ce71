/*
 * Serves a folder over local HTTP and starts the game as a web player at that address. The player
 * then reads its index and files over HTTP instead of the local disk. Frames run in real time
 * because the responses arrive from a background thread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

public class WebPlayerTests {
	/// <summary>
	/// Serves the folder's files on 127.0.0.1; returns the URL a web player there would have.
	/// </summary>
	static string Serve (string folder) {
		// Binding port 0 finds a free port, which is released so the HTTP listener can take it.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string site = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(site);
		listener.Start();
		new Thread(() => {
			while (true) {
				HttpListenerContext context = listener.GetContext();
				// Names are unescaped so that spaces in file names map to the files on disk; a
				// missing file gets 404.
				string file = Path.Combine(folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')));
				if (File.Exists(file)) context.Response.OutputStream.Write(File.ReadAllBytes(file)); else context.Response.StatusCode = 404;
				context.Response.Close();
			}
		}) { IsBackground = true }.Start();
		return site + "Replay.unity3d";
	}

	[Fact]
	public void Web_player_lists_the_index_and_loads_a_game_over_HTTP () {
		string url = Serve(Harness.GameFolder);
		using (Harness h = new Harness(url)) {
			h.Until(() => h.Shown("SelectionGrid").Length == 2, true);
			h.LoadGame("BOX Short Game.txt");
			// Data files are fetched from the same folder as Replay.unity3d.
			Assert.Contains("Loading files from web: " + url.Replace("Replay.unity3d", "DataFiles/BOX Short Game.txt"), h.Output.ToString());
			Assert.NotEmpty(h.Shown("\"Called Game Riverton Owls v Lakeside Herons\""));
		}
	}

	[Fact]
	public void Web_player_without_an_index_shows_the_D01_error () {
		// This folder has no index, so the request for it returns 404.
		using (Harness h = new Harness(Serve(Path.Combine(Harness.GameFolder, "Billboards")))) {
			h.Until(() => h.Controller.state == State.Error, true);
			h.Run(0.1f);
			Assert.NotEmpty(h.Shown("\"Error Code D01 - Problem loading BOX index file\\n404 Not Found\""));
		}
	}
}
