// Stand-in for the game's server (not the real service): a small HTTP/1.1 server on 127.0.0.1 that the
// game reaches through http_proxy (request lines carry absolute URIs). It keeps accounts, user songs and
// games (in memory, and in the --state file when one is given), ranks scores from the kept games, and
// serves featured songs from a folder of song zips (tags from each zip's song.ogg Vorbis comments).
// user_songs: the fingerprint names the song. An fp seen before (or equal to the one in a featured zip's
// song.fp) answers that song's guid and tags; a new fp gets a new guid and no tags (empty title).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using NVorbis;
using Record = System.Collections.Generic.Dictionary<string, string>;

static class Server
{
	static readonly object gate = new object();
	static List<Record> accounts = new List<Record>(), songs = new List<Record>(), games = new List<Record>();
	static string featuredDir, stateFile;

	static int Main(string[] args)
	{
		int port = -1;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--port") port = int.Parse(args[i + 1]);
			else if (args[i] == "--featured") featuredDir = Path.GetFullPath(args[i + 1]);
			else if (args[i] == "--state") stateFile = Path.GetFullPath(args[i + 1]);
		}
		if (port < 0) {
			Console.Error.WriteLine("usage: mono server.exe --port N [--featured DIR] [--state FILE]");
			return 2;
		}
		LoadState();
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Log("listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		while (true) {
			TcpClient client = listener.AcceptTcpClient();
			new Thread(() => Serve(client)) { IsBackground = true }.Start();
		}
	}

	static void Log(string line)
	{
		lock (Console.Out) { Console.WriteLine(line); Console.Out.Flush(); }
	}

	static void Serve(TcpClient client)
	{
		using (client) {
			try {
				Stream s = client.GetStream();
				string line;
				while ((line = ReadLine(s)) != null) {
					if (line == "") continue;
					string[] parts = line.Split(' ');
					Record headers = new Record(StringComparer.OrdinalIgnoreCase);
					string h;
					while (!string.IsNullOrEmpty(h = ReadLine(s))) {
						int c = h.IndexOf(':');
						if (c > 0) headers[h.Substring(0, c).Trim()] = h.Substring(c + 1).Trim();
					}
					string method = parts[0], target = parts.Length > 1 ? parts[1] : "/";
					if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase)) {
						int p = target.IndexOf('/', 7);
						target = p < 0 ? "/" : target.Substring(p);
					}
					if (Get(headers, "Expect").ToLowerInvariant() == "100-continue") Send(s, "HTTP/1.1 100 Continue\r\n\r\n", null);
					byte[] body = ReadBody(s, headers);
					Log(method + " " + target);
					int status = 200;
					string type = "application/xml";
					byte[] answer;
					try {
						answer = Handle(method, target, headers, body, ref type);
					} catch (Exception e) {
						Console.Error.WriteLine("error: " + e);
						answer = null;
						status = 500;
					}
					if (answer == null) {
						if (status == 200) status = 404;
						answer = new byte[0];
					}
					bool close = parts.Length < 3 || parts[2] == "HTTP/1.0" || Get(headers, "Connection").ToLowerInvariant() == "close"
						|| Get(headers, "Proxy-Connection").ToLowerInvariant() == "close";
					Send(s, "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 404 ? " Not Found" : " Error") + "\r\nContent-Type: " + type
						+ "\r\nContent-Length: " + answer.Length + "\r\nConnection: " + (close ? "close" : "keep-alive") + "\r\n\r\n", answer);
					if (close) break;
				}
			} catch (IOException) {
			}
		}
	}

	static string ReadLine(Stream s)
	{
		List<byte> bytes = new List<byte>();
		int b;
		while ((b = s.ReadByte()) >= 0 && b != '\n') bytes.Add((byte)b);
		if (b < 0 && bytes.Count == 0) return null;
		return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
	}

	static byte[] ReadExactly(Stream s, int n)
	{
		byte[] data = new byte[n];
		for (int got = 0, r; got < n; got += r) {
			if ((r = s.Read(data, got, n - got)) <= 0) throw new IOException("connection closed");
		}
		return data;
	}

	static byte[] ReadBody(Stream s, Record headers)
	{
		if (Get(headers, "Transfer-Encoding").ToLowerInvariant().Contains("chunked")) {
			MemoryStream body = new MemoryStream();
			int size;
			while ((size = int.Parse(ReadLine(s).Split(';')[0].Trim(), NumberStyles.HexNumber)) > 0) {
				body.Write(ReadExactly(s, size), 0, size);
				ReadLine(s);
			}
			while (!string.IsNullOrEmpty(ReadLine(s))) { }
			return body.ToArray();
		}
		int length;
		return int.TryParse(Get(headers, "Content-Length"), out length) ? ReadExactly(s, length) : new byte[0];
	}

	static void Send(Stream s, string head, byte[] body)
	{
		byte[] h = Encoding.ASCII.GetBytes(head);
		s.Write(h, 0, h.Length);
		if (body != null) s.Write(body, 0, body.Length);
		s.Flush();
	}

	static byte[] Handle(string method, string target, Record headers, byte[] body, ref string type)
	{
		int q = target.IndexOf('?');
		string path = Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q));
		Dictionary<string, List<string>> query = new Dictionary<string, List<string>>();
		foreach (string pair in (q < 0 ? "" : target.Substring(q + 1)).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)) {
			int e = pair.IndexOf('=');
			string key = Uri.UnescapeDataString(e < 0 ? pair : pair.Substring(0, e));
			if (!query.ContainsKey(key)) query[key] = new List<string>();
			query[key].Add(e < 0 ? "" : Uri.UnescapeDataString(pair.Substring(e + 1)));
		}
		lock (gate) {
			if (method == "GET" && path == "/featured_songs.xml") return List(Featured(), "item");
			if (method == "GET" && path == "/scores.xml") return List(Scores(query), "score");
			if (method == "POST" && path == "/accounts.xml") return Single(CreateAccount(ParseXml(body)));
			if (method == "PUT" && path.StartsWith("/accounts/")) return Single(Update(accounts, "account_guid", path, ParseXml(body)));
			if (method == "POST" && path == "/games.xml") return Single(CreateGame(ParseXml(body)));
			if (method == "POST" && path == "/user_songs.xml") return Single(CreateUserSong(ParseMultipart(Get(headers, "Content-Type"), body)));
			if (method == "GET" && path.EndsWith(".zip") && featuredDir != null) {
				string file = Path.Combine(featuredDir, Path.GetFileName(path));
				type = "application/zip";
				return File.Exists(file) ? File.ReadAllBytes(file) : null;
			}
		}
		return null;
	}

	static string Get(Record r, string key)
	{
		string value;
		return r != null && r.TryGetValue(key, out value) && value != null ? value : "";
	}

	static void Merge(Record into, Record from, string idField)
	{
		foreach (KeyValuePair<string, string> f in from) {
			if (f.Key != idField) into[f.Key] = f.Value;
		}
	}

	static Record CreateAccount(Record fields)
	{
		Record account = accounts.Find(a => Get(a, "login") == Get(fields, "login") && Get(a, "platform_name") == Get(fields, "platform_name"));
		if (account == null) {
			account = new Record { { "account_guid", Guid.NewGuid().ToString() } };
			accounts.Add(account);
		}
		Merge(account, fields, "account_guid");
		SaveState();
		return account;
	}

	// PUT <model>s/<id>.xml: merges the sent fields into the record kept under that id (kept anew when unknown).
	static Record Update(List<Record> store, string idField, string path, Record fields)
	{
		string id = Path.GetFileNameWithoutExtension(path);
		Record record = store.Find(r => Get(r, idField) == id);
		if (record == null) {
			record = new Record { { idField, id } };
			store.Add(record);
		}
		Merge(record, fields, idField);
		SaveState();
		return record;
	}

	static Record CreateGame(Record fields)
	{
		Record game = new Record { { "id", (games.Count + 1).ToString() } };
		Merge(game, fields, "id");
		games.Add(game);
		SaveState();
		return game;
	}

	static Record CreateUserSong(Dictionary<string, byte[]> parts)
	{
		byte[] fp;
		string hash = parts.TryGetValue("fp", out fp) && fp.Length > 0 ? Hash(fp) : null;
		Record song = hash == null ? null : songs.Find(r => Get(r, "_fp") == hash);
		if (song != null) return song;
		song = new Record();
		Record featured = hash == null ? null : Featured().Find(r => Get(r, "_fp") == hash);
		if (featured != null) {
			foreach (string key in new[] { "song_guid", "title", "artist", "album", "genre", "url" }) song[key] = Get(featured, key);
		} else {
			song["song_guid"] = Guid.NewGuid().ToString();
			song["url"] = Text(parts, "url");
		}
		song["account_guid"] = Text(parts, "account_guid");
		song["milliseconds"] = Text(parts, "milliseconds");
		if (hash != null) song["_fp"] = hash;
		songs.Add(song);
		SaveState();
		return song;
	}

	static string Text(Dictionary<string, byte[]> parts, string name)
	{
		byte[] value;
		return parts.TryGetValue(name, out value) ? Encoding.UTF8.GetString(value) : "";
	}

	static string Hash(byte[] data)
	{
		using (SHA1 sha = SHA1.Create()) return BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "");
	}

	static double Score(Record game)
	{
		double score;
		return double.TryParse(Get(game, "score"), NumberStyles.Float, CultureInfo.InvariantCulture, out score) ? score : 0;
	}

	// Each account's best game for the song and difficulty, ranked by score (earlier game first on a tie).
	// relative=1: the rows above, at and below the player's; count=N: the player's row, then the top N.
	static List<Record> Scores(Dictionary<string, List<string>> query)
	{
		Func<string, string> arg = k => query.ContainsKey(k) ? query[k][0] : "";
		string me = arg("account_guid");
		List<string> friends = query.ContainsKey("friends[]") ? query["friends[]"] : null;
		Dictionary<string, Record> best = new Dictionary<string, Record>();
		foreach (Record game in games) {
			string owner = Get(game, "account_guid");
			if (Get(game, "song_guid") != arg("song_guid") || Get(game, "difficulty") != arg("difficulty")) continue;
			if (friends != null && owner != me && !friends.Contains(Get(accounts.Find(a => Get(a, "account_guid") == owner), "login"))) continue;
			Record kept;
			if (!best.TryGetValue(owner, out kept) || Score(game) > Score(kept)) best[owner] = game;
		}
		List<Record> board = best.Values.OrderByDescending(Score).ThenBy(g => int.Parse(g["id"])).Select((g, i) => {
			Record account = accounts.Find(a => Get(a, "account_guid") == Get(g, "account_guid"));
			string name = Get(account, "username") != "" ? Get(account, "username") : Get(account, "login") != "" ? Get(account, "login") : Get(g, "account_guid");
			return new Record { { "id", g["id"] }, { "account_guid", Get(g, "account_guid") }, { "username", name }, { "login", Get(account, "login") },
				{ "score", Get(g, "score") }, { "rank", (i + 1).ToString() }, { "song_guid", Get(g, "song_guid") }, { "difficulty", Get(g, "difficulty") } };
		}).ToList();
		int mine = board.FindIndex(r => r["account_guid"] == me);
		Record none = new Record();
		if (arg("relative") == "1") {
			if (mine < 0) return new List<Record> { none, none, none };
			return new List<Record> { mine > 0 ? board[mine - 1] : none, board[mine], mine + 1 < board.Count ? board[mine + 1] : none };
		}
		int count;
		if (!int.TryParse(arg("count"), out count) || count < 1) count = 100;
		List<Record> list = new List<Record> { mine < 0 ? none : board[mine] };
		list.AddRange(board.Take(count));
		return list;
	}

	// One record per zip in the featured folder, read afresh on every call.
	static List<Record> Featured()
	{
		List<Record> list = new List<Record>();
		if (featuredDir == null || !Directory.Exists(featuredDir)) return list;
		foreach (string zip in Directory.GetFiles(featuredDir, "*.zip").OrderBy(f => f, StringComparer.Ordinal)) {
			string name = Path.GetFileNameWithoutExtension(zip);
			Record song = new Record { { "song_guid", name } };
			try {
				using (ZipArchive archive = ZipFile.OpenRead(zip)) {
					ZipArchiveEntry ogg = archive.GetEntry("song.ogg"), fp = archive.GetEntry("song.fp");
					if (ogg != null) {
						using (VorbisReader vorbis = new VorbisReader(new MemoryStream(Bytes(ogg)), true)) {
							foreach (string tag in new[] { "title", "artist", "album", "genre", "url" }) song[tag] = vorbis.Tags.GetTagSingle(tag.ToUpperInvariant(), false);
						}
					}
					if (fp != null) {
						byte[] data = Bytes(fp);
						int skip = 4 + BitConverter.ToInt32(data, 0);
						song["_fp"] = Hash(data.Skip(skip).ToArray());
					}
				}
			} catch (Exception e) {
				Console.Error.WriteLine("featured " + Path.GetFileName(zip) + ": " + e.Message);
			}
			if (Get(song, "title") == "") song["title"] = name;
			song["zipfile"] = "/" + Path.GetFileName(zip);
			song["timestamp"] = ((int)(File.GetLastWriteTimeUtc(zip) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();
			list.Add(song);
		}
		return list;
	}

	static byte[] Bytes(ZipArchiveEntry entry)
	{
		using (Stream s = entry.Open()) {
			MemoryStream m = new MemoryStream();
			s.CopyTo(m);
			return m.ToArray();
		}
	}

	static Record ParseXml(byte[] body)
	{
		Record fields = new Record();
		if (body.Length == 0) return fields;
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(Encoding.UTF8.GetString(body));
		foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
			if (node.NodeType == XmlNodeType.Element) fields[node.Name] = node.InnerText;
		}
		return fields;
	}

	static Dictionary<string, byte[]> ParseMultipart(string contentType, byte[] body)
	{
		Dictionary<string, byte[]> parts = new Dictionary<string, byte[]>();
		int b = contentType.IndexOf("boundary=");
		if (b < 0) return parts;
		byte[] delimiter = Encoding.ASCII.GetBytes("\r\n--" + contentType.Substring(b + 9).Split(';')[0].Trim('"', ' '));
		int pos = Find(body, delimiter.Skip(2).ToArray(), 0);
		while (pos >= 0) {
			int start = pos + delimiter.Length - 2, headEnd = Find(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
			int next = headEnd < 0 ? -1 : Find(body, delimiter, headEnd + 4);
			if (next < 0) break;
			string head = Encoding.UTF8.GetString(body, start, headEnd - start);
			int n = head.IndexOf("; name=\"");
			if (n >= 0) parts[head.Substring(n + 8, head.IndexOf('"', n + 8) - n - 8)] = body.Skip(headEnd + 4).Take(next - headEnd - 4).ToArray();
			pos = next + 2;
		}
		return parts;
	}

	static int Find(byte[] data, byte[] pattern, int from)
	{
		for (int i = from; i <= data.Length - pattern.Length; i++) {
			int j = 0;
			while (j < pattern.Length && data[i + j] == pattern[j]) j++;
			if (j == pattern.Length) return i;
		}
		return -1;
	}

	// Records as the game's parser reads them: no self-closing elements; empty and internal ("_") fields left out.
	static string Fields(Record record)
	{
		StringBuilder xml = new StringBuilder();
		foreach (KeyValuePair<string, string> f in record) {
			if (!f.Key.StartsWith("_") && !string.IsNullOrEmpty(f.Value)) xml.Append("<" + f.Key + ">" + SecurityElement.Escape(f.Value) + "</" + f.Key + ">");
		}
		return xml.ToString();
	}

	static byte[] Single(Record record)
	{
		return Encoding.UTF8.GetBytes("<root>" + Fields(record) + "</root>");
	}

	static byte[] List(List<Record> records, string item)
	{
		return Encoding.UTF8.GetBytes("<root>" + string.Concat(records.Select(r => "<" + item + ">" + Fields(r) + "</" + item + ">")) + "</root>");
	}

	static void SaveState()
	{
		if (stateFile == null) return;
		string xml = "<state>" + string.Concat(new[] { accounts, songs, games }.Select((store, i) => "<store>" + string.Concat(store.Select(r =>
			"<item>" + string.Concat(r.Select(f => "<f n=\"" + SecurityElement.Escape(f.Key) + "\">" + SecurityElement.Escape(f.Value) + "</f>")) + "</item>")) + "</store>")) + "</state>";
		File.WriteAllText(stateFile + ".tmp", xml);
		if (File.Exists(stateFile)) File.Delete(stateFile);
		File.Move(stateFile + ".tmp", stateFile);
	}

	static void LoadState()
	{
		if (stateFile == null || !File.Exists(stateFile)) return;
		XmlDocument doc = new XmlDocument();
		doc.Load(stateFile);
		List<Record>[] stores = { accounts, songs, games };
		int i = 0;
		foreach (XmlNode store in doc.DocumentElement.ChildNodes) {
			foreach (XmlNode item in store.ChildNodes) {
				Record r = new Record();
				foreach (XmlNode f in item.ChildNodes) r[f.Attributes["n"].Value] = f.InnerText;
				stores[i].Add(r);
			}
			i++;
		}
	}
}
