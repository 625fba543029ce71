// Stand-in for Unity (UnityEngine cannot be had here): application, time, screen, input, player
// preferences, log and WWW, with just the members the game scripts, the start and JPGEncoder call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine {
	public enum RuntimePlatform { WindowsPlayer, LinuxPlayer }

	public static class Application {
		public static string dataPath { get; internal set; }
		public static string persistentDataPath { get; internal set; }
		public static bool isWebPlayer { get; internal set; }
		public static string absoluteURL { get; internal set; }
		public static string srcValue { get; internal set; }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static void OpenURL (string url) {
			Console.WriteLine("OpenURL: " + url);
		}

		/// <summary>
		/// Writes a PNG of the screen's size; it is blank, as there is no renderer, so it is encoded
		/// once and the same bytes are written for every frame.
		/// </summary>
		public static void CaptureScreenshot (string fileName) {
			if (blankScreen == null) {
				MemoryStream png = new MemoryStream();
				new ImageWriter().WritePng(new byte[Screen.width * Screen.height * 3], Screen.width, Screen.height, StbImageWriteSharp.ColorComponents.RedGreenBlue, png);
				blankScreen = png.ToArray();
			}
			File.WriteAllBytes(fileName, blankScreen);
		}

		static byte[] blankScreen;

		/// <summary>
		/// Loads the level at the end of the current frame.
		/// </summary>
		public static void LoadLevel (int level) {
			Engine.RequestLevel(level);
		}

		public static bool CanStreamedLevelBeLoaded (int level) {
			return Engine.HasLevel(level);
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		internal static float levelStart;
		public static float timeSinceLevelLoad { get { return time - levelStart; } }
		public static int captureFramerate { get; set; }
	}

	public static class Screen {
		public static int width { get { return 1366; } }
		public static int height { get { return 768; } }
	}

	public static class Input {
		internal static bool click;
		internal static string key;

		/// <summary>
		/// In pixels, y counted from the bottom of the screen.
		/// </summary>
		public static Vector3 mousePosition { get; internal set; }

		public static bool GetMouseButtonDown (int button) {
			return button == 0 && click;
		}

		public static bool GetKeyDown (string name) {
			return key == name;
		}
	}

	/// <summary>
	/// Kept in a file under persistentDataPath, so a setting survives a restart.
	/// </summary>
	public static class PlayerPrefs {
		static Dictionary<string, string> values = new Dictionary<string, string>();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		internal static void Load () {
			values.Clear();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath)) {
				int split = line.IndexOf('=');
				if (split > 0) values[line.Substring(0, split)] = line.Substring(split + 1);
			}
		}

		static void Set (string key, string value) {
			values[key] = value;
			Save();
		}

		static void Save () {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values) lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(FilePath, lines);
		}

		public static bool HasKey (string key) {
			return values.ContainsKey(key);
		}

		public static float GetFloat (string key) {
			return HasKey(key) ? float.Parse(values[key], CultureInfo.InvariantCulture) : 0;
		}

		public static void SetFloat (string key, float value) {
			Set(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetInt (string key, int value) {
			Set(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static void DeleteKey (string key) {
			if (values.Remove(key)) Save();
		}
	}

	public static class Debug {
		public static void Log (object message) {
			Console.WriteLine(message);
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// file:// reads the file; http(s):// makes a real request, a GET or a POST of the bytes with the
	/// headers. The WWW_REDIRECT setting ("from=to" pairs split by spaces) sends a URL that starts with
	/// a from to its to instead.
	/// </summary>
	public class WWW : IDisposable {
		static HttpClient client = new HttpClient();
		byte[] bytes = new byte[0];
		Task task;

		public string error { get; private set; }
		internal bool isDone { get { return task == null || task.IsCompleted; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public WWW (string url) : this(url, null, null) {
		}

		public WWW (string url, byte[] postData, Hashtable headers) {
			foreach (string pair in (Environment.GetEnvironmentVariable("WWW_REDIRECT") ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
				string[] fromTo = pair.Split('=', 2);
				if (fromTo.Length == 2 && url.StartsWith(fromTo[0])) url = fromTo[1] + url.Substring(fromTo[0].Length);
			}
			if (url.StartsWith("file://")) {
				string path = url.Substring("file://".Length);
				if (File.Exists(path)) {
					bytes = File.ReadAllBytes(path);
				} else {
					error = "404 Not Found";
				}
			} else {
				task = Fetch(url, postData, headers);
			}
		}

		async Task Fetch (string url, byte[] postData, Hashtable headers) {
			try {
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) request.Content = new ByteArrayContent(postData);
				if (headers != null) {
					foreach (DictionaryEntry header in headers) {
						string name = (string)header.Key, value = (string)header.Value;
						if (name == "Host") {
							request.Headers.Host = value;
						} else if (!request.Headers.TryAddWithoutValidation(name, value) && request.Content != null) {
							request.Content.Headers.TryAddWithoutValidation(name, value);
						}
					}
				}
				using (HttpResponseMessage response = await client.SendAsync(request)) {
					bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				error = e.Message;
			}
		}

		/// <summary>
		/// The PNG or JPEG decoded, rows stored bottom-up as in Unity.
		/// </summary>
		public Texture2D texture {
			get {
				Texture2D t = new Texture2D(1, 1);
				LoadImageIntoTexture(t);
				return t;
			}
		}

		public void LoadImageIntoTexture (Texture2D t) {
			ImageResult image = ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			t.w = image.Width;
			t.h = image.Height;
			t.pixels = new byte[image.Data.Length];
			int row = image.Width * 4;
			for (int y = 0; y < image.Height; y++) {
				System.Array.Copy(image.Data, y * row, t.pixels, (image.Height - 1 - y) * row, row);
			}
		}

		/// <summary>
		/// Lets go of the downloaded bytes.
		/// </summary>
		public void Dispose () {
			bytes = new byte[0];
		}
	}
}
