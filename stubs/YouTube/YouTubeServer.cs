// Stand-in for YouTube's ClientLogin sign-in and upload service (the real one cannot be had here):
// a small HTTP server on 127.0.0.1 that signs in one account and stores the videos sent to it.
// Usage: YouTube PORT ACCOUNT PASSWORD [FOLDER]   (port 0 takes a free one; FOLDER defaults to uploads)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public class YouTubeServer {
	readonly TcpListener listener;
	readonly string account;
	readonly string password;
	readonly string folder;
	readonly HashSet<string> tokens = new HashSet<string>();

	public int Port { get; private set; }

	public YouTubeServer (int port, string account, string password, string folder) {
		this.account = account;
		this.password = password;
		this.folder = folder;
		Directory.CreateDirectory(folder);
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	public static int Main (string[] args) {
		if (args.Length < 3) {
			Console.Error.WriteLine("usage: YouTube PORT ACCOUNT PASSWORD [FOLDER]");
			return 2;
		}
		YouTubeServer server = new YouTubeServer(int.Parse(args[0]), args[1], args[2], args.Length > 3 ? args[3] : "uploads");
		Console.WriteLine("YouTube stand-in on http://127.0.0.1:" + server.Port + ", storing videos in " + Path.GetFullPath(server.folder));
		server.Serve();
		return 0;
	}

	/// <summary>
	/// Answers connections until Stop.
	/// </summary>
	public void Serve () {
		while (true) {
			TcpClient client;
			try {
				client = listener.AcceptTcpClient();
			} catch (SocketException) {
				return;
			} catch (ObjectDisposedException) {
				return;
			}
			Task.Run(() => Handle(client));
		}
	}

	public void Stop () {
		listener.Stop();
	}

	void Handle (TcpClient client) {
		using (client) {
			NetworkStream stream = client.GetStream();
			StringBuilder head = new StringBuilder();
			while (!head.ToString().EndsWith("\r\n\r\n")) {
				int b = stream.ReadByte();
				if (b < 0) return;
				head.Append((char)b);
			}
			string[] lines = head.ToString().Split("\r\n");
			string[] request = lines[0].Split(' ');
			Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string line in lines) {
				int colon = line.IndexOf(':');
				if (colon > 0) headers[line.Substring(0, colon)] = line.Substring(colon + 1).Trim();
			}
			string length;
			byte[] body = new byte[headers.TryGetValue("Content-Length", out length) ? int.Parse(length) : 0];
			stream.ReadExactly(body);

			int status = 404;
			string type = "text/plain", text = "Not Found\n";
			if (request[0] == "POST" && request[1] == "/youtube/accounts/ClientLogin") {
				status = SignIn(Encoding.UTF8.GetString(body), out text);
			} else if (request[0] == "POST" && Regex.IsMatch(request[1], "^/feeds/api/users/[^/]+/uploads$")) {
				status = Upload(headers, body, out text);
				if (status == 201) type = "application/atom+xml";
			}
			string reason = status == 200 ? "OK" : status == 201 ? "Created" : status == 401 ? "Unauthorized" : status == 403 ? "Forbidden" : status == 400 ? "Bad Request" : "Not Found";
			byte[] payload = Encoding.UTF8.GetBytes(text);
			byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " " + reason + "\r\nContent-Type: " + type + "\r\nContent-Length: " + payload.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write(response);
			stream.Write(payload);
		}
	}

	/// <summary>
	/// ClientLogin: the form's Email and Passwd must be the account's; the answer holds a new token.
	/// </summary>
	int SignIn (string form, out string text) {
		Dictionary<string, string> fields = new Dictionary<string, string>();
		foreach (string pair in form.Split('&')) {
			string[] nameValue = pair.Split('=', 2);
			if (nameValue.Length == 2) fields[nameValue[0]] = Uri.UnescapeDataString(nameValue[1].Replace('+', ' '));
		}
		string email, passwd;
		if (!fields.TryGetValue("Email", out email) || !fields.TryGetValue("Passwd", out passwd) || email != account || passwd != password) {
			text = "Error=BadAuthentication\n";
			return 403;
		}
		string token = Guid.NewGuid().ToString("N");
		lock (tokens) tokens.Add(token);
		text = "Auth=" + token + "\nYouTubeUser=" + account.Split('@')[0] + "\n";
		return 200;
	}

	/// <summary>
	/// Reads the multipart/related body by the boundary in Content-Type: the Atom entry gives the
	/// title, the next part is the video, stored under a new id.
	/// </summary>
	int Upload (Dictionary<string, string> headers, byte[] body, out string text) {
		string authorization, contentType;
		headers.TryGetValue("Authorization", out authorization);
		bool known;
		lock (tokens) known = authorization != null && authorization.StartsWith("GoogleLogin auth=") && tokens.Contains(authorization.Substring("GoogleLogin auth=".Length));
		if (!known) {
			text = "Error=NotAuthorized\n";
			return 401;
		}
		headers.TryGetValue("Content-Type", out contentType);
		Match boundary = Regex.Match(contentType ?? string.Empty, "boundary=\"?([^\";]+)");
		// Each byte becomes one character, so string positions are byte positions.
		string raw = Encoding.Latin1.GetString(body);
		string delimiter = "--" + boundary.Groups[1].Value;
		int atom = raw.IndexOf(delimiter);
		int video = atom < 0 ? -1 : raw.IndexOf(delimiter, atom + delimiter.Length);
		int videoData = video < 0 ? -1 : raw.IndexOf("\r\n\r\n", video);
		int end = videoData < 0 ? -1 : raw.IndexOf("\r\n" + delimiter + "--", videoData);
		Match title = Regex.Match(atom < 0 || video < 0 ? string.Empty : raw.Substring(atom, video - atom), "<media:title[^>]*>(.*?)</media:title>");
		if (!boundary.Success || end < 0 || !title.Success) {
			text = "Error=InvalidRequest\n";
			return 400;
		}
		// Eleven lowercase hex characters, the length of a YouTube video id; real ids are drawn
		// from letters of both cases, digits, '-' and '_'.
		string id = Guid.NewGuid().ToString("N").Substring(0, 11);
		// The video part is written byte for byte under an .mp4 name, whatever its format; YouTube
		// itself processes an upload rather than keeping the file as it was sent.
		File.WriteAllBytes(Path.Combine(folder, id + ".mp4"), body.AsSpan(videoData + 4, end - videoData - 4).ToArray());
		string site = "http://127.0.0.1:" + Port;
		text = "<?xml version='1.0' encoding='UTF-8'?><entry xmlns='http://www.w3.org/2005/Atom'><id>" + site + "/feeds/api/videos/" + id + "</id>"
			+ "<title>" + SecurityElement.Escape(WebUtility.HtmlDecode(Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(title.Groups[1].Value)))) + "</title>"
			+ "<link rel='alternate' type='text/html' href='" + site + "/watch?v=" + id + "'/>"
			+ "<link rel='self' type='application/atom+xml' href='" + site + "/feeds/api/videos/" + id + "'/></entry>";
		return 201;
	}
}
