using System.Linq;
using UnityEngine;

/// <summary>
/// The Unity scenes' contents, written as code: level 0 is the splash, level 1 the game.
/// </summary>
public static class Scenes {
	static readonly Vector3 HomePlate = new Vector3(0, 0, 0);
	static readonly Vector3 FirstBase = new Vector3(19.4f, 0, 19.4f);
	static readonly Vector3 SecondBase = new Vector3(0, 0, 38.8f);
	static readonly Vector3 ThirdBase = new Vector3(-19.4f, 0, 19.4f);

	/// <summary>
	/// Sets up the player in the current directory, registers both levels and loads the splash.
	/// </summary>
	public static void Start (string webPlayerUrl) {
		Engine.Init(webPlayerUrl);
		Engine.Register(0, Splash);
		Engine.Register(1, Game);
		Engine.LoadLevel(0);
	}

	static void Splash () {
		Splash splash = new GameObject("Splash").AddComponent<Splash>();
		// The banner art is not part of the scripts: a blank placeholder stands in for it.
		splash.banner = new Texture2D(512, 256);
		splash.banner.name = "Banner (placeholder)";
	}

	static Transform Mark (string name, Vector3 position, Quaternion rotation) {
		Transform t = new GameObject(name).transform;
		t.position = position;
		t.rotation = rotation;
		return t;
	}

	/// <summary>
	/// A plate with a box collider just below it, so that a player standing on it finds it by a ray
	/// cast down.
	/// </summary>
	static Transform Plate (string name, Vector3 position, string tag) {
		Transform plate = Mark(name, position, Quaternion.identity);
		plate.gameObject.tag = tag;
		BoxCollider box = plate.gameObject.AddComponent<BoxCollider>();
		box.center = new Vector3(0, -0.5f, 0);
		box.size = new Vector3(2, 0.5f, 2);
		return plate;
	}

	static void Game () {
		GameObject rig = new GameObject("Camera Rig");
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.transform.parent = rig.transform;
		CameraPosition cameraPosition = rig.AddComponent<CameraPosition>();
		cameraPosition.cameraPositions = new Transform[] {
			Mark("Behind Home Plate", new Vector3(0, 5, -20), Quaternion.Euler(8, 0, 0)),
			Mark("Along First Base", new Vector3(45, 6, 10), Quaternion.Euler(8, -75, 0)),
			Mark("High Over Second", new Vector3(0, 60, 10), Quaternion.Euler(75, 0, 0))
		};
		rig.AddComponent<CameraTilt>();
		rig.transform.position = cameraPosition.cameraPositions[0].position;
		rig.transform.rotation = cameraPosition.cameraPositions[0].rotation;

		Transform[] plates = {
			Plate("First Base", FirstBase, "Untagged"),
			Plate("Second Base", SecondBase, "Untagged"),
			Plate("Third Base", ThirdBase, "Untagged"),
			Plate("Home Plate", HomePlate, "HomePlate")
		};
		// Runners coming home from third pass over this.
		BoxCollider stretch = Mark("Home Stretch", (ThirdBase + HomePlate) * 0.5f, Quaternion.identity).gameObject.AddComponent<BoxCollider>();
		stretch.gameObject.tag = "HomeStretch";
		stretch.center = new Vector3(0, -0.5f, 0);
		stretch.size = new Vector3(6, 0.5f, 6);

		GameObject controllerObject = new GameObject("GameController");
		GameController controller = controllerObject.AddComponent<GameController>();
		controllerObject.AddComponent<ScreenshotMovie>();
		controller.youtubeUploader = controllerObject.AddComponent<YouTubeUploader>();
		controller.dataFileDirectory = "DataFiles";
		controller.plates = plates;
		controller.cameraPosition = cameraPosition;

		GameObject pitcher = new GameObject("Pitcher");
		pitcher.AddComponent<Pitcher>();
		pitcher.transform.position = new Vector3(0, 0, 18.4f);
		pitcher.SetActive(false);
		controller.pitcherPlayer = pitcher;

		Player[] players = new Player[4];
		for (int i = 0; i < players.Length; i++) {
			players[i] = new GameObject("Player " + (i + 1)).AddComponent<Player>();
			players[i].gameObject.SetActive(false);
		}
		foreach (Player p in players) p.otherPlayers = players.Where(other => other != p).ToArray();
		controller.playerCache = players.Select(p => p.gameObject).ToArray();

		GameObject board = Mark("Home Run Board", new Vector3(40, 15, 110), Quaternion.identity).gameObject;
		controller.homerunBoard = board.AddComponent<Renderer>();
		controller.homerunBoard.enabled = false;

		// Visiting team (A) and home team (B) pitchers: starter, then reliever.
		controller.teamAPitchers = new string[] { "Moss", "Quill" };
		controller.teamBPitchers = new string[] { "Hart", "Vance" };

		// Beyond the outfield, left of centre, so that from the first camera position they fall inside
		// the area where GameController looks for the mouse.
		AdvertsController adverts = new GameObject("AdvertsController").AddComponent<AdvertsController>();
		adverts.ads = new Advert[3];
		adverts.adRenderers = new Renderer[3];
		for (int i = 0; i < 3; i++) {
			GameObject billboard = Mark("Billboard " + (i + 1), new Vector3(-75 + 25 * i, 12, 100), Quaternion.identity).gameObject;
			BoxCollider box = billboard.AddComponent<BoxCollider>();
			box.size = new Vector3(20, 8, 1);
			adverts.adRenderers[i] = billboard.AddComponent<Renderer>();
			adverts.ads[i] = billboard.AddComponent<Advert>();
		}
	}
}
