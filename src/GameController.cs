/*
 * Plays back a recorded baseball game in a Unity scene from two text files: a box-score file, and
 * a play-by-play file at the same address with "BOX " replaced by "PAC ". Start builds the list of
 * box files from a web index, a local folder or a -file argument. ReadFiles loads both texts, and
 * ParseData walks the '#'-separated play-by-play lines, gathering scoreboard, runner and
 * commentary state in shared fields that PushPac snapshots into GameEvent objects. Update then
 * starts UpdatePlayback once per playbackDelay to advance currentGameEventIndex and move pooled
 * player objects between the plates, while OnGUI draws the screen for the current State. Parsing
 * must finish before any in-game state is entered, because the GUI and Update index gameEvents
 * directly.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using Array = UnityScript.Lang.Array;

[Serializable]
public class GameController : MonoBehaviour {

	public State state = State.SelectFile;
	
	/// <summary>
	/// Set in the inspector as a path relative to the folder above Application.dataPath; Awake
	/// makes it absolute, and the -path or -file arguments in Start replace it outright.
	/// </summary>
	public string dataFileDirectory;
	
	public GUISkin guiSkin;

	/// <summary>
	/// Four transforms indexed 0 to 3. The batter spawns at plates[3] and runners at plates[0], [1]
	/// and [2]; a move code n routes a player along the plates up to index n-1, so code 4 always
	/// ends at plates[3].
	/// </summary>
	public Transform[] plates;
	
	public GameObject pitcherPlayer;
	
	/// <summary>
	/// Fixed pool reused by Spawn and Remove. One play needs at most four objects (batter and three
	/// runners), and Spawn returns null once every object is active.
	/// </summary>
	public GameObject[] playerCache;
	
	public Renderer homerunBoard;
	
	/// <summary>
	/// The slider passes delayMax as its left value and delayMin as its right, so dragging right
	/// shortens the gap between plays. UpdatePlayback also uses delayMax to back-date lastPlayTime
	/// so that an event without text is passed over on the next frame.
	/// </summary>
	public float delayMin = 1;
	public float delayMax = 10;

	/// <summary>
	/// Names shown in the file list; boxSelection indexes into it whenever ReadFiles is called with
	/// an empty path.
	/// </summary>
	private string[] boxFiles;
	
	/// <summary>
	/// Raw file contents kept from ReadFiles until ParseData splits them on '\r'.
	/// </summary>
	private string boxText;
	private string pacText;
		
	private string teamAName = string.Empty;
	public string[] teamAPitchers;

	private string teamBName = string.Empty;
	public string[] teamBPitchers;

	private string gameHeading;
	
	private int boxSelection;
	private Vector2 boxScrollPosition;
	
	
	/// <summary>
	/// Text shown by DisplayError, made of an error code and the loader's message.
	/// </summary>
	private string errorCode;
	
	/// <summary>
	/// The commentary panel's x eases toward comentaryTabTarget every frame; a click on the panel
	/// toggles the target between 655 and 983, and Update copies the target into screenRect.width.
	/// </summary>
	private Rect comentaryTabRect;
	private float comentaryTabTarget;
	private Vector2 commentaryScrollPosition;
	
	private Rect fileSelectTabRect;
	private float fileSelectTabTarget = 0;
	
	/// <summary>
	/// Starts with y at Screen.height, below the visible area, and DisplayBoxScores eases it up to
	/// 19% of the screen height once the game ends.
	/// </summary>
	private Rect boxDisplayTabRect;
	private float boxDisplayTabTarget;
	private Vector2 boxDisplayScrollPosition;
	
	/// <summary>
	/// Time of the last click on the file-select screen; a second click within 0.3 seconds loads
	/// the selected file.
	/// </summary>
	private float doubleClickTime = 0;

	/// <summary>
	/// Area tested against the mouse for advert hovering and clicks; its width follows
	/// comentaryTabTarget, so it ends where the commentary panel is headed.
	/// </summary>
	private Rect screenRect = new Rect(0, 120, 700, 550);

	/// <summary>
	/// Seconds between plays. Awake restores it from PlayerPrefs and the slider saves it on every
	/// change; UpdatePlayback divides it into movement, commentary and clean-up phases.
	/// </summary>
	public float playbackDelay = 0.5f;
	
	
	/// <summary>
	/// UpdatePlayback increments this before reading the event, so playback starting from 0 first
	/// animates event 1.
	/// </summary>
	public int currentGameEventIndex = 0;
	/// <summary>
	/// Start time of the current play. Update starts the next play once Time.time is more than
	/// playbackDelay past it, and UpdatePlayback may move it back or forward to shorten or lengthen
	/// that wait.
	/// </summary>
	private float lastPlayTime;
	
	/// <summary>
	/// Last value written to PlayerPrefs, so the slider writes only when its value actually
	/// changes.
	/// </summary>
	private float lastPlaybackDelay;

	/// <summary>
	/// One snapshot per pushed play, filled by PushPac(true) at the end of ParseData; every in-game
	/// GUI path reads it by index.
	/// </summary>
	public GameEvent[] gameEvents;
	
	/////
	//// Comentary display
	///
	private int commentaryGameEventIndex;
	
	
	/////
	//// Box Score Display
	/// 
	private BoxScoreLine[] boxScoreText;
	
	/// <summary>
	/// Commentary rows in play order; each GameEvent stores the index of the newest row that
	/// existed when it was pushed, and DisplayComentaryTab draws backwards from that index.
	/// </summary>
	private CommentaryText[] commentaryText;

	/////
	/// Adverts
	///
	private Advert lastAdvert;

	
	/////
	//// Record One Inning
	///
	private int recordingInning = 1;
	/// <summary>
	/// Set by RecordOneInning. Update ends the recording once the current event's inning passes
	/// recordingInning or, with recordHalfInning set, once the half differs from recordingTop.
	/// </summary>
	private bool recordingTop = true;
	private bool recordHalfInning = true;
	
	/// <summary>
	/// Also serves as the upload state: DisplayYoutubeUpload and StartAuthTimer compare it with
	/// literal texts such as "Authorizing...", "Uploading..." and "Upload complete", so changing
	/// one of those texts means changing every comparison.
	/// </summary>
	private string uploadMessage = "Enter your youtube login details or gmail address and password";
	private string username = string.Empty;
	private string password = string.Empty;
	private string title = "Baseball Replay Video";
	private string description = "Baseball replay video";
	private string tags = "baseball, strat-0-matic";
	
	/////
	//// Batch from command line
	///
	private string[] args;
	
	public YouTubeUploader youtubeUploader;
	
	/// <summary>
	/// Shows the record button in the game menu; the -ytube command-line argument turns it on.
	/// </summary>
	public bool videoRecordingEnabled = false;
	
	public CameraPosition cameraPosition;
	
	
	/////
	//// Random temporary variables
	///
	int inning = 0;
	/// <summary>
	/// These fields are the parser's running state: ParseData resets most of them, each record type
	/// updates some, and PushPac copies them into a new GameEvent. inning and inningTop are not
	/// reset, so after parsing they hold the game's last half inning, which DisplayScoreboardTab
	/// and UpdatePlayback both read.
	/// </summary>
	bool inningTop = true;
	string text = string.Empty;
	int teamAPitcherIndex = 0;
	int teamBPitcherIndex = 0;
	bool substitutePitcher = false;
	string playersName = string.Empty;
	string diceRoll = string.Empty;
	string split = string.Empty;
	string pitches = string.Empty;
	/// <summary>
	/// UnityScript Arrays of per-inning runs for team A (top halves) and team B (bottom halves),
	/// replaced as a whole by each score record.
	/// </summary>
	Array scoreArray1;
	Array scoreArray2;
	int r1 = 0;
	int h1 = 0;
	int e1 = 0;
	int r2 = 0;
	int h2 = 0;
	int e2 = 0;
	string outs = "0";
	bool isBold = false;
	string style;
	
	/// <summary>
	/// Set by type-31 records for the batting half; the play records use them to tell a batter's
	/// own line from a runner's line, and the flags are cleared after each push.
	/// </summary>
	bool runnerOnFirstBase = false;
	bool runnerOnSecondBase = false;
	bool runnerOnThirdBase = false;
	
	/// <summary>
	/// The parser's view of who stands on each base while it follows runner codes; PushPac reads
	/// them only to build the commentary's runners line.
	/// </summary>
	string firstBasePlayerName = string.Empty;
	string secondBasePlayerName = string.Empty;
	string thirdBasePlayerName = string.Empty;
	
	/// <summary>
	/// Move codes for the batter and each base, -1 meaning no movement was recorded; the next
	/// pushed event works out its base occupants from these codes.
	/// </summary>
	int homeBaseMoveTo = -1;
	int firstBaseMoveTo = -1;
	int secondBaseMoveTo = -1;
	int thirdBaseMoveTo = -1;
	
	Array boxTempArray;
	Array pacTempArray;
	Array commentaryTempArray;
	
	/// <summary>
	/// Returned to 0 after every play or commentary record; within a group it decides whether new
	/// text starts fresh, joins with a space, or joins with '*'.
	/// </summary>
	int commentaryIndex = 0;
	/// <summary>
	/// True when the latest group was closed by a commentary record (types 33 to 39), which makes
	/// PushPac store a message row instead of a batter row.
	/// </summary>
	bool commentaryRecord = false;
	bool homerun = false;
	
	ScreenshotMovie screenshotMovie;
	
	/// <summary>
	/// In the web player, the page's base address followed by "DataFiles/"; the index and the
	/// chosen box file are both fetched relative to it.
	/// </summary>
	string serverDataURL = string.Empty;
	
	/// <summary>
	/// Awake runs before Start, so the -path and -file arguments parsed there override the combined
	/// path made here.
	/// </summary>
	public virtual void Awake () {
		dataFileDirectory = Application.dataPath + "/../" + dataFileDirectory;
		
		// Update and OnGUI use this component on every frame, so the same GameObject has to carry
		// a ScreenshotMovie.
		screenshotMovie = (ScreenshotMovie)GetComponent(typeof(ScreenshotMovie));
		
		comentaryTabRect=new Rect (973, 127, 369, 560);
		comentaryTabTarget=655;
		fileSelectTabRect=new Rect (Screen.width * 0.95f, Screen.height * 0.1f, Screen.width * 0.35f, Screen.height * 0.8f);
		fileSelectTabTarget=0;
		// The box-score panel starts just below the screen and slides up to 19% of the height when
		// DisplayBoxScores runs.
		boxDisplayTabRect=new Rect (10, Screen.height, Screen.width * 0.65f, Screen.height * 0.69f);
		boxDisplayTabTarget=Screen.height * 0.19f;
		scoreArray1 = new Array();
		scoreArray2 = new Array();
		boxTempArray = new Array();
		pacTempArray = new Array();
		
		// The delay saved by the slider in an earlier session wins over the inspector value.
		if(PlayerPrefs.HasKey("playbackDelay")) playbackDelay=PlayerPrefs.GetFloat("playbackDelay");
	}
	
	/// <summary>
	/// Runs as a coroutine so the web player can wait for the index download; every path ends by
	/// setting SelectFile, Error or ReadingFiles.
	/// </summary>
	public virtual IEnumerator Start () {
		Debug.Log("EVLARIA2 - Starting up!");
		if(Application.isWebPlayer)
		{
			// The game list waits behind the loading message until the index has arrived.
			state = State.ReadingFiles;
			// absoluteURL is the full address of the player and srcValue its file name as given in
			// the page, so removing the latter's length from the end leaves the folder address.
			string fullURL = Application.absoluteURL;
			string remainder = Application.srcValue;
			serverDataURL = fullURL.Substring(0, fullURL.Length - remainder.Length);
			
			serverDataURL = serverDataURL + "DataFiles/";
			Debug.Log ("Server URL:" + serverDataURL);
			
			string url = serverDataURL + "index.txt";		
			Debug.Log ("Index URL:" + url);
			
			var www = new WWW(url);
			yield return www;
			if (www.error == null) 
			{
				Debug.Log ("Index data:" + www.text);
				// Each line of the index becomes one entry of the file list and is appended to
				// serverDataURL unchanged when loaded.
				boxFiles = www.text.Split('\n');
			} else {
				state = State.Error;
				errorCode = "Error Code D01 - Problem loading BOX index file\n" + www.error;
				yield break;
			}			
		} else {
			// Flags are read in pairs with their value; the loop stops one short of the end so
			// args[i+1] stays in range, which means a flag in last position is ignored.
			args = System.Environment.GetCommandLineArgs();
		
			for(int i=0;i<args.Length-1;i++)
			{
				if(args[i] == "-fps")
				{
					// int.Parse throws on a value that is not a whole number.
					screenshotMovie.frameRate = int.Parse(args[i+1]);
				} else if(args[i] == "-path")
				{
					dataFileDirectory = args[i+1];
				} else if(args[i] == "-file")
				{
					// The file's directory becomes dataFileDirectory and the file loads at once,
					// skipping the file list.
					dataFileDirectory = Path.GetDirectoryName(args[i+1]);
					// The X button sets this key before reloading the scene; while it is set the
					// -file argument is skipped, so the reload shows the file list instead of the
					// same game again.
					if(PlayerPrefs.HasKey("XedOut")) break;
					StartCoroutine(ReadFiles(args[i+1]));
					state = State.ReadingFiles;
					yield break;
				} else if(args[i] == "-ytube")
				{
					videoRecordingEnabled = true;
				}
			}
			
			// Deleting the key here means only the reload straight after an X click skips the
			// -file argument.
			PlayerPrefs.DeleteKey("XedOut");
		
			if(Directory.Exists(dataFileDirectory))
			{
				Array tempBoxFiles = new Array();
				string[] files = Directory.GetFiles(dataFileDirectory);
				foreach(string file in files)
				{
					// Only names containing "BOX" are listed, and the directory plus one separator
					// character is cut off to leave the bare name, which ReadFiles joins back on.
					if(file.Contains("BOX")) tempBoxFiles.Add(file.Remove(0, dataFileDirectory.Length+1));
				}
				
				boxFiles = (string[])tempBoxFiles.ToBuiltin(typeof(string));
			} else {
				state = State.Error;
				errorCode = "Error Code 01 - No found data folder\n\n" + dataFileDirectory;
				yield break;
			}
			
		}
		state = State.SelectFile;
	}
	
	/// <summary>
	/// Playback freezes while a video is post-processed, while the record-inning screen is open, or
	/// while a finished video waits for upload (videoPath set but no recording running).
	/// </summary>
	public virtual void Update () {
		if(screenshotMovie.postProcessing || state == State.RecordOneInningScreen) return;
		if(screenshotMovie.videoPath != string.Empty && !screenshotMovie.recordingStarted) return;
		
		screenRect.width = comentaryTabTarget;
	
		// UpdatePlayback resets lastPlayTime before its first yield, so this condition starts at
		// most one play per interval; it is started by name so that
		// StopCoroutine("UpdatePlayback") elsewhere can halt it.
		if((state==State.Game || state==State.RecordOneInning) && Time.time-lastPlayTime > playbackDelay) 
			StartCoroutine("UpdatePlayback");
		
		// Runs after the play is started, so the first event outside the chosen inning or half
		// ends the recording by sending ConvertToJPG to the ScreenshotMovie and switching to End.
		if(state==State.RecordOneInning && (gameEvents[currentGameEventIndex].inning > recordingInning || (recordHalfInning && gameEvents[currentGameEventIndex].inningTop != recordingTop)))
		{
			SendMessage("ConvertToJPG");
			state = State.End;
		}
			
		// Casts a ray from the main camera through the mouse for up to 1000 units; GetComponent
		// returns null for any hit object without an Advert, which clears lastAdvert.
		if((state==State.Game || state==State.Paused) && screenRect.Contains(Input.mousePosition))
		{
			RaycastHit hit = new RaycastHit();
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if(Physics.Raycast(ray, out hit, 1000))
			{
				lastAdvert = (Advert)hit.collider.gameObject.GetComponent(typeof(Advert));
			} else {
				lastAdvert = null;
			}
			
			// A left click while hovering an advert opens its url with the platform's URL handler.
			if(Input.GetMouseButtonDown(0) && lastAdvert) Application.OpenURL(lastAdvert.url);
			
			homerunBoard.enabled = gameEvents[currentGameEventIndex].homerun;
		} else {
			lastAdvert = null;
		}

		if(state == State.SelectFile)
		{	
			if(Input.GetMouseButtonDown(0))
			{
				// A click within 0.3 seconds of the previous one loads the highlighted file, the
				// same as the Load Game button; a slower click only records its time.
				if((Time.time - doubleClickTime) < 0.3f)
				{

					StartCoroutine(ReadFiles(string.Empty));
					state = State.ReadingFiles;
				} else doubleClickTime = Time.time;
			}
		}
	}
	
	/// <summary>
	/// Post-processing and a pending upload take over the whole screen, checked in that order;
	/// otherwise the State picks the panels. Later GUI calls draw over earlier ones, so the order
	/// of calls inside each case sets the layering.
	/// </summary>
	public virtual void OnGUI () {
		GUI.skin = guiSkin;
		
		if(screenshotMovie.postProcessing)
		{
			DisplayPostProcessingBar();
		} else if(screenshotMovie.videoPath != string.Empty && !screenshotMovie.recordingStarted) {
			DisplayYoutubeUpload();
		} else {
			switch(state)
			{
				case State.SelectFile:
					DisplayFileSelect();
					break;
					
				case State.ReadingFiles:
					DisplayLoadingMessage();
					break;
					
				case State.Game:
					DisplayNames();
					DisplayComentaryTab();
					DisplayGameMenu();
					DisplayScoreboardTab();
					DisplayPlaybackControls();
					InGameDisplay();
					break;
					
				case State.Paused:
					DisplayNames();
					DisplayComentaryTab();
					DisplayGameMenu();
					DisplayScoreboardTab();
					DisplayPlaybackControls();
					InGameDisplay();
					break;
					
				// At the end the box score takes the place of the names and in-game overlay.
				case State.End:
					DisplayComentaryTab();
					DisplayGameMenu();
					DisplayScoreboardTab();
					DisplayPlaybackControls();
					DisplayBoxScores();
					break;
					
				case State.Error:
					DisplayError();
					break;
					
				case State.RecordOneInning:
					DisplayNames();
					DisplayComentaryTab();
					DisplayGameMenu();
					DisplayScoreboardTab();
					DisplayPlaybackControls();
					InGameDisplay();
					break;
					
				case State.RecordOneInningScreen:
					DisplayNames();
					DisplayComentaryTab();
					DisplayGameMenu();
					DisplayScoreboardTab();
					DisplayRecordOneInningScreen();
					break;
			}
		}
		
	}
	public virtual void DisplayFileSelect()
	{
		GUI.Box(new Rect(Screen.width*0.2f, Screen.height*0.1f, Screen.width*0.6f, Screen.height*0.8f), "Select File");
		GUI.Box(new Rect(Screen.width*0.21f, Screen.height*0.18f, Screen.width*0.58f, Screen.height*0.7f), "Box Files");
		// Content height is 30 pixels per file, matching the one-column selection grid below, so
		// the list scrolls once the files outgrow the view.
		boxScrollPosition = GUI.BeginScrollView(new Rect(Screen.width*0.21f, Screen.height*0.26f, Screen.width*0.58f, Screen.height*0.62f), boxScrollPosition, new Rect(0, 0, 220, boxFiles.Length*30));
		boxSelection = GUI.SelectionGrid(new Rect(0, 0, Screen.width*0.56f, boxFiles.Length*30), boxSelection, boxFiles, 1);
		GUI.EndScrollView();
		
		GUI.Box(new Rect((Screen.width-300)/2, Screen.height-60, 300, 40),string.Empty);
		GUI.Box(new Rect((Screen.width-300)/2, Screen.height-60, 300, 40),string.Empty);
		
		if(GUI.Button(new Rect((Screen.width-300)/2, Screen.height-60, 300, 40), "Load Game"))
		{
			StartCoroutine(ReadFiles(string.Empty));
			state = State.ReadingFiles;
		}
	}
	/// <summary>
	/// Labels each active pooled player and the pitcher with its GameObject name, which
	/// UpdatePlayback sets to the player's name.
	/// </summary>
	public virtual void DisplayNames()
	{
		foreach(GameObject go in playerCache)
		{
			if(go.active)
			{
				// WorldToScreenPoint measures y up from the bottom while GUI measures it down from
				// the top, hence Screen.height - y; the 400-pixel label is centred by the -200
				// offset and raised by 100 pixels.
				Vector3 pos2d = Camera.main.WorldToScreenPoint(go.transform.position);
				GUI.Label(new Rect(pos2d.x -200, Screen.height - pos2d.y - 100, 400,100),go.name, "PlayerName");
			}
		}
		
		if(pitcherPlayer.activeSelf)
		{
			Vector3 pos2d = Camera.main.WorldToScreenPoint(pitcherPlayer.transform.position);
			GUI.Label(new Rect(pos2d.x -200, Screen.height - pos2d.y - 100, 400,100),pitcherPlayer.name, "PlayerName");
		}
	}
	
	public virtual void DisplayLoadingMessage()
	{
		GUI.Box(new Rect((Screen.width-300)/2, Screen.height*0.5f, 300, 50), "Loading Game...");
	}
	public virtual void DisplayError()
	{
		GUI.Box(new Rect(Screen.width*0.1f, Screen.height*0.1f, Screen.width*.8f, Screen.height*.8f), "Error");
		GUI.Box(new Rect(Screen.width*0.11f, Screen.height*0.18f, Screen.width*.78f, Screen.height*.7f), errorCode);
	}
	/// <summary>
	/// Draws the half inning, outs, play line, game heading and advert tooltip over the field.
	/// </summary>
	public virtual void InGameDisplay()
	{
		// Each text is drawn twice, first offset by 5 pixels in the LabelBlack style and then in
		// place, to give a shadow.
		if(gameEvents[currentGameEventIndex].inningTop)
		{
			GUI.Label(new Rect(25, Screen.height * 0.75f + 5, 300, 50), "TOP " + gameEvents[currentGameEventIndex].inning, "LabelBlack");
			GUI.Label(new Rect(20, Screen.height * 0.75f, 300, 50), "TOP " + gameEvents[currentGameEventIndex].inning);
		} else {
			GUI.Label(new Rect(25, Screen.height * 0.75f + 5, 300, 50), "BOTTOM " + gameEvents[currentGameEventIndex].inning, "LabelBlack");
			GUI.Label(new Rect(20, Screen.height * 0.75f, 300, 50), "BOTTOM " + gameEvents[currentGameEventIndex].inning);
		}
		GUI.Label(new Rect(25, Screen.height * 0.8f + 5, 300, 50), "Outs: " + gameEvents[currentGameEventIndex].outs, "LabelBlack");
		GUI.Label(new Rect(20, Screen.height * 0.8f, 300, 50), "Outs: " + gameEvents[currentGameEventIndex].outs);
		
		// For the first 60% of playbackDelay only the batter's name shows; after that the line
		// reads from commentaryGameEventIndex, which UpdatePlayback has already updated at about
		// 51%. With a 2-second delay the name shows alone for 1.2 seconds and the index catches up
		// at 1.02 seconds.
		if(Time.time-lastPlayTime>(this.playbackDelay*0.6f))
		{
			if(gameEvents[commentaryGameEventIndex].playersName.Length>0)
			{
				GUI.Label(new Rect(Screen.width*0.15f, Screen.height*0.8f, Screen.width*0.45f, Screen.height*0.07f), gameEvents[commentaryGameEventIndex].playersName + "-" + gameEvents[commentaryGameEventIndex].text, "ScoreboardBG");
			} else {
				GUI.Label(new Rect(Screen.width*0.15f, Screen.height*0.8f, Screen.width*0.45f, Screen.height*0.07f), gameEvents[commentaryGameEventIndex].text, "ScoreboardBG");
			}
		} else {
			GUI.Label(new Rect(Screen.width*0.15f, Screen.height*0.8f, Screen.width*0.45f, Screen.height*0.07f), gameEvents[currentGameEventIndex].playersName, "ScoreboardBG");
		}
		
		// The heading's shadow is the same box drawn 2 pixels lower and to the right in a dark
		// style.
		GUI.Box(new Rect(2,122,600,60), gameHeading, "PlayerNameBlack");
		GUI.Box(new Rect(0,120,600,60), gameHeading, "PlayerName");
		
		
		// The tooltip follows the mouse, with y flipped to GUI space, and is clamped so it stays
		// on screen.
		if(lastAdvert) GUI.Box(new Rect(Mathf.Clamp(Input.mousePosition.x - 100, 0, Screen.width-100), Mathf.Clamp((Screen.height-Input.mousePosition.y) - 50, 0, Screen.height - 50), 200, 50), lastAdvert.text, "AdvertBox");
	}
	public virtual void DisplayComentaryTab()
	{
		// Lerp with Time.deltaTime * 6 covers a fraction of the remaining distance each frame, so
		// the panel eases toward its target.
		comentaryTabRect.x = Mathf.Lerp(comentaryTabRect.x, comentaryTabTarget, Time.deltaTime * 6);
		
		GUI.BeginGroup(comentaryTabRect);
			// The whole panel is a blank button that toggles its own target position.
			if(GUI.Button(new Rect(0, 0, 307, 614), string.Empty, "Blank"))
			{
				// Any target of 716 or more counts as the 983 position, so a click there sends the
				// panel back to 655.
				if(comentaryTabTarget>=716)
				{
					comentaryTabTarget=655;
				} else {
					comentaryTabTarget=983;
				}
			}
		
		// Each of the two target positions has its own background style.
		if(comentaryTabTarget==983)
		{
			GUI.Box(new Rect(0, 0, comentaryTabRect.width, comentaryTabRect.height),string.Empty, "CommentaryBG");
		} else {
			GUI.Box(new Rect(0, 0, comentaryTabRect.width, comentaryTabRect.height),string.Empty, "CommentaryBGClose");
		}
		
		GUILayout.Space(15);
		GUILayout.BeginHorizontal();
		GUILayout.Space(46);
		
		commentaryScrollPosition = GUILayout.BeginScrollView(commentaryScrollPosition, false, true, GUILayout.Width(313), GUILayout.Height(530));
		GUILayout.BeginVertical();
		
		int newestEntry;
		// During play the list ends at the commentary row of the event whose text is on screen,
		// clamped into the row range; at the end every row is shown.
		if(state!=State.End)
		{
			newestEntry = Mathf.Clamp(gameEvents[commentaryGameEventIndex].commentaryIndex, 0, commentaryText.Length-1);
		} else {
			newestEntry = commentaryText.Length-1;
		}
		
		// Rows are drawn newest first, so the latest play sits at the top and "Start of game"
		// closes the list at the bottom.
		for(int i=newestEntry;i>=0;i--)
		{
			GUILayout.BeginHorizontal();
				GUILayout.Label(commentaryText[i].inning, commentaryText[i].style,GUILayout.Width(23), GUILayout.Height(14));
				// Batter rows split into inning, batter, dice roll and text columns drawn as
				// buttons without a handler; their widths 23+82+50+142 add to 297, the same as a
				// message row's 23+274, the runners line and the footer.
				if(commentaryText[i].batter != string.Empty)
				{
					GUILayout.Button(commentaryText[i].batter, commentaryText[i].style, GUILayout.Width(82), GUILayout.Height(14));
					GUILayout.Button(commentaryText[i].diceRoll, commentaryText[i].style, GUILayout.Width(50), GUILayout.Height(14));
					GUILayout.Button(commentaryText[i].text, commentaryText[i].style,GUILayout.Width(142), GUILayout.Height(14));
				} else {
					GUILayout.Label(commentaryText[i].text, commentaryText[i].style,GUILayout.Width(274), GUILayout.Height(14));
				}
				
			GUILayout.EndHorizontal();
			// The runners on base after the play appear on a second line in the subheading style.
			if(commentaryText[i].runners != string.Empty) 
			{
				GUILayout.Label(commentaryText[i].runners, commentaryText[i].subheadingStyle, GUILayout.Width(297), GUILayout.Height(14));
			}
		}
		
		GUILayout.Label("Start of game", "RightAligned", GUILayout.Width(297));
		
		GUILayout.EndVertical();
		GUILayout.EndScrollView();
		GUILayout.EndHorizontal();
		GUI.EndGroup();
	}
	/// <summary>
	/// Shows at most ten inning columns. Before inning 10 the headers read 1 to 9, inning 10 adds a
	/// tenth header, and from inning 11 the headers show the block of ten that the current inning
	/// falls in.
	/// </summary>
	public virtual void DisplayScoreboardTab()
	{
		bool useFirstArray = true;
		
		GUI.Box(new Rect(Screen.width*0.30f, Screen.height*0.01f, Screen.width*0.56f, Screen.height*0.153f), string.Empty, "ScoreboardBG");
		
		GUI.Label(new Rect(Screen.width*0.32f, Screen.height*0.03f, 600, 30), "Team", "Scoreboard");
		GUI.Label(new Rect(Screen.width*0.32f, Screen.height*0.069f, 300, 30), teamAName, "Scoreboard");
		GUI.Label(new Rect(Screen.width*0.32f, Screen.height*0.099f, 300, 30), teamBName, "Scoreboard");
		
		GUI.Label(new Rect(Screen.width*0.78f, Screen.height*0.03f, 300, 30), "R", "Scoreboard");
		GUI.Label(new Rect(Screen.width*0.805f, Screen.height*0.03f, 300, 30), "H", "Scoreboard");
		GUI.Label(new Rect(Screen.width*0.83f, Screen.height*0.03f, 300, 30), "E", "Scoreboard");
	
		// Integer division: inning 14 gives offset 1, so the headers read 11 to 20 and the scores
		// start at array index 10.
		int offset = gameEvents[commentaryGameEventIndex].inning / 10;
		
		int i=0;
		for(i=0;i<10;i++)
		{
			// The header rows and inning-jump buttons follow the event now shown, while the score
			// loops below run up to the parser's last inning.
			if(gameEvents[commentaryGameEventIndex].inning < 10)
			{
				if(i+1<10) GUI.Label(new Rect(Screen.width*(0.47f + 0.023f * i), 23, 30, 30), (i+1).ToString(), "Scoreboard");
			} else if(gameEvents[commentaryGameEventIndex].inning == 10)
			{
				GUI.Label(new Rect(Screen.width*(0.47f + 0.023f * i), 23, 30, 30), (i+1).ToString(), "Scoreboard");
			} else if(gameEvents[commentaryGameEventIndex].inning > 10)
			{
				GUI.Label(new Rect(Screen.width*(0.47f + 0.023f * i), 23, 30, 30), (i+1+offset*10).ToString(), "Scoreboard");
			}
		}
		
		// Both loops run up to the inning field, which holds the game's last inning after parsing,
		// and skip indexes past the end of the shown event's score arrays, so only innings
		// recorded by that event are drawn.
		if(gameEvents[commentaryGameEventIndex].inning > 10)
		{
			int column = 0;
			// From inning 11 the array index starts at offset*10 while the column count restarts
			// at 0, so array entry 10 (inning 11) goes in the first column.
			for(i=offset*10;i<inning;i++)
			{
				if(gameEvents[commentaryGameEventIndex].scoreArray1.Length>i) 
				{
					// A cell is hidden when it is the last entry of its array, holds 0, and its
					// team is batting now (top for team A, bottom for team B), unless this is the
					// final event; a half inning in progress therefore shows a blank rather than a
					// 0.
					if(i!= (gameEvents[commentaryGameEventIndex].scoreArray1.Length - 1) || gameEvents[commentaryGameEventIndex].scoreArray1[i].ToString()!="0" || gameEvents[commentaryGameEventIndex].inningTop!=useFirstArray || (gameEvents.Length - 1)==commentaryGameEventIndex)
					GUI.Label(new Rect(Screen.width*(0.47f + 0.023f * column), Screen.height*0.069f, 30, 30), gameEvents[commentaryGameEventIndex].scoreArray1[i].ToString(), "Scoreboard");
				}
				
				if(gameEvents[commentaryGameEventIndex].scoreArray2.Length>i) 
				{
					if(i!= (gameEvents[commentaryGameEventIndex].scoreArray2.Length - 1) || gameEvents[commentaryGameEventIndex].scoreArray2[i].ToString()!="0" || gameEvents[commentaryGameEventIndex].inningTop!=false || (gameEvents.Length - 1)==commentaryGameEventIndex)
						GUI.Label(new Rect(Screen.width*(0.47f + 0.023f * column), Screen.height*0.099f, 30, 30), gameEvents[commentaryGameEventIndex].scoreArray2[i].ToString(), "Scoreboard");
				}
				
				column++;
			}
		} else {
			for(i=0;i<inning;i++)
			{
				if(gameEvents[commentaryGameEventIndex].scoreArray1.Length>i) 
				{
					if(i!= (gameEvents[commentaryGameEventIndex].scoreArray1.Length - 1) || gameEvents[commentaryGameEventIndex].scoreArray1[i].ToString()!="0" || gameEvents[commentaryGameEventIndex].inningTop!=useFirstArray || (gameEvents.Length - 1)==commentaryGameEventIndex)
					GUI.Label(new Rect(Screen.width*(0.47f + 0.023f * i), Screen.height*0.069f, 30, 30), gameEvents[commentaryGameEventIndex].scoreArray1[i].ToString(), "Scoreboard");
				}
				
				if(gameEvents[commentaryGameEventIndex].scoreArray2.Length>i) 
				{
					if(i!= (gameEvents[commentaryGameEventIndex].scoreArray2.Length - 1) || gameEvents[commentaryGameEventIndex].scoreArray2[i].ToString()!="0" || gameEvents[commentaryGameEventIndex].inningTop!=false || (gameEvents.Length - 1)==commentaryGameEventIndex)
						GUI.Label(new Rect(Screen.width*(0.47f + 0.023f * i), Screen.height*0.099f, 30, 30), gameEvents[commentaryGameEventIndex].scoreArray2[i].ToString(), "Scoreboard");
				}
			}
		}
		
		if(gameEvents[commentaryGameEventIndex].inning<=10)
		{
			for(i=0;i<10;i++)
			{
				// Invisible buttons over each inning cell jump to that half inning, with the team
				// A row for top halves and the team B row for bottom halves; up to inning 10 they
				// map to innings 1 to 10.
				if(GUI.Button(new Rect(Screen.width*(0.46f + 0.023f * i), Screen.height*0.069f, 30, 30),string.Empty,"Blank")) StartCoroutine(JumpToInning(i+1, true));
				if(GUI.Button(new Rect(Screen.width*(0.46f + 0.023f * i), Screen.height*0.099f, 30, 30),string.Empty,"Blank")) StartCoroutine(JumpToInning(i+1, false));
			}
		} else {
			for(i=0;i<10;i++)
			{
				// From inning 11 the same buttons map to innings 11 to 20.
				if(GUI.Button(new Rect(Screen.width*(0.46f + 0.023f * i), Screen.height*0.069f, 30, 30),string.Empty,"Blank")) StartCoroutine(JumpToInning(i+11, true));
				if(GUI.Button(new Rect(Screen.width*(0.46f + 0.023f * i), Screen.height*0.099f, 30, 30),string.Empty,"Blank")) StartCoroutine(JumpToInning(i+11, false));
			}
		}
		// The totals columns always come from the event whose commentary is shown.
		GUI.Label(new Rect(Screen.width*0.78f, Screen.height*0.069f, 300, 30), gameEvents[commentaryGameEventIndex].r1.ToString(), "Scoreboard");
		GUI.Label(new Rect(Screen.width*0.805f, Screen.height*0.069f, 300, 30), gameEvents[commentaryGameEventIndex].h1.ToString(), "Scoreboard");
		GUI.Label(new Rect(Screen.width*0.83f, Screen.height*0.069f, 300, 30), gameEvents[commentaryGameEventIndex].e1.ToString(), "Scoreboard");
		
		GUI.Label(new Rect(Screen.width*0.78f, Screen.height*0.099f, 300, 30), gameEvents[commentaryGameEventIndex].r2.ToString(), "Scoreboard");
		GUI.Label(new Rect(Screen.width*0.805f, Screen.height*0.099f, 300, 30), gameEvents[commentaryGameEventIndex].h2.ToString(), "Scoreboard");
		GUI.Label(new Rect(Screen.width*0.83f, Screen.height*0.099f, 300, 30), gameEvents[commentaryGameEventIndex].e2.ToString(), "Scoreboard");
	}
	
	
	
	/// <summary>
	/// Draws the full-screen frame, the X button, the record button and the camera-angle button.
	/// </summary>
	public virtual void DisplayGameMenu()
	{
		GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, "MainBG");
		
		// The X button stores the XedOut key and loads scene index 1; Start reads and deletes the
		// key and skips a -file argument while it is set.
		if(GUI.Button(new Rect(Screen.width-60, 17, 40, 40), new GUIContent("X","MouseOver")))
		{
			PlayerPrefs.SetInt("XedOut", 1);
			Application.LoadLevel(1);
		}
		
		// With no recording running, the button opens the record-inning screen; while recording,
		// it sends ConvertToJPG to finish the video and pauses, but not while post-processing is
		// under way.
		if(videoRecordingEnabled)
		{
			if(!screenshotMovie.recordingStarted)
			{
				if(GUI.Button(new Rect(Screen.width-110, 17, 40, 40), new GUIContent(string.Empty,"MouseOver"), "RecordMovieButtonOff"))
				{
					state = State.RecordOneInningScreen;
				}
			} else {
				if(GUI.Button(new Rect(Screen.width-110, 17, 40, 40), new GUIContent(string.Empty,"MouseOver"), "RecordMovieButtonOn") && !screenshotMovie.postProcessing)
				{
					SendMessage("ConvertToJPG");
					state = State.Paused;
				}
			}
		}
		
		// The label shows the current angle number and each click asks cameraPosition for the next
		// one.
		if(GUI.Button(new Rect(Screen.width-130, 65, 120, 40), new GUIContent("Camera Angle " + cameraPosition.currentCameraAngle,"MouseOver")))
			cameraPosition.NextAngle();
		
	}
	/// <summary>
	/// End draws only the background and returns, so the slider and buttons respond in Game, Paused
	/// and RecordOneInning, the last of which gets no background box.
	/// </summary>
	public virtual void DisplayPlaybackControls()
	{
		if(state==State.Game) 
		{
			GUI.Box(new Rect(Screen.width*0.73f, Screen.height*0.9f, Screen.width*0.26f, Screen.height*0.08f), string.Empty, "PlaybackControlsBG");
		} else if(state==State.Paused)
		{
			GUI.Box(new Rect(Screen.width*0.73f, Screen.height*0.9f, Screen.width*0.26f, Screen.height*0.08f), string.Empty, "PlaybackControlsBGPaused");
		} else if(state==State.End) {
			GUI.Box(new Rect(Screen.width*0.73f, Screen.height*0.9f, Screen.width*0.26f, Screen.height*0.08f), string.Empty, "PlaybackControlsBG");
			return;
		}
		
		// Passing delayMax as the left value and delayMin as the right one reverses the slider,
		// and the result always stays between the two.
		playbackDelay = GUI.HorizontalSlider(new Rect(Screen.width*0.143f, Screen.height*0.915f, Screen.width*0.454f, Screen.height*0.055f), playbackDelay, delayMax, delayMin);
		
		if(playbackDelay!=lastPlaybackDelay)
		{
			PlayerPrefs.SetFloat("playbackDelay",playbackDelay);
			lastPlaybackDelay=playbackDelay;
		}
		// Rewinds to the first event; commentaryGameEventIndex catches up when the next play
		// reaches its halfway point.
		if(GUI.Button(new Rect(Screen.width*0.73f, Screen.height*0.9f, Screen.width*0.046f, Screen.height*0.08f), string.Empty, "Blank")) 
		{
			currentGameEventIndex = 0;
		}
		
		// Steps back to the nearest earlier event whose text contains "***", the same marker
		// JumpToInning uses to find the start of a half inning; the loop never goes below index 1.
		if(GUI.Button(new Rect(Screen.width*0.776f, Screen.height*0.9f, Screen.width*0.046f, Screen.height*0.08f), string.Empty, "Blank")) 
		{
			StopCoroutine("UpdatePlayback");
			// Playback is stopped first so a running play cannot overwrite the indices set here.
			for(int i=currentGameEventIndex-1;i>0;i--)
			{	
				currentGameEventIndex=i;
				commentaryGameEventIndex=i;
				
				if(gameEvents[i].text.Contains("***")){
					break;
				}
			}
		}
		
		// Toggles between Game and Paused; Update starts new plays only in Game, so Paused holds
		// the current event on screen.
		if(GUI.Button(new Rect(Screen.width*0.82f, Screen.height*0.9f, Screen.width*0.08f, Screen.height*0.08f), string.Empty, "Blank")) 
		{
			if(state==State.Game) 
			{
				state=State.Paused;
			} else if(state==State.Paused)
			{
				state=State.Game;
			}
		}
		
		// Steps forward to the next "***" event, or to the last event when there is none.
		if(GUI.Button(new Rect(Screen.width*0.9f, Screen.height*0.9f, Screen.width*0.046f, Screen.height*0.08f), string.Empty, "Blank")) 
		{
			StopCoroutine("UpdatePlayback");
			for(int i=currentGameEventIndex+1;i<gameEvents.Length;i++)
			{	
				currentGameEventIndex=i;
				commentaryGameEventIndex=i;
				
				if(gameEvents[i].text.Contains("***")){
					break;
				}
			}
		}
		
		// Jumps to the last event; the next UpdatePlayback passes the end and switches to End.
		if(GUI.Button(new Rect(Screen.width*0.946f, Screen.height*0.9f, Screen.width*0.046f, Screen.height*0.08f), string.Empty, "Blank")) 
		{
			currentGameEventIndex=gameEvents.Length-1;
			commentaryGameEventIndex=gameEvents.Length-1;
		}
	}
	public virtual void DisplayBoxScores()
	{
		
		boxDisplayTabRect.y = Mathf.Lerp(boxDisplayTabRect.y, boxDisplayTabTarget, Time.deltaTime * 6);
		
		GUI.BeginGroup(boxDisplayTabRect, string.Empty, "ScoreboardBG");
			// Each box-score line takes 15 pixels, so the scroll content is 15 times the line
			// count.
			boxDisplayScrollPosition = GUI.BeginScrollView(new Rect(10, 10, 640, 500), boxDisplayScrollPosition, new Rect(0, 0, 620, boxScoreText.Length*15));
				for(int i=0;i<boxScoreText.Length;i++)
				{
					GUI.Label(new Rect(5, 15*i, 600, 15), boxScoreText[i].text, boxScoreText[i].style);
				}
			GUI.EndScrollView();
		GUI.EndGroup();
		
	}
	
	public virtual void DisplayPostProcessingBar()
	{
		GUI.Box (new Rect(Screen.width*0.1f, Screen.height*0.4f, Screen.width*.8f, Screen.height*.1f), string.Empty, "ScoreboardBG");
		// The inner bar's width is the progress fraction times the outer width, minus a 10-pixel
		// margin on each side.
		GUI.Box (new Rect(Screen.width*0.1f+10, Screen.height*0.4f+10, Screen.width*.8f * screenshotMovie.progress - 20, Screen.height*.1f-20), string.Empty);
		GUI.Box (new Rect(Screen.width*0.1f, Screen.height*0.4f, Screen.width*.8f, Screen.height*.1f), "Processing Video", "Centered");
	}
	
	/// <summary>
	/// The text fields edit the private upload strings directly on every GUI pass.
	/// </summary>
	public virtual void DisplayYoutubeUpload()
	{
		
		GUI.Box (new Rect(Screen.width*0.2f, 10, Screen.width*.6f, 60), "YouTube Uploader", "ScoreboardBG");
		GUI.Box (new Rect(Screen.width*0.1f, 80, Screen.width*.8f, Screen.height-90), string.Empty, "ScoreboardBG");
		
		GUI.Label(new Rect(Screen.width*0.1f+20, 95, Screen.width*.8f, Screen.height*.8f), "Username");
		username = GUI.TextField(new Rect(Screen.width*0.1f+200, 95, Screen.width*.55f, 40), username);
		GUI.Label(new Rect(Screen.width*0.1f+20, 140, Screen.width*.8f, Screen.height*.8f), "Password");
		password = GUI.PasswordField(new Rect(Screen.width*0.1f+200, 140, Screen.width*.55f, 40), password, '*');
		
		GUI.Label(new Rect(Screen.width*0.1f+20, 205, Screen.width*.8f, Screen.height*.8f), "Title");
		title = GUI.TextField(new Rect(Screen.width*0.1f+200, 205, Screen.width*.55f, 40), title);
		GUI.Label(new Rect(Screen.width*0.1f+20, 250, Screen.width*.8f, Screen.height*.8f), "Description");
		description = GUI.TextArea(new Rect(Screen.width*0.1f+200, 250, Screen.width*.55f, Screen.height-480), description);
		GUI.Label(new Rect(Screen.width*0.1f+20, Screen.height -200, Screen.width*.8f, Screen.height*.8f), "Tags");
		tags = GUI.TextField(new Rect(Screen.width*0.1f+200, Screen.height -200, Screen.width*.55f, 40), tags);
		
		// After a finished upload only Done is offered; both Done and Cancel clear videoPath,
		// which ends this screen because OnGUI and Update both test it.
		if(uploadMessage!="Upload complete")
		{
			// The button is still drawn, but a click is ignored while authorization or uploading
			// is under way, which is judged from uploadMessage.
			if(GUI.Button(new Rect(Screen.width/2-220, Screen.height-135, 200, 30), "Upload") && uploadMessage!="Authorizing..." && uploadMessage!="Uploading..." && uploadMessage!="Upload complete")
			{
				StartCoroutine(UploadVideo());
			}
			if(GUI.Button(new Rect(Screen.width/2+20, Screen.height-135, 200, 30), "Cancel"))
			{
				screenshotMovie.videoPath = string.Empty;
				uploadMessage = "Enter your youtube login details or gmail address and password";
			}
		} else {
			if(GUI.Button(new Rect(Screen.width/2-100, Screen.height-135, 200, 30), "Done"))
			{
				screenshotMovie.videoPath = string.Empty;
				uploadMessage = "Enter your youtube login details or gmail address and password";
			}
		}
		
		GUI.Box (new Rect(Screen.width*0.1f+20, Screen.height-100, Screen.width*.8f-40, 80), string.Empty, "ScoreboardBG");
		GUI.Label(new Rect(Screen.width*0.1f+25, Screen.height-90, Screen.width*.8f-60, 80), uploadMessage, "BoxText");

	}
	/// <summary>
	/// Lets the user pick an inning, a half and a frame rate before recording.
	/// </summary>
	public virtual void DisplayRecordOneInningScreen()
	{
		GUI.Box (new Rect(15, Screen.height * 0.2f, Screen.width * 0.65f, Screen.height*0.65f), string.Empty, "ScoreboardBG");
		GUI.Box (new Rect(15, Screen.height * 0.2f, Screen.width * 0.65f, Screen.height*0.65f), "\nWould you like to record an inning?");

		GUI.Label(new Rect(40, 340, 200, 200), "Inning:");
		// The inning stays between 1 and the inning of the game's last event.
		if(GUI.Button(new Rect(210, 350, 30, 30), "<"))
		{
			recordingInning-=1;
			if(recordingInning<1) recordingInning=1;
		}
		GUI.Box(new Rect(240, 340, 60, 50), recordingInning.ToString());
		if(GUI.Button(new Rect(300, 350, 30, 30), ">"))
		{
			recordingInning+=1;
			if(recordingInning>gameEvents[gameEvents.Length-1].inning) recordingInning=gameEvents[gameEvents.Length-1].inning;
		}
		if(GUI.Button(new Rect(400, 340, 200, 30), "Top"))
		{
			RecordOneInning(recordingInning, true, true);
		}
		// When the game ends in the top half of the chosen inning only Top is offered, since no
		// bottom half exists in the events.
		if(recordingInning == gameEvents[gameEvents.Length-1].inning && gameEvents[gameEvents.Length-1].inningTop==true)
		{
			GUI.Box(new Rect(400, 380, 200, 30), "(No Bottom Inning)", "PlayerName");
		} else {
			if(GUI.Button(new Rect(400, 380, 200, 30), "Bottom"))
			{
				RecordOneInning(recordingInning, false, true);
			}
			// Whole Inning starts at the top with recordHalfInning off, so Update ends the
			// recording only once the inning number goes up.
			if(GUI.Button(new Rect(400, 420, 200, 30), "Whole Inning"))
			{
				RecordOneInning(recordingInning, true, false);
			}
		}
		
		GUI.Label(new Rect(40, 480, 200, 200), "Frame Rate:");
		
		// Frame rate stays between 1 and 60.
		if(GUI.Button(new Rect(210, 490, 30, 30), "<"))
		{
			screenshotMovie.frameRate -= 1;
			if(screenshotMovie.frameRate < 1) screenshotMovie.frameRate = 1;
		}
		
		GUI.Box(new Rect(240, 480, 60, 50), screenshotMovie.frameRate.ToString());
		
		if(GUI.Button(new Rect(300, 490, 30, 30), ">"))
		{
			screenshotMovie.frameRate += 1;
			if(screenshotMovie.frameRate > 60) screenshotMovie.frameRate = 60;
		}
		
		GUI.Label(new Rect(400, 470, 200, 50), "(higher frame rates take longer to process)", "PlayerName");		
		
		// Cancel goes back to Game; this screen stops playback because Update returns early while
		// it is open.
		if(GUI.Button(new Rect(250, 600, 200, 30), "Cancel"))
		{
			state = State.Game;
		}
	}

	
	
	/// <summary>
	/// Runs authorization and then the upload as coroutines on the uploader and waits for each; an
	/// empty username or password ends it before any request is made.
	/// </summary>
	public virtual IEnumerator UploadVideo()
	{
		if(username.Length == 0 || password.Length == 0)
		{
			uploadMessage = "Check youtube username / password or gmail address / password" ;
			yield break;
		}
		
		uploadMessage = "Authorizing...";
		// The timer runs alongside; if the message still reads "Authorizing..." after 30 seconds
		// it shows a failure, though the uploader's result still overwrites the message when
		// Authorize returns.
		StartCoroutine(StartAuthTimer());
		
		yield return youtubeUploader.StartCoroutine(youtubeUploader.Authorize(username, password));
		
		// A null authCode after Authorize is treated as failed authorization.
		if(youtubeUploader.authCode == null)
		{
			uploadMessage = "Authorization failed\nCheck gmail address and/or password\n" + youtubeUploader.uploadError;
			yield break;
		} else {
			uploadMessage = "Uploading...";
		}
		
		yield return youtubeUploader.StartCoroutine(youtubeUploader.Upload(title, description, Catagory.Games, tags, screenshotMovie.videoPath));
		
		// Success needs both no uploadError and a non-null uploadText.
		if(youtubeUploader.uploadError == null)
		{
			if(youtubeUploader.uploadText == null)
				uploadMessage = "Upload failed";
			else
				uploadMessage = "Upload complete";
		} else {
			// Only the &quot; and &#39; entities in the error are turned back into quotes.
			uploadMessage = "Upload failed\n" + UnEscapeURL(youtubeUploader.uploadError);
		}
	}
	
	/// <summary>
	/// Replaces characters with HTML-style entities, starting with '&amp;' so the ampersands added
	/// by the later replacements are not escaped again.
	/// </summary>
	public virtual string EscapeURL(string s)
	{
		string result = s.Replace("&","&amp;");
		result = result.Replace("#","&#23;");
		result = result.Replace("\"","&quot;");
		result = result.Replace("'","&#39;");
		result = result.Replace("<","&lt;");
		result = result.Replace(">","&gt;");
		result = result.Replace("€","&euro;");
		
		result = result.Replace(" ","&nbsp;");
		result = result.Replace("$","&#24;");
		result = result.Replace("+","&#2B;");
		result = result.Replace(",","&#2C;");
		result = result.Replace("/","&#2F;");
		result = result.Replace(":","&#3A;");
		result = result.Replace(";","&#3B;");
		result = result.Replace("=","&#3D;");
		result = result.Replace("?","&#3F;");
		result = result.Replace("@","&#40;");
		result = result.Replace("%","&#25;");
		result = result.Replace("£","&pound;");
		return result;
	}
	
	/// <summary>
	/// Undoes only the double-quote and apostrophe entities.
	/// </summary>
	public virtual string UnEscapeURL(string s)
	{
		string result = s.Replace("&quot;","\"");
		result = result.Replace("&#39;","'");
		return result;
	}
	
	/// <summary>
	/// Checks once per frame and stops as soon as uploadMessage changes from "Authorizing...".
	/// </summary>
	public virtual IEnumerator StartAuthTimer()
	{
	
		float startTime = Time.time;
		while(uploadMessage=="Authorizing...")
		{
			if(Time.time-startTime>30)
			{
				uploadMessage="Authorization failed\nCheck username/password and internet connection";
				yield break;
			}
			yield return null;
		}
	}
	
	public virtual IEnumerator ReadFiles(string path)
	{
		
		string url = "file://" + path;
		
		if(Application.isWebPlayer)
		{
			if(path == string.Empty)
			{
				url = serverDataURL + boxFiles[boxSelection];
				Debug.Log("Loading files from web: " + url);
			}
		
		} else {
			
			Debug.Log("Loading files from file system...");
			
			if(path == string.Empty)
			{
				if(Application.platform == RuntimePlatform.WindowsPlayer) 
				{
					url = "file://" + dataFileDirectory + @"\" + boxFiles[boxSelection];
				} else {
			    	url = "file://" + dataFileDirectory + @"/" + boxFiles[boxSelection];
				}
			}
		}
		
		print(url);

		WWW www = new WWW(url); 
		yield return www;
		if (www.error == null) 
		{
			boxText = www.text;
		} else {
			state = State.Error;
			errorCode = "Error Code 03 - Problem loading BOX file\n" + www.error;
			yield break;
		}
		
		// Every "BOX " in the address, directory part included, becomes "PAC ", so the two files
		// must differ only in that word.
		url = url.Replace("BOX ", "PAC ");
		print(url);
		
		www = new WWW(url); 
		yield return www;
		if (www.error == null) 
		{
			pacText = www.text;
		} else {
			state = State.Error;
			errorCode = "Error Code 04 - Problem loading PAC file\n" + www.error;
			yield break;
		}
		
		// Parsing starts only after both files have loaded; a failure on either leaves the Error
		// screen with code 03 or 04.
		StartCoroutine(ParseData());
	}
	/// <summary>
	/// Resets the parser state, keeps the box file's lines for the end screen, then reads the
	/// play-by-play lines in groups. Records whose case leaves bBreak false only update state,
	/// until a play record (13 to 22), a commentary record (33 to 39) or an unknown type closes the
	/// group, which is pushed as one GameEvent unless a record in it cleared pushToArray. It yields
	/// only at the end, so it runs to completion inside the call that starts it.
	/// </summary>
	public virtual IEnumerator ParseData()
	{
		text = string.Empty;
		teamAPitcherIndex = 0;
		teamBPitcherIndex = 0;
		substitutePitcher = false;
		playersName = string.Empty;
		diceRoll = string.Empty;
		split = string.Empty;
		pitches = string.Empty;
		scoreArray1 = new Array();
		scoreArray2 = new Array();
		r1 = 0;
		h1 = 0;
		e1 = 0;
		r2 = 0;
		h2 = 0;
		e2 = 0;
		outs = "0";
		isBold = false;
		
		runnerOnFirstBase = false;
		runnerOnSecondBase = false;
		runnerOnThirdBase = false;
		
		firstBasePlayerName = string.Empty;
		secondBasePlayerName = string.Empty;
		thirdBasePlayerName = string.Empty;
		
		homeBaseMoveTo = -1;
		firstBaseMoveTo = -1;
		secondBaseMoveTo = -1;
		thirdBaseMoveTo = -1;
	
		boxTempArray = new Array();
		pacTempArray = new Array();
		commentaryTempArray = new Array();
		
		commentaryIndex = 0;
		homerun = false;
		
		// "F999" is the default style; commentary records compare against it when deciding whether
		// to set "No pitches".
		style = "F999";
		
		// Lines are split on '\r' only, so any '\n' stays at the start of the next line.
		string[] splitPAC = this.pacText.Split('\r');
		string[] splitBOX = this.boxText.Split('\r');
		
		// Starts at 1, so the box file's first line is never shown.
		for(int i=1;i<splitBOX.Length;i++)
		{
			BoxScoreLine bsl = new BoxScoreLine(splitBOX[i], string.Empty);
			boxTempArray.Add(bsl);
		}
		// PushBox(true) copies the collected lines into boxScoreText.
		PushBox(true);
		
		for(int i=0;i<splitPAC.Length;i++)
		{
			bool bBreak = false;
			bool pushToArray = true;
			while(!bBreak)
			{
				// A record type that does not set bBreak belongs to the group that the next line
				// closes, so the loop moves on to the next line, stopping at the last one.
				string[] splitByNum = splitPAC[i].Split('#');
				
				// Field 1 is the record type; a line without '#' gets -1 and falls to default,
				// closing the group, while a non-numeric field 1 makes int.Parse throw and ends
				// the coroutine.
				int recordType = -1;
				if(splitByNum.Length > 1) recordType = int.Parse(splitByNum[1]);
				
				string inningText;
				switch(recordType)
				{
					// Type 11 is the game heading: the title is field 0, team A field 2 and team B
					// field 3, and the heading reads "title A v B".
					case 11:
						teamBName = splitByNum[3];
						teamAName = splitByNum[2];
						gameHeading = splitByNum[0] + " " + splitByNum[2] + " v " + splitByNum[3];
						break;
						
					// Score record: fields 4 up to Length-5 are the runs per inning for the half
					// named in field 2, and the last fields hold totals. With 14 fields, runs are
					// fields 4 to 9 (six innings) and team A's runs, hits and errors are fields
					// 10, 11 and 12. Groups containing this record are not pushed.
					case 12:
						pushToArray = false;
						
						Array scoreArray = new Array();
						
						for(int j=4;j<=splitByNum.Length-5;j++)
						{
							scoreArray.Add(int.Parse(splitByNum[j]));
						}
						
						if(splitByNum[2]=="Top")
						{
							inningTop = true;
							scoreArray1 = scoreArray;
						}
						else 
						{
							inningTop = false;
							scoreArray2 = scoreArray;
						}
						
						// Field 0 is the inning number with the half word in it; removing field
						// 2's text leaves the number, so a field 0 of "Top3" gives inning 3.
						inningText = splitByNum[0];
						inningText = inningText.Replace(splitByNum[2], string.Empty);
						inning = int.Parse(inningText);
						
						r1 = int.Parse(splitByNum[splitByNum.Length-4]);
						h1 = int.Parse(splitByNum[splitByNum.Length-3]);
						e1 = int.Parse(splitByNum[splitByNum.Length-2]);
						
						// The second team's totals are skipped only for the top of the first
						// inning, before that team has batted, and are otherwise refreshed on every
						// score line.
						if(inning>1 || splitByNum[2]!="Top")
						{
							r2 = int.Parse(splitByNum[splitByNum.Length-2]);
							h2 = int.Parse(splitByNum[splitByNum.Length-1]);
							e2 = int.Parse(splitByNum[splitByNum.Length-1]);
						}
						break;
					// Inning update: field 0 loses "Top" or "Bot", chosen by the half set by the
					// last score record, and the rest is parsed as the inning.
					case 23:
						if(inningTop)
						{
							inningText = splitByNum[0];
							inningText = inningText.Replace("Top", string.Empty);
							inning = int.Parse(inningText);
						} else {
							inningText = splitByNum[0];
							inningText = inningText.Replace("Bot", string.Empty);
							inning = int.Parse(inningText);
						}
						break;
					// Play records close a group. With no runner flag set the line is the batter's
					// own: the batter (field 6), dice roll (field 2) and style (field 12) are
					// taken, the base names are cleared, and field 21 starts the text or joins it
					// with a space. With runner flags set, field 21 is appended, after '*' when
					// commentaryIndex is positive, and a pending "No pitches" text is dropped
					// first.
					case 13:
					case 14:
					case 15:
					case 16:
					case 17:
					case 18:
					case 19:
					case 20:
					case 21:
					case 22:
						
						// A line with no runners clears the home-run flag first; a non-blank
						// marker in field Length-5 then makes the play bold, and the marker "6"
						// sets the home run that the scoreboard light shows.
						if(runnerOnFirstBase == false && runnerOnSecondBase == false && runnerOnThirdBase == false)
						{
							homerun = false;
						}
						
						// The first record of a group sets the style even when it turns out to be
						// a runner line.
						if(commentaryIndex==0) style = splitByNum[12];
						
						//If the player hasn't moved anywhere then the player is batting
						if(runnerOnFirstBase == false && runnerOnSecondBase == false && runnerOnThirdBase == false)
						{
							playersName = splitByNum[6];
							thirdBasePlayerName = string.Empty;
							secondBasePlayerName = string.Empty;
							firstBasePlayerName = string.Empty;
							diceRoll = splitByNum[2];
							style = splitByNum[12];
							if(text.Length > 0)
							{
								text = text + " " + splitByNum[21];
								commentaryIndex--;
							}else{
								text = text + splitByNum[21];
								commentaryIndex=0;
							}
						} else {
						
							// Runner line: text already gathered is either dropped (when it is "No
							// pitches") or joined with '*'.
							if(text.Length > 0)
							{
								if(text == "No pitches")
								{
									commentaryIndex++;
									text = string.Empty;
								} else if(commentaryIndex>0) {
									text = text + "*";
								} else commentaryIndex = 1;
							}
							style = splitByNum[12];
							text = text + splitByNum[21];
						}
						
						isBold = false;
						if(splitByNum[splitByNum.Length-5]!=" ") 
						{
							isBold = true;
							if(splitByNum[splitByNum.Length-5]=="6") 
							{
								homerun = true;
							} else {
								homerun = false;
							}
						}
						
						// Bases are handled from third down so a base is vacated before the runner
						// behind moves onto it. Codes 2 and 3 move the name to that base, 4 and 0
						// clear it, and the raw code goes to the matching MoveTo field. A runner
						// on first with code 3 goes to third, first is emptied, and UpdatePlayback
						// routes him through plates[1] and plates[2].
						if(runnerOnThirdBase)
						{
							if(splitByNum[23]=="4" || splitByNum[23]=="0")
							{
								thirdBasePlayerName = string.Empty;
							}
							thirdBaseMoveTo = int.Parse(splitByNum[23]);
						}
						if(runnerOnSecondBase)
						{
							if(splitByNum[19]=="3")
							{
								thirdBasePlayerName = secondBasePlayerName;
								secondBasePlayerName = string.Empty;
							}
							if(splitByNum[19]=="4" || splitByNum[19]=="0")
							{
								secondBasePlayerName = string.Empty;
							}
							secondBaseMoveTo = int.Parse(splitByNum[19]);
						}
						if(runnerOnFirstBase)
						{
							if(splitByNum[17]=="2")
							{
								secondBasePlayerName = firstBasePlayerName;
								firstBasePlayerName = string.Empty;
							} else if(splitByNum[17]=="3")
							{
								thirdBasePlayerName = firstBasePlayerName;
								firstBasePlayerName = string.Empty;
							}
							if(splitByNum[17]=="4" || splitByNum[17]=="0")
							{
								firstBasePlayerName = string.Empty;
							}
							firstBaseMoveTo = int.Parse(splitByNum[17]);
						}
						
						// When the play is not marked, field 15 names the base the batter reached,
						// 1 to 3.
						if(splitByNum[splitByNum.Length-5]==" ")
						{
							if(splitByNum[15]=="1") firstBasePlayerName = playersName;
							if(splitByNum[15]=="2") secondBasePlayerName = playersName;
							if(splitByNum[15]=="3") thirdBasePlayerName = playersName;
						}
						
						// Resetting commentaryIndex and commentaryRecord here marks the group as a
						// batter play for PushPac.
						commentaryIndex = 0;
						commentaryRecord = false;
						bBreak=true;
					break;
					
					// Commentary records close a group. A blank field Length-7 leaves the row
					// plain, and a field 21 of "-1" sets pitches to "No pitches" when this is the
					// group's first record or the style is not the default; any other marker makes
					// the row bold and discards the gathered text.
					case 33:
					case 34:
					case 35:
					case 36:
					case 37:
					case 38:
					case 39:
						
						if(commentaryIndex==0)
						{
							style = splitByNum[10];
						}
						
						isBold = false;
						if(splitByNum[splitByNum.Length-7]==" ")
						{
							if(splitByNum[21]=="-1" && commentaryIndex==0)
							{
								pitches = "No pitches";
							} else if(splitByNum[21]=="-1" && style!="F999")
							{
								pitches = "No pitches";
							}
						} else  {
							isBold = true;
							
							if(pitches == "No pitches") pitches = string.Empty;
							text = string.Empty;
						}
						
						// With the style "Comment", field 21 is not added to text; otherwise the
						// style comes from field 10 and field 21 is appended.
						if(style!="Comment")
						{
							style = splitByNum[10];
							text = text + splitByNum[21];
						} else {
							if(commentaryIndex>0) commentaryText[commentaryIndex-1].text = commentaryText[commentaryIndex-1].text + '\r' + splitByNum[21];
						}
						
						
						// Bold rows carry a leading '*' in their style name.
						if(isBold) style = "*" + style;
						
						commentaryIndex = 0;
						commentaryRecord = true;
						bBreak = true;
						break;
						
					// Runner setup, applied only to the half now batting: field 9 values "0", "1"
					// and "2" put the runner named in field 6 on first, second or third and set
					// the flag that makes the next play lines runner lines.
					case 31:
						
						if((inningTop && splitByNum[0]=="Top") || (!inningTop && splitByNum[0]=="Bot"))
						{
							if(splitByNum[9]=="0")
							{
								runnerOnFirstBase=true;
								firstBasePlayerName = splitByNum[6];
							}
							else if(splitByNum[9]=="1")
							{
								runnerOnSecondBase=true;
								secondBasePlayerName = splitByNum[6];
							}
							else if(splitByNum[9]=="2")
							{
								runnerOnThirdBase=true;
								thirdBasePlayerName = splitByNum[6];
							}
						}
						text = string.Empty;
						break;
						
					// Outs come from field 3 and are only taken in top halves; groups with this
					// record are not pushed.
					case 40:
						
						pushToArray = false;
						
						if(inningTop)
						{
							outs = splitByNum[3];
						}
						break;
						
					// Sets the style from field 3 and the batter's move code from field 6, which
					// UpdatePlayback uses to route the batter.
					case 41:
						
						style = splitByNum[3];
						
						homeBaseMoveTo = int.Parse(splitByNum[6]);
						
						break;
						
					// A pitcher change in the top half switches team B's pitcher and in the bottom
					// half team A's; the index only ever goes from 0 to 1, selecting element 1 of
					// the pitcher array, and the group is not pushed.
					case 43:
						
						if(splitByNum[3]=="Change Pitchers")
						{
							pushToArray = false;
							if(inningTop)
							{
								teamBPitcherIndex = 1;
							} else {
								teamAPitcherIndex = 1;
							}
						}
						break;
						
					// Sets team B's pitcher index to 1 when some already pushed event has the
					// current inning and half; the group is not pushed.
					case 53:
						
						pushToArray = false;
						
						for(int j=0;j<pacTempArray.length;j++)
						{
							if(((GameEvent)pacTempArray[j]).inning==inning && ((GameEvent)pacTempArray[j]).inningTop==inningTop)
							{
								teamBPitcherIndex = 1;
								break;
							}
						}
						
						break;
						
					// A pinch-runner line becomes "SUBSTITUTE PR- " plus field 3, which PushPac
					// puts on the first occupied base.
					case 51:
						if(splitByNum[0] == "PR")
						{
							text = "SUBSTITUTE PR- " + splitByNum[3];
						}
						break;
						
					// Unknown or missing types close the group so the outer loop pushes it.
					default:
						bBreak=true;
						break;
				}
				if(!bBreak)
				{
					if(i < splitPAC.Length-1) i++;
					else bBreak = true;
				}
			}
			
			if(pushToArray)
			{
				PushPac(false);
				
				// The text, runner flags and move codes belong to the pushed play alone.
				text = string.Empty;
				runnerOnFirstBase = false;
				runnerOnSecondBase = false;
				runnerOnThirdBase = false;
				homeBaseMoveTo = -1;
				firstBaseMoveTo = -1;
				secondBaseMoveTo = -1;
				thirdBaseMoveTo = -1;
			}
		}
		
		// Converts the collected events and commentary to arrays; state Game then makes Update
		// start playback.
		PushPac(true);
		state = State.Game;
		yield break;
	}
	
	/// <summary>
	/// With finish set, copies the collected lines into boxScoreText; otherwise adds one line from
	/// the current text and style.
	/// </summary>
	public virtual void PushBox(bool finish)
	{
		if(finish)
		{
			boxScoreText = (BoxScoreLine[])boxTempArray.ToBuiltin(typeof(BoxScoreLine));
		} else {
			boxTempArray.Add(new BoxScoreLine(text, style));
		}
	}
	
	/// <summary>
	/// With finish set, fills gameEvents and commentaryText and returns. Otherwise snapshots the
	/// parser fields into a new GameEvent. The event's base names are not taken from the parser:
	/// they come from the previous pushed event's names and move codes, so each play shows runners
	/// where the previous play left them.
	/// </summary>
	public virtual void PushPac(bool finish)
	{
		if(finish)
		{
			gameEvents = (GameEvent[])pacTempArray.ToBuiltin(typeof(GameEvent));
			commentaryText = (CommentaryText[])commentaryTempArray.ToBuiltin(typeof(CommentaryText));
			return;
		}
		
		GameEvent ge = new GameEvent();
		
		ge.scoreArray1 = (int[])scoreArray1.ToBuiltin(typeof(int));
		ge.scoreArray2 = (int[])scoreArray2.ToBuiltin(typeof(int));
		ge.inning = inning;
		ge.inningTop = inningTop;
		ge.text = text;
		ge.teamAPitcherIndex = teamAPitcherIndex;
		ge.teamBPitcherIndex = teamBPitcherIndex;
		ge.substitutePitcher = substitutePitcher;
		ge.playersName = playersName;
		ge.diceRoll = diceRoll;
		ge.split = split;
		ge.pitches = pitches;
		ge.r1 = r1;
		ge.h1 = h1;
		ge.e1 = e1;
		ge.r2 = r2;
		ge.h2 = h2;
		ge.e2 = e2;
		ge.outs = outs;
		ge.isBold = isBold;
		ge.runnerOnFirstBase = runnerOnFirstBase;
		ge.runnerOnSecondBase = runnerOnSecondBase;
		ge.runnerOnThirdBase = runnerOnThirdBase;
		ge.homeBaseMoveTo = homeBaseMoveTo;
		ge.firstBaseMoveTo = firstBaseMoveTo;
		ge.secondBaseMoveTo = secondBaseMoveTo;
		ge.thirdBaseMoveTo = thirdBaseMoveTo;
		// An event with text adds a commentary entry, and each event points at the newest one. An
		// event closed by a commentary record (heading, comment, final line) is a message row.
		if(text.Length > 0)
		{
			// Builds the runners line; with a runner named A on first and C on third it reads "1B:
			// A  3B: C", and Trim removes the trailing spaces.
			string runners = ((firstBasePlayerName.Length > 0 ? "1B: " + firstBasePlayerName + "  " : string.Empty) + (secondBasePlayerName.Length > 0 ? "2B: " + secondBasePlayerName + "  " : string.Empty) + (thirdBasePlayerName.Length > 0 ? "3B: " + thirdBasePlayerName : string.Empty)).Trim();
			// A batter name without a closing commentary record gives a four-column batter row;
			// anything else becomes a message row.
			if(playersName.Length > 0 && !commentaryRecord)
			{
				commentaryTempArray.Add(new CommentaryText(inning.ToString(), playersName, diceRoll, text, runners, style, "CommentarySubheading"));
			} else {
				commentaryTempArray.Add(new CommentaryText(text, style, "CommentarySubheading"));
			}
		}
		// The index of the newest commentary row, or -1 before any row exists; DisplayComentaryTab
		// clamps it.
		ge.commentaryIndex = commentaryTempArray.length - 1;
		ge.homerun = homerun;
		
		// Skipped for the first two events and for "***" events, whose bases stay empty; the event
		// after a "***" event therefore starts with empty bases.
		if(pacTempArray.length>1 && !text.Contains("***"))
		{
			// Third base is settled first, then second, then first, then the batter, and a later
			// write wins. Code 0 or 4 empties a base and -1 keeps its runner. If the previous
			// event had the batter on code 1 and the first-base runner on code 2, the old runner
			// moves to second and the batter takes first.
			GameEvent previousGE = pacTempArray[pacTempArray.Count-1] as GameEvent;
			
			//Modify Third Base
			if(previousGE.thirdBaseMoveTo == 0)
			{
				ge.thirdBasePlayerName = string.Empty;
			} else if(previousGE.thirdBaseMoveTo == 4)
			{
				ge.thirdBasePlayerName = string.Empty;
			} else if(previousGE.thirdBaseMoveTo == -1)
			{
				ge.thirdBasePlayerName = previousGE.thirdBasePlayerName;
			}
			
			//Modify Second Base
			if(previousGE.secondBaseMoveTo == 0)
			{
				ge.secondBasePlayerName = string.Empty;
			} else if(previousGE.secondBaseMoveTo == 3)
			{
				ge.thirdBasePlayerName = previousGE.secondBasePlayerName;
				ge.secondBasePlayerName = string.Empty;
			}else if(previousGE.secondBaseMoveTo == 4)
			{
				ge.secondBasePlayerName = string.Empty;
			} else if(previousGE.secondBaseMoveTo == -1)
			{
				ge.secondBasePlayerName = previousGE.secondBasePlayerName;
			}
			
			//Modify First Base
			if(previousGE.firstBaseMoveTo == 0)
			{
				ge.firstBasePlayerName = string.Empty;
			} else if(previousGE.firstBaseMoveTo == 2)
			{
				ge.secondBasePlayerName = previousGE.firstBasePlayerName;
				ge.firstBasePlayerName = string.Empty;
			} else if(previousGE.firstBaseMoveTo == 3)
			{
				ge.thirdBasePlayerName = previousGE.firstBasePlayerName;
				ge.firstBasePlayerName = string.Empty;
			} else if(previousGE.firstBaseMoveTo == 4)
			{
				ge.firstBasePlayerName = string.Empty;
			} else if(previousGE.firstBaseMoveTo == -1)
			{
				ge.firstBasePlayerName = previousGE.firstBasePlayerName;
			}
			
			//Modify What the batter is doing
			if(previousGE.homeBaseMoveTo == 1)
			{
				ge.firstBasePlayerName = previousGE.playersName;
			} else if(previousGE.homeBaseMoveTo == 2)
			{
				ge.secondBasePlayerName = previousGE.playersName;
			} else if(previousGE.homeBaseMoveTo == 3)
			{
				ge.thirdBasePlayerName = previousGE.playersName;
			}
		}
	
		// The pinch runner replaces whoever is on the first occupied base, checking first, then
		// second, then third.
		if(text.Contains("SUBSTITUTE PR- "))
		{
			string sub = text.Replace("SUBSTITUTE PR- ", string.Empty);
			if(!string.IsNullOrEmpty(ge.firstBasePlayerName))
			{
				ge.firstBasePlayerName = sub;
			} else if(!string.IsNullOrEmpty(ge.secondBasePlayerName))
			{
				ge.secondBasePlayerName = sub;
			} else if(!string.IsNullOrEmpty(ge.thirdBasePlayerName))
			{
				ge.thirdBasePlayerName = sub;
			}
		}
		
		pacTempArray.Add(ge);
	}
	
	/// <summary>
	/// Activates the first inactive object in the pool at the given pose; UpdatePlayback spawns up
	/// to four per play, so the pool needs at least that many.
	/// </summary>
	public virtual GameObject Spawn(Vector3 pos, Quaternion rot)
	{
		foreach(GameObject go in playerCache)
		{
			if(!go.active)
			{
				go.SetActiveRecursively(true);
				go.transform.position = pos;
				go.transform.rotation = rot;
				return go;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Deactivating returns the object to the pool for Spawn.
	/// </summary>
	public virtual void Remove(GameObject go)
	{
		go.SetActive(false);
	}
	

	/// <summary>
	/// Sets up a whole play at once, then waits in three steps totalling 0.76 of playbackDelay.
	/// With a 2-second delay the players' routes get 0.4 seconds (delay/5), runners on code 0
	/// vanish at 0.02 seconds, the commentary catches up at 1.02 seconds and a batter on code 0
	/// vanishes at 1.52 seconds.
	/// </summary>
	public virtual IEnumerator UpdatePlayback()
	{
		GameObject batter = null;
		GameObject runner1 = null;
		GameObject runner2 = null;
		GameObject runner3 = null;
		
		// The index moves before any read, so each run shows the event after the one left on
		// screen.
		currentGameEventIndex++;
		
		// Past the last event playback stops at that event and switches to End, finishing any
		// recording still running.
		if(currentGameEventIndex >= gameEvents.Length)
		{
			currentGameEventIndex = gameEvents.Length-1;
			state = State.End;
			if(screenshotMovie.recordingStarted && !screenshotMovie.postProcessing) SendMessage("ConvertToJPG");
			yield break;
		}
		
		// The pitcher appears with the first event that has a batter and stays active afterwards.
		if(!pitcherPlayer.activeSelf && gameEvents[currentGameEventIndex].playersName!= string.Empty) pitcherPlayer.SetActive(true);
		
		//update pitcher
		if(gameEvents[currentGameEventIndex].inningTop)
		{
			// The pitcher belongs to the fielding team: team B's list in top halves, team A's in
			// bottom halves.
			pitcherPlayer.name = teamBPitchers[gameEvents[currentGameEventIndex].teamBPitcherIndex];
		} else {
			pitcherPlayer.name = teamAPitchers[gameEvents[currentGameEventIndex].teamAPitcherIndex];
		}
		
		//Time to refresh play!
		lastPlayTime = Time.time;
		
		// An event without text moves lastPlayTime back by delayMax, so the next frame starts the
		// following play whenever playbackDelay is no more than delayMax.
		if(gameEvents[currentGameEventIndex].text==string.Empty)
		{
			lastPlayTime = Time.time - delayMax;
		} else if(gameEvents[currentGameEventIndex].text.Contains("***")){
			// A "***" event holds for an extra half delay; the test reads the parser's leftover
			// inning fields, not the event's.
			if(inning!=1 || inningTop==false) lastPlayTime = Time.time + playbackDelay*0.5f;
		}
		
		//remove all active players
		foreach(GameObject go in playerCache)
			if(go.active) Remove(go);
		
		Vector3[] route; 
		
		//Create the moving players
		
		if(gameEvents[currentGameEventIndex].playersName != string.Empty)
		{
			// The batter starts at plates[3]; codes 1 to 4 route him through the plates up to
			// index code-1, and any other code leaves him at home.
			batter = Spawn(plates[3].position, Quaternion.identity);
			batter.name = gameEvents[currentGameEventIndex].playersName;
		
			if(gameEvents[currentGameEventIndex].homeBaseMoveTo==1)
			{
				route = new Vector3[]{
							plates[0].position
							};
				
				batter.SendMessage("MoveTo", new PlayerMovement(route, this.playbackDelay/5));
				
			} else if(gameEvents[currentGameEventIndex].homeBaseMoveTo==2)
			{
				route = new Vector3[]{
								plates[0].position,
								plates[1].position
							};
									
				
				batter.SendMessage("MoveTo", new PlayerMovement(route, this.playbackDelay/5));
			} else if(gameEvents[currentGameEventIndex].homeBaseMoveTo==3)
			{
				route = new Vector3[]{
								plates[0].position,
								plates[1].position,
								plates[2].position
							};
				batter.SendMessage("MoveTo", new PlayerMovement(route, this.playbackDelay/5));
			} else if(gameEvents[currentGameEventIndex].homeBaseMoveTo==4)
			{
				route = new Vector3[]{
								plates[0].position,
								plates[1].position,
								plates[2].position,
								plates[3].position,
							};
				batter.SendMessage("MoveTo", new PlayerMovement(route, this.playbackDelay/5));
			}
		}
		
		// Names of one character or fewer are not given a runner.
		if(!string.IsNullOrEmpty(gameEvents[currentGameEventIndex].firstBasePlayerName) && gameEvents[currentGameEventIndex].firstBasePlayerName.Length > 1)
		{
			runner1 = Spawn(plates[0].position, Quaternion.identity);
			runner1.name = gameEvents[currentGameEventIndex].firstBasePlayerName;
			
			if(gameEvents[currentGameEventIndex].firstBaseMoveTo==2)
			{
				route = new Vector3[]{
							plates[1].position
							};
				
				runner1.SendMessage("MoveTo", new PlayerMovement(route, this.playbackDelay/5));
				
			} else if(gameEvents[currentGameEventIndex].firstBaseMoveTo==3)
			{
				route = new Vector3[]{
								plates[1].position,
								plates[2].position
							};
									
				
				runner1.SendMessage("MoveTo", new PlayerMovement(route, this.playbackDelay/5));
			} else if(gameEvents[currentGameEventIndex].firstBaseMoveTo==4)
			{
				route = new Vector3[]{
								plates[1].position,
								plates[2].position,
								plates[3].position
							};
				runner1.SendMessage("MoveTo", new PlayerMovement(route, this.playbackDelay/5));
			}
		}
		
		if(!string.IsNullOrEmpty(gameEvents[currentGameEventIndex].secondBasePlayerName)&& gameEvents[currentGameEventIndex].secondBasePlayerName.Length > 1)
		{
			runner2 = Spawn(plates[1].position, Quaternion.identity);
			runner2.name = gameEvents[currentGameEventIndex].secondBasePlayerName;
			
			if(gameEvents[currentGameEventIndex].secondBaseMoveTo==3)
			{
				route = new Vector3[]{
							plates[2].position
							};
				
				runner2.SendMessage("MoveTo", new PlayerMovement(route, this.playbackDelay/5));
				
			} else if(gameEvents[currentGameEventIndex].secondBaseMoveTo==4)
			{
				route = new Vector3[]{
								plates[2].position,
								plates[3].position
							};
									
				
				runner2.SendMessage("MoveTo", new PlayerMovement(route, this.playbackDelay/5));
			}
		}
			
		if(!string.IsNullOrEmpty(gameEvents[currentGameEventIndex].thirdBasePlayerName)&& gameEvents[currentGameEventIndex].thirdBasePlayerName.Length > 1)
		{
			runner3 = Spawn(plates[2].position, Quaternion.identity);
			runner3.name = gameEvents[currentGameEventIndex].thirdBasePlayerName;
			
			if(gameEvents[currentGameEventIndex].thirdBaseMoveTo==4)
			{
				route = new Vector3[]{
							plates[3].position
							};
				
				runner3.SendMessage("MoveTo", new PlayerMovement(route, this.playbackDelay/5));
				
			}
		}
		
		// A short wait lets the new players appear before runners on code 0 are removed.
		yield return new WaitForSeconds(this.playbackDelay/100);
			
			if(gameEvents[currentGameEventIndex].firstBaseMoveTo==0 && runner1) Remove(runner1);
			if(gameEvents[currentGameEventIndex].secondBaseMoveTo==0 && runner2) Remove(runner2);
			if(gameEvents[currentGameEventIndex].thirdBaseMoveTo==0 && runner3) Remove(runner3);
		
		yield return new WaitForSeconds(this.playbackDelay/2);
		// From here InGameDisplay and the scoreboard show this event's text and totals.
		commentaryGameEventIndex = currentGameEventIndex;
		yield return new WaitForSeconds(this.playbackDelay/4);
			// A batter on code 0 stays for most of the play before being removed.
			if(gameEvents[currentGameEventIndex].homeBaseMoveTo==0 && batter) Remove(batter);
	}
	
	/// <summary>
	/// Pauses, then walks the events from the start one per frame, stopping playback at each step,
	/// until it reaches the "***" event of the requested half; a jump to event 300 therefore takes
	/// 300 frames.
	/// </summary>
	public virtual IEnumerator JumpToInning(int inningNumber, bool isTop)
	{
	
		state = State.Paused;
		
		for(int i = 0;i<gameEvents.Length;i++)
		{	
			yield return null;
			
			StopCoroutine("UpdatePlayback");
			currentGameEventIndex=i;
			commentaryGameEventIndex=i;
				
			if(gameEvents[i].text.Contains("***") && isTop == gameEvents[i].inningTop && inningNumber == gameEvents[i].inning){
				yield break;
			}
		}
		
		// With no matching half the walk ends on the last event, switches to End and finishes any
		// running recording.
		state = State.End;
		if(screenshotMovie.recordingStarted && !screenshotMovie.postProcessing) SendMessage("ConvertToJPG");
	}
	
	

	
	/// <summary>
	/// Does the same search as JumpToInning within one frame, then records the target and starts
	/// recording; if no half matches, the index ends on the last event and the next play switches
	/// to End.
	/// </summary>
	public virtual void RecordOneInning(int inningNumber, bool isTop, bool isRecordHalfInning)
	{
		for(int i = 0;i<gameEvents.Length;i++)
		{	
			StopCoroutine("UpdatePlayback");
			currentGameEventIndex=i;
			commentaryGameEventIndex=i;
				
			if(gameEvents[i].text.Contains("***") && isTop == gameEvents[i].inningTop && inningNumber == gameEvents[i].inning)
				break;
		}
		
		recordHalfInning = isRecordHalfInning;
		recordingInning = inningNumber;
		recordingTop = isTop;
		state = State.RecordOneInning;
		// StartNewRecording is sent to components on this GameObject, which ScreenshotMovie is
		// expected to handle, while Update watches for the end of the chosen half or inning.
		SendMessage("StartNewRecording");
	}

}
