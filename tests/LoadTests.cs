/*
 * Checks the path from the splash banner to a playing game. Each test builds a Harness over a
 * fresh copy of game/ and reads the controls drawn in the last frame. It then either clicks them
 * in this process or drives a separately launched player with show, click and quit. Error cases
 * delete data from the copy, either before start through prepare or afterwards through Root.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LoadTests {
	[Fact]
	public void Splash_shows_its_banner_then_the_game_level_loads () {
		// With toGameLevel false the harness skips its 1.2 s run, so the splash is still up; after
		// 0.9 s there is no controller yet, and by 1.2 s the banner is gone and the list is shown.
		using (Harness h = new Harness(toGameLevel: false)) {
			Assert.Equal(new Rect(427, 256, 512, 256), Harness.RectOf(h.Shown("DrawTexture").Single()));
			h.Run(0.9f);
			Assert.Null(h.Controller);
			h.Run(0.3f);
			Assert.Empty(h.Shown("DrawTexture"));
			Assert.NotEmpty(h.Shown("\"Load Game\""));
		}
	}

	[Fact]
	public void Game_list_shows_the_BOX_files () {
		using (Harness h = new Harness()) {
			// The quoted text of each grid line is the file name; sorting makes the check
			// independent of draw order.
			string[] games = h.Shown("SelectionGrid").Select(c => c.Split('"')[1]).OrderBy(n => n).ToArray();
			Assert.Equal(new[] { "BOX Sample Game.txt", "BOX Short Game.txt" }, games);
		}
	}

	[Fact]
	public void Path_flag_lists_another_folder () {
		using (Harness h = new Harness(toGameLevel: false)) {
			Directory.CreateDirectory(Path.Combine(h.Root, "Other"));
			File.Copy(Path.Combine(h.Root, "DataFiles/BOX Short Game.txt"), Path.Combine(h.Root, "Other/BOX Other Game.txt"));
			// Flags need a real process; the copy has a new name, so finding it and not the sample
			// game shows the folder was switched.
			using (var player = h.Launch("-path Other")) {
				string shown = h.ShowUntil(player, "BOX Other Game.txt");
				Assert.DoesNotContain("BOX Sample Game.txt", shown);
				player.StandardInput.WriteLine("quit");
			}
		}
	}

	[Fact]
	public void Load_Game_reads_the_chosen_BOX_and_PAC_files_and_plays () {
		using (Harness h = new Harness()) {
			h.LoadGame("BOX Short Game.txt");
			Assert.Contains("PAC Short Game.txt", h.Output.ToString());
			Assert.Equal(State.Game, h.Controller.state);
			Assert.Equal("*** TOP OF THE 1ST ***", h.Controller.gameEvents[0].text);
			Assert.Contains("Game called after the top of the 2nd", h.Controller.gameEvents.Last().text);
		}
	}

	[Fact]
	public void Double_click_on_the_list_loads_the_game () {
		using (Harness h = new Harness()) {
			h.Click("BOX Short Game.txt");
			h.Run(0.1f);
			h.Click("BOX Short Game.txt");
			h.Until(() => h.Controller.state == State.Game);
			Assert.Contains("PAC Short Game.txt", h.Output.ToString());
		}
	}

	[Fact]
	public void File_flag_loads_that_game_and_X_returns_to_the_list () {
		using (Harness h = new Harness(toGameLevel: false)) {
			using (var player = h.Launch("-file \"DataFiles/BOX Short Game.txt\"")) {
				h.ShowUntil(player, "\"Called Game Riverton Owls v Lakeside Herons\"");
				player.StandardInput.WriteLine("click 1326 37");
				h.ShowUntil(player, "\"Load Game\"");
				player.StandardInput.WriteLine("quit");
			}
		}
	}

	[Fact]
	public void Error_screens_name_what_is_missing () {
		// Each case needs its own fresh copy because each one deletes different data, and the
		// first must do so before the game starts.
		using (Harness h = new Harness(prepare: root => Directory.Delete(Path.Combine(root, "DataFiles"), true))) {
			Assert.NotEmpty(h.Shown("Error Code 01 - No found data folder"));
		}
		using (Harness h = new Harness()) {
			File.Delete(Path.Combine(h.Root, "DataFiles/BOX Short Game.txt"));
			h.Click("BOX Short Game.txt");
			h.Click("\"Load Game\"");
			h.Run(0.1f);
			Assert.NotEmpty(h.Shown("Error Code 03 - Problem loading BOX file\\n404 Not Found"));
		}
		using (Harness h = new Harness(prepare: root => File.Delete(Path.Combine(root, "DataFiles/PAC Short Game.txt")))) {
			h.Click("BOX Short Game.txt");
			h.Click("\"Load Game\"");
			h.Run(0.1f);
			Assert.NotEmpty(h.Shown("Error Code 04 - Problem loading PAC file"));
		}
	}
}
