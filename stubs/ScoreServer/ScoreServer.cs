// Stand-in for the game's score server: a plain HTTP server on 127.0.0.1 that answers what the game asks
// (Backend, GameService, ScoreManager, EventManager), stores what it is sent in memory and answers from that.
//   <any path>/generate_id.php                 -> "rp_<body>_<check>", check = md5(salt + "rp_" + body)[5..10]
//   <any path>/score.php?action=register&...   -> stores the score if its hash is right (salt + fields, MD5)
//   <any path>/score.php?action=getAllGameScores[&friendIds=a,b]   -> best score per player, ranked
//   <any path>/score.php?action=getInGameDayScores[&friendIds=a,b] -> the same for scores sent today
//   <any path>/event.php?action=register&...   -> stores the event if its hash is right
// Answers are JSON: {"success":true,"code":"OK","result":...} or {"success":false,"code":"HASH","message":...}.
// Start: dotnet run --project stubs/ScoreServer -- [--port N] [--salt S] [--name ID=NAME ...]
// (or the environment variables GAME_SERVER_PORT, GAME_SERVER_SALT). In-process: new ScoreServer().Start().
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public sealed class ScoreServer : IDisposable
{
	/// The salt the game's Backend/Backend resource signs with unless GAME_SERVER_SALT says otherwise.
	const string DefaultSalt = "winter-games-salt";
	const int DefaultPort = 8765;

	public class Entry
	{
		public string id_facebook;
		public int score;
		public DateTime received;
		public Dictionary<string, string> fields;
	}

	readonly object _lock = new object();
	readonly List<Entry> _scores = new List<Entry>();
	readonly List<Dictionary<string, string>> _events = new List<Dictionary<string, string>>();
	readonly List<string> _requests = new List<string>();
	readonly Dictionary<string, string> _names = new Dictionary<string, string>();
	TcpListener _listener;
	CancellationTokenSource _stop;

	public ScoreServer() : this(Environment.GetEnvironmentVariable("GAME_SERVER_SALT") ?? DefaultSalt) { }
	public ScoreServer(string salt) { Salt = salt; }

	string Salt { get; set; }
	public int Port { get; private set; }
	public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }
	/// While set, requests are read but never answered (the game's request times out).
	public bool Stall { get; set; }

	public List<Entry> Scores { get { lock (_lock) return _scores.ToList(); } }
	public List<Dictionary<string, string>> Events { get { lock (_lock) return _events.ToList(); } }
	/// Every request's path and query as received, oldest first.
	public List<string> Requests { get { lock (_lock) return _requests.ToList(); } }

	/// The name shown for a player in the lists ("Player <id>" if none is given).
	public void SetName(string id, string name) { lock (_lock) _names[id] = name; }

	/// A score as if a player had sent it (to fill the lists).
	public void AddScore(string id, int score)
	{
		lock (_lock) _scores.Add(new Entry { id_facebook = id, score = score, received = DateTime.Now, fields = new Dictionary<string, string>() });
	}

	/// Listens on 127.0.0.1 at the port (0: a free one); returns this server.
	public ScoreServer Start(int port = 0)
	{
		_listener = new TcpListener(IPAddress.Loopback, port);
		_listener.Start();
		Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
		_stop = new CancellationTokenSource();
		var token = _stop.Token;
		Task.Run(() => AcceptLoop(token));
		return this;
	}

	public void Stop()
	{
		if (_listener == null) return;
		_stop.Cancel();
		_listener.Stop();
		_listener = null;
	}

	public void Dispose() { Stop(); }

	async Task AcceptLoop(CancellationToken token)
	{
		var listener = _listener;
		while (!token.IsCancellationRequested)
		{
			TcpClient client;
			try { client = await listener.AcceptTcpClientAsync(token); }
			catch (Exception) { return; }
			_ = Task.Run(() => Serve(client, token));
		}
	}

	void Serve(TcpClient client, CancellationToken token)
	{
		using (client)
		{
			try
			{
				var stream = client.GetStream();
				var reader = new StreamReader(stream, Encoding.ASCII);
				string requestLine = reader.ReadLine();
				if (string.IsNullOrEmpty(requestLine)) return;
				string header;
				while (!string.IsNullOrEmpty(header = reader.ReadLine())) { }
				string target = requestLine.Split(' ').Length > 1 ? requestLine.Split(' ')[1] : "/";
				lock (_lock) _requests.Add(target);
				if (Stall)
				{
					token.WaitHandle.WaitOne();
					return;
				}
				int status;
				string body = Answer(target, out status);
				byte[] content = body == Picture ? Convert.FromBase64String(BlankPng) : Encoding.UTF8.GetBytes(body);
				string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Type: "
					+ (body == Picture ? "image/png" : (body.StartsWith("{") ? "application/json" : "text/plain") + "; charset=utf-8") + "\r\nContent-Length: " + content.Length
					+ "\r\nConnection: close\r\n\r\n";
				byte[] headBytes = Encoding.ASCII.GetBytes(head);
				stream.Write(headBytes, 0, headBytes.Length);
				stream.Write(content, 0, content.Length);
				stream.Flush();
			}
			catch (IOException) { }
			catch (ObjectDisposedException) { }
		}
	}

	// A player's picture (graph/<id>/picture, standing in for the sign-in service's): a blank placeholder.
	const string Picture = "<picture>";
	const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

	/// The answer to one request target ("/backend/score.php?action=...").
	string Answer(string target, out int status)
	{
		status = 200;
		int q = target.IndexOf('?');
		string path = q < 0 ? target : target.Substring(0, q);
		var query = ParseQuery(q < 0 ? "" : target.Substring(q + 1));
		string file = path.Substring(path.LastIndexOf('/') + 1);
		string action = Get(query, "action");
		if (file == "picture") return Picture;
		if (file == "generate_id.php") return GenerateId();
		if (file == "score.php" && action == "register") return RegisterScore(query);
		if (file == "score.php" && action == "getAllGameScores") return Ranked(query, false);
		if (file == "score.php" && action == "getInGameDayScores") return Ranked(query, true);
		if (file == "event.php" && action == "register") return RegisterEvent(query);
		if (file == "score.php" || file == "event.php") return Error("ACTION", "Unknown action '" + action + "'");
		status = 404;
		return "Not found";
	}

	string GenerateId()
	{
		string body = Guid.NewGuid().ToString("N").Substring(0, 16);
		return "rp_" + body + "_" + Md5(Salt + "rp_" + body).Substring(5, 5);
	}

	// The hash is the MD5 of the salt and the fields in ScoreManager.Score.GetHash's order.
	string RegisterScore(Dictionary<string, string> query)
	{
		string expected = Md5(Salt + Get(query, "score") + Get(query, "time") + Get(query, "gameid") + Get(query, "levelid")
			+ Ids(query) + Get(query, "devicetype") + Get(query, "deviceinfo"));
		if (!string.Equals(expected, Get(query, "hash"), StringComparison.OrdinalIgnoreCase)) return Error("HASH", "The hash does not match");
		string id = Get(query, "id_facebook");
		if (id == "" || id == "-1") return Error("NO_FACEBOOK_ID", "The score has no Facebook id");
		int score;
		if (!int.TryParse(Get(query, "score"), NumberStyles.Integer, CultureInfo.InvariantCulture, out score)) return Error("SCORE", "The score is not a number");
		lock (_lock) _scores.Add(new Entry { id_facebook = id, score = score, received = DateTime.Now, fields = query });
		return "{\"success\":true,\"code\":\"OK\",\"result\":{\"id_facebook\":" + Json(id) + ",\"score\":" + score + "}}";
	}

	// The hash is the MD5 of the salt and the fields in EventManager.Event.GetHash's order.
	string RegisterEvent(Dictionary<string, string> query)
	{
		string expected = Md5(Salt + Get(query, "type") + Get(query, "data1") + Get(query, "data2") + Get(query, "data3") + Get(query, "time")
			+ Ids(query) + Get(query, "devicetype") + Get(query, "deviceinfo"));
		if (!string.Equals(expected, Get(query, "hash"), StringComparison.OrdinalIgnoreCase)) return Error("HASH", "The hash does not match");
		lock (_lock) _events.Add(query);
		return "{\"success\":true,\"code\":\"OK\",\"result\":{}}";
	}

	/// Each player's best score (today's only if asked), highest first, of the given ids if any.
	string Ranked(Dictionary<string, string> query, bool today)
	{
		var friends = Get(query, "friendIds").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
		List<Entry> scores;
		lock (_lock) scores = _scores.ToList();
		var best = scores
			.Where(e => !today || e.received.Date == DateTime.Now.Date)
			.Where(e => friends.Count == 0 || friends.Contains(e.id_facebook))
			.GroupBy(e => e.id_facebook)
			.Select(g => g.OrderByDescending(e => e.score).First())
			.OrderByDescending(e => e.score).ThenBy(e => e.received)
			.Select(e => "{\"id_facebook\":" + Json(e.id_facebook) + ",\"name\":" + Json(Name(e.id_facebook)) + ",\"score\":" + e.score + "}");
		return "{\"success\":true,\"code\":\"OK\",\"result\":[" + string.Join(",", best) + "]}";
	}

	string Name(string id)
	{
		string name;
		lock (_lock) return _names.TryGetValue(id, out name) ? name : "Player " + id;
	}

	static string Ids(Dictionary<string, string> q)
	{
		return Get(q, "id_facebook") + Get(q, "id_twitter") + Get(q, "id_gamecenter") + Get(q, "id_ios") + Get(q, "id_android") + Get(q, "id_supplied");
	}

	static string Error(string code, string message)
	{
		return "{\"success\":false,\"code\":" + Json(code) + ",\"message\":" + Json(message) + "}";
	}

	static string Get(Dictionary<string, string> q, string key) { string v; return q.TryGetValue(key, out v) ? v : ""; }

	static Dictionary<string, string> ParseQuery(string query)
	{
		var result = new Dictionary<string, string>();
		foreach (var pair in query.Split('&'))
		{
			if (pair.Length == 0) continue;
			int eq = pair.IndexOf('=');
			string key = Decode(eq < 0 ? pair : pair.Substring(0, eq));
			result[key] = eq < 0 ? "" : Decode(pair.Substring(eq + 1));
		}
		return result;
	}

	static string Decode(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

	public static string Md5(string text)
	{
		using (var md5 = MD5.Create())
			return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
	}

	static string Json(string s)
	{
		var sb = new StringBuilder("\"");
		foreach (char c in s)
		{
			if (c == '"' || c == '\\') sb.Append('\\').Append(c);
			else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
			else sb.Append(c);
		}
		return sb.Append('"').ToString();
	}

	public static int Main(string[] args)
	{
		string portText = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
		int port = string.IsNullOrEmpty(portText) ? DefaultPort : int.Parse(portText);
		var server = new ScoreServer();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--port") port = int.Parse(args[i + 1]);
			else if (args[i] == "--salt") server.Salt = args[i + 1];
			else if (args[i] == "--name" && args[i + 1].Contains("=")) server.SetName(args[i + 1].Split('=')[0], args[i + 1].Substring(args[i + 1].IndexOf('=') + 1));
			else { Console.Error.WriteLine("usage: ScoreServer [--port N] [--salt S] [--name ID=NAME ...]"); return 2; }
		}
		server.Start(port);
		Console.WriteLine("score server stand-in listening on " + server.Url + " (salt from GAME_SERVER_SALT or default); Ctrl+C stops it");
		var done = new ManualResetEventSlim();
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
		done.Wait();
		server.Stop();
		return 0;
	}
}
