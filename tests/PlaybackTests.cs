/*
 * Loads the sample game and checks both the parsed event list and what playback draws. It also
 * drives the on-screen controls at fixed screen points: step, pause, speed, the commentary tab,
 * scoreboard cells and the camera. ToEvent waits until the controller reaches an event index, then
 * runs extra frames so that event's animation can finish before the assertions. Names reads the
 * player labels from the last frame.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlaybackTests {
	static string[] Names (Harness h) {
		return h.Shown("Label(PlayerName)").Select(c => c.Split('"')[1]).ToArray();
	}

	/// <summary>
	/// Runs until the event is shown and its play is over.
	/// </summary>
	static void ToEvent (Harness h, int index, float seconds = 0.8f) {
		// Until fails after 120 s, so an index that is never reached stops the test rather than
		// hanging it.
		h.Until(() => h.Controller.currentGameEventIndex == index);
		h.Run(seconds);
	}

	[Fact]
	public void Sample_game_parses_into_plays_with_bases_carried_over () {
		using (Harness h = new Harness()) {
			h.LoadGame();
			GameEvent[] events = h.Controller.gameEvents;
			Assert.Equal(49, events.Length);
			// A runner's move applies once: Brooks goes first to third and Castillo to second, and
			// they stay there for the next batter, whose name is his own.
			Assert.Equal(new[] { "Castillo", "Brooks", null, null }, new[] { events[4].playersName, events[4].firstBasePlayerName, events[4].secondBasePlayerName, events[4].thirdBasePlayerName });
			Assert.Equal(3, events[4].firstBaseMoveTo);
			foreach (GameEvent e in new[] { events[5], events[6] }) {
				// The moves are not carried over, only the runners; the other bases of event 4 are
				// null, so these values are compared exactly.
				Assert.Equal(new[] { "", "Castillo", "Brooks", "0", "-1" }, new[] { e.firstBasePlayerName, e.secondBasePlayerName, e.thirdBasePlayerName, e.homeBaseMoveTo.ToString(), e.firstBaseMoveTo.ToString() });
			}
			Assert.Equal(new[] { "Dunn", "Strikeout" }, new[] { events[5].playersName, events[5].text });
			// An inning start clears the bases; a pinch runner takes the base of the runner he replaces.
			Assert.Null(events[7].secondBasePlayerName);
			Assert.Equal("SUBSTITUTE PR- Walsh", events[17].text);
			Assert.Equal("Walsh", events[17].firstBasePlayerName);
			Assert.Equal("Walsh", events[19].firstBasePlayerName);
			// The home run flag holds from the home run until the next batter.
			Assert.Equal(new[] { false, true, true, false }, new[] { events[9], events[10], events[11], events[12] }.Select(e => e.homerun));
			// Each event points at its own commentary entry.
			for (int i = 0; i < events.Length; i++) Assert.Equal(i, events[i].commentaryIndex);
			// The home team's totals count from its first score line, in the bottom of the 1st.
			Assert.Equal(new[] { 2, 1 }, new[] { events[11].r2, events[11].h2 });
			// One entry per inning: the visitors scored 0, 2 and 1, and the home team 2, 1 and 1.
			Assert.Equal(new[] { 2, 1, 1 }, events[48].scoreArray2);
			Assert.Equal(new[] { 0, 2, 1 }, events[48].scoreArray1);
			Assert.Equal(new[] { 1, 1 }, new[] { events[48].teamAPitcherIndex, events[48].teamBPitcherIndex });
		}
	}

	[Fact]
	public void Playback_moves_players_along_the_plates_and_shows_the_play () {
		using (Harness h = new Harness()) {
			h.LoadGame();
			Engine.Move(300, 400);
			ToEvent(h, 4, 0.3f);
			Assert.Equal(new[] { "Castillo", "Brooks", "Hart" }, Names(h));
			// The base's position is read first, so that after the rest of the play the runner's
			// position can be compared exactly.
			Vector3 third = Engine.objects.First(o => o.name == "Third Base").transform.position;
			h.Run(0.5f);
			Assert.Equal(third, Engine.objects.First(o => o.active && o.name == "Brooks").transform.position);
			Assert.NotEmpty(h.Shown("\"Castillo-Double to the gap; Brooks to third\""));
			Assert.NotEmpty(h.Shown("\"TOP 1\""));
			Assert.NotEmpty(h.Shown("\"Outs: 1\""));
			Assert.NotEmpty(h.Shown("\"Exhibition Game Riverton Owls v Lakeside Herons\""));

			HomeRun(h, 10, true);
			HomeRun(h, 12, false);
			// The runner who is out leaves at once; the batter stays on first.
			ToEvent(h, 30, 0.1f);
			// Only two labels are left, so the out runner is hidden after only 0.1 s.
			Assert.Equal(new[] { "Reyes", "Moss" }, Names(h));
			ToEvent(h, 34);
			Assert.Contains("Vance", Names(h));
			ToEvent(h, 43);
			Assert.Contains("Quill", Names(h));
		}
	}

	static void HomeRun (Harness h, int index, bool lit) {
		ToEvent(h, index, 0.1f);
		Assert.Equal(lit, h.Controller.homerunBoard.enabled);
	}

	[Fact]
	public void A_runner_on_the_home_stretch_hides_the_batters_name () {
		using (Harness h = new Harness()) {
			h.LoadGame();
			ToEvent(h, 22, 0);
			// The slowest playback (its slider's left end), so the runner crosses the stretch.
			h.Click(196, 720);
			h.Until(() => h.Controller.currentGameEventIndex == 23);
			GameObject batter = Engine.objects.First(o => o.active && o.name == "Irwin");
			// The label is hidden by clearing the object's name while it stays active, so the test
			// waits on the name rather than on active.
			h.Until(() => batter.name == "");
			Assert.True(batter.active);
			Assert.Contains("Grant", Names(h));
		}
	}

	[Fact]
	public void Commentary_lists_plays_newest_first_and_its_tab_slides () {
		using (Harness h = new Harness()) {
			h.LoadGame();
			ToEvent(h, 5);
			// Play rows are 142 wide and 14 high; sorting by y puts the top row, the newest play,
			// first.
			string[] plays = h.Shown(",142,14 ").OrderBy(c => Harness.RectOf(c).y).Select(c => c.Split('"')[1]).ToArray();
			Assert.Equal(new[] { "Strikeout", "Double to the gap; Brooks to third", "at the plate", "Single to left", "Groundout to short" }, plays);
			Assert.Equal(655, Harness.RectOf(h.Shown("Box(CommentaryBGClose)").Single()).x);
			// Clicking the closed tab slides it open to x 983 within a second, and clicking again
			// slides it back to 655; precision 0 tolerates a fractional position mid-slide.
			h.Click(700, 400);
			h.Run(1);
			Assert.Equal(983, Harness.RectOf(h.Shown("Box(CommentaryBG)").Single()).x, 0);
			h.Click(1000, 400);
			h.Run(1);
			Assert.Equal(655, Harness.RectOf(h.Shown("Box(CommentaryBGClose)").Single()).x, 0);
			// Headings, comments and the final line are wide message rows, with no batter.
			h.Click(1320, 720);
			h.Until(() => h.Controller.state == State.End);
			// Message rows are 274 wide; splitting at ':' keeps only the heading part of each
			// line.
			string[] messages = h.Shown(",274,14 ").Select(c => c.Split('"')[1].Split(':')[0]).ToArray();
			Assert.Equal(new[] { "FINAL", "*** BOTTOM OF THE 3RD", "*** TOP OF THE 3RD", "*** BOTTOM OF THE 2ND ***", "*** TOP OF THE 2ND ***", "Lakeside leads 2-0", "*** BOTTOM OF THE 1ST", "*** TOP OF THE 1ST" }, messages);
			Assert.Equal("Mercer", h.Shown(",82,14 ").First().Split('"')[1]);
		}
	}

	[Fact]
	public void Scoreboard_shows_the_runs_and_an_inning_cell_jumps_there () {
		using (Harness h = new Harness()) {
			h.LoadGame();
			h.Click(1320, 720);
			h.Until(() => h.Controller.state == State.End);
			// Each entry is the rect, then the quoted text; rows are told apart by y, 53 for the
			// visitors and 76 for the home team.
			string[] board = h.Shown("Label(Scoreboard)").Select(c => c.Split(' ')[1] + " " + c.Split('"')[1]).ToArray();
			Assert.Contains("437,53,300,30 Riverton Owls", board);
			Assert.Contains("437,76,300,30 Lakeside Herons", board);
			// Skip(1) drops the team name cell; the next five cells are the three innings and two
			// totals.
			Assert.Equal(new[] { "0", "2", "1", "3", "7" }, board.Where(b => b.Contains(",53,")).Skip(1).Take(5).Select(b => b.Split(' ')[1]));
			Assert.Equal(new[] { "2", "1", "1", "4", "5" }, board.Where(b => b.Contains(",76,")).Skip(1).Take(5).Select(b => b.Split(' ')[1]));
			// The point lies in the home row and in the 2nd inning's column, so playback jumps to
			// that half inning and pauses there.
			h.Click(675, 91);
			h.Until(() => h.Controller.gameEvents[h.Controller.currentGameEventIndex].text == "*** BOTTOM OF THE 2ND ***");
			Assert.Equal(State.Paused, h.Controller.state);
		}
	}

	[Fact]
	public void Playback_controls_step_pause_and_keep_the_speed () {
		using (Harness h = new Harness()) {
			h.LoadGame();
			ToEvent(h, 3, 0);
			h.Click(1175, 720);
			Assert.Equal(State.Paused, h.Controller.state);
			h.Run(3);
			Assert.Equal(3, h.Controller.currentGameEventIndex);
			// Each forward step goes to the next inning start, 3 to 7 to 15; the back step returns
			// to 7, then to the start and to the last event.
			h.Click(1260, 720);
			h.Click(1260, 720);
			Assert.Equal(15, h.Controller.currentGameEventIndex);
			h.Click(1090, 720);
			Assert.Equal(7, h.Controller.currentGameEventIndex);
			h.Click(1030, 720);
			Assert.Equal(0, h.Controller.currentGameEventIndex);
			h.Click(1320, 720);
			Assert.Equal(48, h.Controller.currentGameEventIndex);
			// This point is 310 pixels right of the slider's left end and gives a delay of about
			// 5.5.
			h.Click(195 + 310, 720);
			Assert.Equal(5.5f, h.Controller.playbackDelay, 1);
			h.Click(1175, 720);
			Assert.Equal(State.Game, h.Controller.state);

			// Reloading the scenes still keeps the delay, so the speed survives a restart.
			Scenes.Start(null);
			h.Run(1.2f);
			Assert.Equal(5.5f, h.Controller.playbackDelay, 1);
		}
	}

	[Fact]
	public void The_end_rolls_up_the_box_score () {
		using (Harness h = new Harness()) {
			h.LoadGame();
			h.Click(1320, 720);
			h.Until(() => h.Controller.state == State.End);
			float start = Harness.RectOf(h.Shown("Group(ScoreboardBG)").Single()).y;
			h.Run(2);
			// The box score's group moves up as time runs, so its y after two seconds is smaller.
			Assert.True(Harness.RectOf(h.Shown("Group(ScoreboardBG)").Single()).y < start);
			string[] rows = h.Shown("Label ").Select(c => c.Split('"')[1]).ToArray();
			Assert.Contains("TOTALS             15  3  7  3", rows);
			Assert.Contains("Pinch runner: Walsh for Fisher (2nd).", rows);
		}
	}

	[Fact]
	public void X_returns_to_the_game_list () {
		using (Harness h = new Harness()) {
			h.LoadGame();
			h.Click("\"X\"");
			h.Run(0.1f);
			Assert.NotEmpty(h.Shown("\"Load Game\""));
			// Pressing X must not leave an XedOut entry in the saved preferences file.
			Assert.DoesNotContain("XedOut", File.ReadAllText(Path.Combine(h.Root, "PersistentData/PlayerPrefs.txt")));
		}
	}

	[Fact]
	public void Camera_changes_position_by_button_and_keys_and_tilts_with_the_mouse () {
		using (Harness h = new Harness()) {
			h.LoadGame();
			Transform rig = Harness.Find<CameraPosition>().transform;
			// Each press changes the label to the next angle and moves the rig to the marker
			// object of the same name; the digit key selects an angle directly.
			h.Click("\"Camera Angle 1\"");
			h.Run(0.1f);
			Assert.NotEmpty(h.Shown("\"Camera Angle 2\""));
			Assert.Equal(Engine.objects.First(o => o.name == "Along First Base").transform.position, rig.position);
			Engine.Key("3");
			h.Run(0.1f);
			Assert.NotEmpty(h.Shown("\"Camera Angle 3\""));
			Assert.Equal(Engine.objects.First(o => o.name == "High Over Second").transform.position, rig.position);
			Quaternion before = Camera.main.transform.rotation;
			// Moving the mouse near the top edge must change the camera's rotation.
			Engine.Move(1300, 50);
			h.Run(0.1f);
			Assert.NotEqual(before, Camera.main.transform.rotation);
		}
	}
}
