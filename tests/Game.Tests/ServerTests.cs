using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// Issue 5: the game against the server stand-in at start-up: the user's account (POST, then PUT on a new name),
// the featured list kept in step with the local songs, and a start with the server down.
public class ServerTests
{
	/// <summary>
	/// The script for five of the six runs: accept the first screen, wait six seconds so start-up
	/// requests can happen, then quit.
	/// </summary>
	static readonly string[] Start = { "click I Accept", "wait 6", "quit" };

	/// <summary>
	/// Each User row as "username|network_record_id"; an account not yet known to the server reads
	/// "Player|".
	/// </summary>
	static string[] Users(string home)
	{
		return TestSongs.Query(home, "SELECT username, network_record_id FROM User");
	}

	/// <summary>
	/// Two runs share one home, so the second run sees the account row the first one stored.
	/// </summary>
	[Fact]
	public void TheAccountIsCreatedOnceAndANewNameIsSentWithPut()
	{
		string home = PlayerRun.NewHome();
		using (TestSongs.Server server = new TestSongs.Server(Path.Combine(home, "featured")))
		{
			// The leading "\n" lets the check catch an "Exception:" on the very first line of
			// output as well as at any later line start.
			Assert.DoesNotContain("\nException:", "\n" + PlayerRun.Run(home, null, server.Port, 60, Start).Output);
			// Single() fails unless there is exactly one User row; field 1 is the server's record
			// id.
			string guid = Users(home).Single().Split('|')[1];
			// 36 is the length of a GUID written with hyphens: 32 hex digits and 4 hyphens.
			Assert.Equal(36, guid.Length);
			Assert.Contains("POST /accounts.xml", server.Log);
			var renamed = new Dictionary<string, string> { { "PLATFORM_USER_NAME", "Renamed" } };
			Assert.DoesNotContain("\nException:", "\n" + PlayerRun.Run(home, renamed, server.Port, 60, Start).Output);
			// The second run must address the stored guid, so the rename updates the existing
			// account.
			Assert.Contains("PUT /accounts/" + guid + ".xml", server.Log);
			// The log spans both runs, so a single POST line shows the second run created no new
			// account.
			Assert.Single(server.Log.Split('\n'), l => l.StartsWith("POST /accounts.xml"));
			Assert.Equal("Renamed|" + guid, Users(home).Single());
		}
	}

	/// <summary>
	/// A and B are seeded as zips in the folder the server serves. After the first run, B's zip is
	/// removed and A's is rebuilt with a new title, and the second run must bring the Song rows
	/// into line.
	/// </summary>
	[Fact]
	public void FeaturedRowsFollowTheServersList()
	{
		string home = PlayerRun.NewHome(), featured = Path.Combine(home, "featured");
		// The two ids differ only in the last character, so ORDER BY network_record_id lists A
		// before B.
		const string A = "7e2b0000-2222-4000-8000-00000000000a", B = "7e2b0000-2222-4000-8000-00000000000b";
		TestSongs.FeaturedZip(TestSongs.Make(Path.Combine(home, "a.flac"), 3, "TITLE=Old Title"), featured, A);
		TestSongs.FeaturedZip(TestSongs.Make(Path.Combine(home, "b.flac"), 3, "TITLE=Song B"), featured, B);
		string rows = "SELECT network_record_id, title FROM Song WHERE featured = '1' ORDER BY network_record_id";
		using (TestSongs.Server server = new TestSongs.Server(featured))
		{
			PlayerRun.Run(home, null, server.Port, 60, Start);
			Assert.Equal(new[] { A + "|Old Title", B + "|Song B" }, TestSongs.Query(home, rows));
			File.Delete(Path.Combine(featured, B + ".zip"));
			string zip = TestSongs.FeaturedZip(TestSongs.Make(Path.Combine(home, "a2.flac"), 3, "TITLE=New Title"), featured, A);
			// Moves the rebuilt zip's write time five minutes ahead so it is clearly later than
			// anything from the first run.
			File.SetLastWriteTimeUtc(zip, DateTime.UtcNow.AddMinutes(5));
			Assert.DoesNotContain("\nException:", "\n" + PlayerRun.Run(home, null, server.Port, 60, Start).Output);
			// Each of the two runs asked for the featured list once.
			Assert.Equal(2, server.Log.Split('\n').Count(l => l.StartsWith("GET /featured_songs.xml")));
		}
		// Read after the server is disposed: only A is left, carrying its new title.
		Assert.Equal(new[] { A + "|New Title" }, TestSongs.Query(home, rows));
	}

	[Fact]
	public void WithTheServerDownTheMenuIsReachedAndTheAccountFollowsLater()
	{
		string home = PlayerRun.NewHome();
		// Binding to port 0 then stopping leaves a port with nothing listening, so the game's
		// requests find no server.
		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		int port = ((IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();
		PlayerRun.Result run = PlayerRun.Run(home, null, port, 60, "click I Accept", "wait 6", "key Return", "wait 3", "show", "quit");
		Assert.DoesNotContain("\nException:", "\n" + run.Output);
		// Shows(...)[0] is the text printed by the first "show", taken after Return has left the
		// loading screen.
		Assert.Contains("[MainMenuButton] bg PLAY", TestSongs.Shows(run.Output)[0]);
		// With no server reached, the row has no record id yet.
		Assert.Equal("Player|", Users(home).Single());
		using (TestSongs.Server server = new TestSongs.Server(Path.Combine(home, "featured")))
		{
			// A later run on the same home, with the server up, posts the pending account.
			PlayerRun.Run(home, null, server.Port, 60, Start);
			Assert.Contains("POST /accounts.xml", server.Log);
		}
		Assert.Equal(36, Users(home).Single().Split('|')[1].Length);
	}

	/// <summary>
	/// Captured once when the class loads, so Proxy(0) can restore it after a test swaps it.
	/// </summary>
	static readonly IWebProxy UsualProxy = WebRequest.DefaultWebProxy;

	// In-process: the game's network driver goes through a proxy on loopback at port; 0 puts the usual proxy back.
	static void Proxy(int port)
	{
		WebRequest.DefaultWebProxy = port == 0 ? UsualProxy : new WebProxy("http://127.0.0.1:" + port);
	}

	// A proxy on loopback that answers each request with the next of answers ("202 Accepted|body"), keeping the connection open.
	static int Answering(params string[] answers)
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		// Starting at -1 makes the first Interlocked.Increment give index 0. The counter is shared
		// by all connections, so answers go out in the order requests arrive.
		int next = -1;
		// One background thread accepts connections and each client gets its own background
		// thread; neither keeps the test process alive.
		new Thread(() => { while (true) { TcpClient client = listener.AcceptTcpClient(); new Thread(() => {
			StreamReader reader = new StreamReader(client.GetStream());
			string line;
			// Each pass serves one request: the request line, then headers up to the empty line.
			try { while ((line = reader.ReadLine()) != null) {
				int length = 0;
				// Substring(15) drops the 15-character "Content-Length:" prefix; int.Parse accepts
				// the space left before the number.
				for (; line != ""; line = reader.ReadLine()) if (line.StartsWith("Content-Length:")) length = int.Parse(line.Substring(15));
				// The body is read and discarded so the next ReadLine starts at the next request
				// on the same connection.
				reader.ReadBlock(new char[length], 0, length);
				string[] answer = answers[Interlocked.Increment(ref next)].Split('|');
				// For "204 No Content|" the split gives "204 No Content" and "", so the reply
				// carries Content-Length: 0 and no body.
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes("HTTP/1.1 " + answer[0] + "\r\nContent-Length: " + answer[1].Length + "\r\n\r\n" + answer[1]);
				client.GetStream().Write(bytes, 0, bytes.Length);
			} } catch (IOException) { }
		}) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
		return ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	[Fact]
	public void TheDriverReadsNestedAndEmptyElementsAndClosesEveryAnswer()
	{
		NetworkModelDriver driver = new NetworkModelDriver();
		// The six answers match, in order, the calls below: Show, All, Update and three more
		// Shows.
		Proxy(Answering("200 OK|<root><id>7</id><stats><plays>2</plays></stats><title>T</title><genre nil=\"true\"/><artist>A</artist></root>",
			"200 OK|<root><item><id>1</id></item><item/><item><id>3</id></item></root>", "204 No Content|",
			"202 Accepted|<root></root>", "202 Accepted|<root></root>", "202 Accepted|<root></root>"));
		try
		{
			Hashtable shown;
			// The nested <stats> element comes back as its own Hashtable, and genre with
			// nil="true" is left out of the table.
			Assert.Equal(ModelDriverStatus.Success, driver.Show("Networkuser_song", "7", out shown));
			Assert.Equal("2", ((Hashtable)shown["stats"])["plays"]);
			Assert.Equal("7|T|A|False", shown["id"] + "|" + shown["title"] + "|" + shown["artist"] + "|" + shown.ContainsKey("genre"));
			ArrayList rows;
			Assert.Equal(ModelDriverStatus.Success, driver.All("Networkfeatured_song", out rows));
			Assert.Equal(3, rows.Count);
			// The empty <item/> element yields a null entry at index 1.
			Assert.Null(rows[1]);
			Assert.Equal("3", ((Hashtable)rows[2])["id"]);
			// The 204 answer with an empty body maps to Modified.
			Assert.Equal(ModelDriverStatus.Modified, driver.Update("Networkaccount", "a1", new Hashtable { { "username", "Ann" } }));
			// These three calls take the remaining 202 answers, each expected to report Success.
			for (int i = 0; i < 3; i++)
				Assert.Equal(ModelDriverStatus.Success, driver.Show("Networkaccount", "a1", out shown));
		}
		finally { Proxy(0); }
	}

	[Fact]
	public void QueryValuesAndExceptionPostsReachTheServerWhole()
	{
		using (TestSongs.Server server = new TestSongs.Server(Path.Combine(PlayerRun.NewHome(), "featured")))
		{
			NetworkModelDriver driver = new NetworkModelDriver();
			Proxy(server.Port);
			try
			{
				// The login holds an ampersand and spaces, so any value sent without encoding
				// would reach the server broken.
				Hashtable account = new Hashtable { { "login", "Ann & Bo" }, { "platform_name", "STEAM" }, { "username", "Ann" } };
				Assert.Equal(ModelDriverStatus.Success, driver.Create("Networkaccount", false, account));
				// Reads account_guid from the same hashtable after Create has run on it.
				driver.Create("Networkgame", true, new Hashtable { { "account_guid", account["account_guid"] }, { "song_guid", "s1" }, { "difficulty", "Hard" }, { "score", "50" } });
				ArrayList rows;
				// The URL_OVERRIDE entry gives the request path "scores.xml"; friends carries the
				// ampersand login again.
				driver.All("Networkgame", new Hashtable { { NetworkModelDriver.URL_OVERRIDE, "scores.xml" }, { "account_guid", "me" },
					{ "song_guid", "s1" }, { "difficulty", "Hard" }, { "friends", new[] { "Ann & Bo" } } }, out rows);
				Assert.Equal(2, rows.Count);
				Assert.Equal("Ann", ((Hashtable)rows[1])["username"]);

				// Creates the ControllerManager only when none exists, because the singleton
				// outlives a single test in this process.
				if (ControllerManager.Singleton == null)
					new GameObject("GlobalObject").AddComponent<ControllerManager>();
				for (int i = 0; i < 3; i++)
					Util.Exception_Log(new Exception("posted " + i), true);
				// Posts can land after Exception_Log returns, so the log is polled up to 100 times
				// at 100 ms each, about ten seconds.
				Func<int> posts = () => server.Log.Split('\n').Count(l => l.StartsWith("POST /rzone_logger/log.php"));
				for (int i = 0; i < 100 && posts() < 3; i++)
					Thread.Sleep(100);
				// Exactly three lines: no post lost and none sent twice.
				Assert.Equal(3, posts());
			}
			finally { Proxy(0); }
		}
	}
}
