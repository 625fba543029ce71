/*
 * Covers recording playback to a video and the JPEG encoder. The recording tests enable recording
 * by hand, set the record screen's values by clicking its arrows, and play to the end. Then
 * ffprobe counts the frames of the encoded video and compares them with the screenshot count. The
 * encoder test compares a decoded JPEG with the source pixels, flipping rows because Unity stores
 * them bottom-up.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using StbImageSharp;
using UnityEngine;
using Xunit;

public class RecordTests {
	static int FrameCount (string video) {
		// ffprobe decodes the first video stream and prints only its frame count; int.Parse throws
		// if nothing is printed.
		Process ffprobe = Process.Start(new ProcessStartInfo("ffprobe", "-v error -count_frames -select_streams v:0 -show_entries stream=nb_read_frames -of csv=p=0 \"" + video + "\"") { RedirectStandardOutput = true });
		string count = ffprobe.StandardOutput.ReadToEnd();
		ffprobe.WaitForExit();
		return int.Parse(count.Trim());
	}

	[Fact]
	public void Recording_the_top_of_an_inning_makes_a_video_of_every_screenshot () {
		using (Harness h = new Harness()) {
			h.LoadGame();
			// What the -ytube flag sets.
			h.Controller.videoRecordingEnabled = true;
			h.Run(0.1f);
			h.Click("Button(RecordMovieButtonOff)");
			for (int i = 0; i < 18; i++) h.Click(225, 505);
			Assert.NotEmpty(h.Shown("Box 240,480,60,50 \"2\""));
			h.Click("\"Top\"");
			string screenshots = Path.Combine(h.Root, "PersistentData");
			h.Until(() => h.Controller.state == State.End);
			int shots = Directory.GetFiles(screenshots, "*.png").Length;
			// A range is checked because the number of screenshots depends on frame timing.
			Assert.InRange(shots, 10, 30);
			h.Run(0.1f);
			Assert.NotEmpty(h.Shown("\"Processing Video\""));
			h.Until(() => h.Shown("\"YouTube Uploader\"").Length > 0);
			// The video must hold one frame per screenshot, and the images are removed after
			// encoding.
			Assert.Equal(shots, FrameCount(Path.Combine(h.Root, "ReplayVideo.mp4")));
			Assert.DoesNotContain(Directory.GetFiles(screenshots), f => f.EndsWith(".png") || f.EndsWith(".jpg"));
			h.Click("\"Cancel\"");
			h.Run(0.1f);
			Assert.Empty(h.Shown("YouTube Uploader"));
			Assert.NotEmpty(h.Shown("Group(ScoreboardBG)"));
			// Play after a recording keeps the slider's pace of 1 s a play: at most one play in 0.7 s.
			h.Click(675, 68);
			h.Until(() => h.Controller.gameEvents[h.Controller.currentGameEventIndex].text == "*** TOP OF THE 2ND ***");
			// The jump leaves playback paused, so this press resumes it.
			h.Click(1175, 720);
			int index = h.Controller.currentGameEventIndex;
			h.Run(0.7f);
			Assert.InRange(h.Controller.currentGameEventIndex, index, index + 1);
		}
	}

	[Fact]
	public void Record_screen_keeps_the_inning_and_frame_rate_in_range () {
		using (Harness h = new Harness()) {
			h.LoadGame("BOX Short Game.txt");
			h.Controller.videoRecordingEnabled = true;
			h.Run(0.1f);
			h.Click("Button(RecordMovieButtonOff)");
			// More clicks are made than the range is wide, so the box must stop at its limits of 1
			// and 60.
			for (int i = 0; i < 25; i++) h.Click(225, 505);
			Assert.NotEmpty(h.Shown("Box 240,480,60,50 \"1\""));
			for (int i = 0; i < 70; i++) h.Click(315, 505);
			Assert.NotEmpty(h.Shown("Box 240,480,60,50 \"60\""));
			h.Click(225, 365);
			Assert.NotEmpty(h.Shown("Box 240,340,60,50 \"1\""));
			Assert.NotEmpty(h.Shown("\"Whole Inning\""));
			// The short game ends after the top of the 2nd, so the inning stops at 2 and the Whole
			// Inning choice disappears.
			for (int i = 0; i < 3; i++) h.Click(315, 365);
			Assert.NotEmpty(h.Shown("Box 240,340,60,50 \"2\""));
			Assert.NotEmpty(h.Shown("\"(No Bottom Inning)\""));
			Assert.Empty(h.Shown("\"Whole Inning\""));
			h.Click("\"Cancel\"");
			Assert.Equal(State.Game, h.Controller.state);
		}
	}

	static byte[] Encode (Texture2D picture, float quality) {
		JPGEncoder encoder = new JPGEncoder(picture, quality);
		while (!encoder.isDone) Thread.Sleep(1);
		return encoder.GetBytes();
	}

	[Fact]
	public void JPGEncoder_output_decodes_to_the_picture_right_way_up () {
		// Unity keeps rows bottom-up: the upper half (the first rows of the JPEG) is red.
		Texture2D picture = new Texture2D(42, 26);
		for (int i = 0; i < 42 * 26; i++) {
			// Rows 13 to 25 of the 26 are the upper half; green rises with x, from 0 at x 0 to 205
			// at x 41.
			bool top = i / 42 >= 13;
			picture.pixels[i * 4] = (byte)(top ? 220 : 20);
			picture.pixels[i * 4 + 1] = (byte)(i % 42 * 5);
			picture.pixels[i * 4 + 2] = (byte)(top ? 20 : 220);
		}
		byte[] jpeg = Encode(picture, 90);
		ImageResult image = ImageResult.FromMemory(jpeg, ColorComponents.RedGreenBlue);
		Assert.Equal(new[] { 42, 26 }, new[] { image.Width, image.Height });
		double error = 0;
		for (int y = 0; y < 26; y++) {
			for (int x = 0; x < 42; x++) {
				// Decoded row y is compared with Unity row 25 - y, so a picture that is upside
				// down would add a large error.
				for (int c = 0; c < 3; c++) error += Math.Abs(image.Data[(y * 42 + x) * 3 + c] - picture.pixels[((25 - y) * 42 + x) * 4 + c]);
			}
		}
		// The average error per channel must stay within 6 of the 0 to 255 range, and the first
		// decoded pixel must be red.
		Assert.InRange(error / (42 * 26 * 3), 0, 6);
		Assert.True(image.Data[0] > 180 && image.Data[2] < 60);
		Assert.True(Encode(picture, 10).Length < jpeg.Length);
	}
}
