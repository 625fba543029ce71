/*
 * Exercises the upload screen against a local service that accepts a single account. Upload
 * redirects the game's fixed service addresses to that server through WWW_REDIRECT, loads the
 * short game, and supplies a video file. It then types the credentials and presses Upload; the
 * tests then read the message box until sign-in and upload are done.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class UploadTests {
	/// <summary>
	/// Starts the stand-in service, points the game's fixed YouTube addresses at it, then fills in the
	/// upload screen that a finished recording opens and presses Upload.
	/// </summary>
	static YouTubeServer Upload (Harness h, string username, string password, byte[] video) {
		// Port 0 lets the server take a free port, which is read back from Port.
		YouTubeServer server = new YouTubeServer(0, "fan@example.com", "secret", Path.Combine(h.Root, "uploads"));
		new Thread(server.Serve) { IsBackground = true }.Start();
		Environment.SetEnvironmentVariable("WWW_REDIRECT", "https://www.google.com=http://127.0.0.1:" + server.Port + " https://uploads.gdata.youtube.com=http://127.0.0.1:" + server.Port);
		h.LoadGame("BOX Short Game.txt");
		File.WriteAllBytes(Path.Combine(h.Root, "ReplayVideo.mp4"), video);
		// Pointing videoPath at this file makes the uploader send known bytes without recording.
		Harness.Find<ScreenshotMovie>().videoPath = Path.Combine(h.Root, "ReplayVideo.mp4");
		h.Run(0.1f);
		h.Click("TextField 337,95,");
		Engine.Type(username);
		h.Click("PasswordField");
		Engine.Type(password);
		h.Run(0.1f);
		h.Click("\"Upload\"");
		return server;
	}

	static string Message (Harness h) {
		return h.Shown("Label(BoxText)").Single().Split('"')[1];
	}

	[Fact]
	public void Upload_signs_in_sends_the_video_and_opens_its_link () {
		using (Harness h = new Harness()) {
			byte[] video = new byte[40000];
			new Random(7).NextBytes(video);
			YouTubeServer server = Upload(h, "fan@example.com", "secret", video);
			// The server answers in real time, so frames are paced to real time while the message
			// shows progress.
			h.Until(() => Message(h) != "Authorizing..." && Message(h) != "Uploading...", true);
			server.Stop();
			Assert.Equal("Upload complete", Message(h));
			Assert.Equal("fan", Harness.Find<YouTubeUploader>().youtubeUser);
			// Random(7) gives the same bytes on every run, and the stored upload must match them
			// exactly.
			Assert.Equal(video, File.ReadAllBytes(Directory.GetFiles(Path.Combine(h.Root, "uploads")).Single()));
			Assert.Contains("OpenURL: http://127.0.0.1:" + server.Port + "/watch?v=", h.Output.ToString());
			h.Click("\"Done\"");
			h.Run(0.1f);
			Assert.Empty(h.Shown("YouTube Uploader"));
		}
	}

	[Fact]
	public void A_wrong_password_fails_with_the_services_answer () {
		using (Harness h = new Harness()) {
			YouTubeServer server = Upload(h, "fan@example.com", "guess", new byte[10]);
			h.Until(() => Message(h) != "Authorizing...", true);
			server.Stop();
			// Control lines show line breaks as a backslash and n, so the expected text is escaped
			// the same way.
			Assert.Equal("Authorization failed\\nCheck gmail address and/or password\\nError=BadAuthentication\\n", Message(h));
		}
	}

	[Fact]
	public void An_empty_password_sends_nothing () {
		using (Harness h = new Harness()) {
			// The server is stopped at once, since an empty password must fail before anything is
			// sent.
			Upload(h, "fan@example.com", "", new byte[10]).Stop();
			h.Run(0.1f);
			Assert.Equal("Check youtube username / password or gmail address / password", Message(h));
			Assert.Empty(Directory.GetFiles(Path.Combine(h.Root, "uploads")));
		}
	}

	[Fact]
	public void Upload_body_starts_each_part_with_the_boundary_and_escapes_the_title () {
		string header = new GameObject("Uploader").AddComponent<YouTubeUploader>().GetHeader("Owls & Herons <3>", "d", Catagory.Games, "k", "v.mp4");
		string[] lines = header.Split("\r\n");
		Assert.Equal("----trailsinthesand98238973287", lines[0]);
		// The boundary opens the metadata part and the video part, so it appears exactly twice.
		Assert.Equal(2, lines.Count(l => l == "----trailsinthesand98238973287"));
		Assert.Contains("<media:title type=\"plain\">Owls &amp; Herons &lt;3&gt;</media:title>", header);
		// The header ends with a blank line, so the raw video bytes can follow it directly.
		Assert.EndsWith("Content-Transfer-Encoding: binary\r\n\r\n", header);
	}
}
