using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

// Issue 5: the game against the server stand-in at start-up: the user's account (POST, then PUT on a new name),
// the featured list kept in step with the local songs, and a start with the server down.
public class ServerTests
{
	static readonly string[] Start = { "click I Accept", "wait 6", "quit" };

	static string[] Users(string home)
	{
		return TestSongs.Query(home, "SELECT username, network_record_id FROM User");
	}

	[Fact]
	public void TheAccountIsCreatedOnceAndANewNameIsSentWithPut()
	{
		string home = PlayerRun.NewHome();
		using (TestSongs.Server server = new TestSongs.Server(Path.Combine(home, "featured")))
		{
			Assert.DoesNotContain("\nException:", "\n" + PlayerRun.Run(home, null, server.Port, 60, Start).Output);
			string guid = Users(home).Single().Split('|')[1];
			Assert.Equal(36, guid.Length);
			Assert.Contains("POST /accounts.xml", server.Log);
			var renamed = new Dictionary<string, string> { { "PLATFORM_USER_NAME", "Renamed" } };
			Assert.DoesNotContain("\nException:", "\n" + PlayerRun.Run(home, renamed, server.Port, 60, Start).Output);
			Assert.Contains("PUT /accounts/" + guid + ".xml", server.Log);
			Assert.Single(server.Log.Split('\n'), l => l.StartsWith("POST /accounts.xml"));
			Assert.Equal("Renamed|" + guid, Users(home).Single());
		}
	}

	[Fact]
	public void FeaturedRowsFollowTheServersList()
	{
		string home = PlayerRun.NewHome(), featured = Path.Combine(home, "featured");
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
			File.SetLastWriteTimeUtc(zip, DateTime.UtcNow.AddMinutes(5));
			Assert.DoesNotContain("\nException:", "\n" + PlayerRun.Run(home, null, server.Port, 60, Start).Output);
			Assert.Equal(2, server.Log.Split('\n').Count(l => l.StartsWith("GET /featured_songs.xml")));
		}
		Assert.Equal(new[] { A + "|New Title" }, TestSongs.Query(home, rows));
	}

	[Fact]
	public void WithTheServerDownTheMenuIsReachedAndTheAccountFollowsLater()
	{
		string home = PlayerRun.NewHome();
		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		int port = ((IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();
		PlayerRun.Result run = PlayerRun.Run(home, null, port, 60, "click I Accept", "wait 6", "key Return", "wait 3", "show", "quit");
		Assert.DoesNotContain("\nException:", "\n" + run.Output);
		Assert.Contains("[MainMenuButton] bg PLAY", TestSongs.Shows(run.Output)[0]);
		Assert.Equal("Player|", Users(home).Single());
		using (TestSongs.Server server = new TestSongs.Server(Path.Combine(home, "featured")))
		{
			PlayerRun.Run(home, null, server.Port, 60, Start);
			Assert.Contains("POST /accounts.xml", server.Log);
		}
		Assert.Equal(36, Users(home).Single().Split('|')[1].Length);
	}
}
