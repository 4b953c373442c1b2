/*
 * Runs the player against a local HTTP server that serves zipped songs from a folder, then checks
 * the player's printed UI dumps, the server's request log and the song database. The first test
 * lists two featured songs, downloads one and starts it. The second serves a zip holding only an
 * XML file and expects the download to fail and stay offered.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// Issue 13: featured songs from the server stand-in: the song list shows them under FEATURED SONGS; DOWNLOAD
// fetches and unpacks one and it plays; a zip without song.ogg leaves its row not downloaded.
public class FeaturedTests
{
	/// <summary>
	/// Record ids of the two songs: the server is asked for /&lt;id&gt;.zip, and the id with each
	/// '-' turned into '_' names the song's content folder.
	/// </summary>
	const string One = "5d1c0a9e-1111-4000-8000-000000000001", Two = "5d1c0a9e-1111-4000-8000-000000000002";

	[Fact]
	public void DownloadsAFeaturedSongAndPlaysIt()
	{
		string home = PlayerRun.NewHome(), featured = Path.Combine(home, "featured");
		TestSongs.FeaturedZip(TestSongs.Make(Path.Combine(home, "src", "one.flac"), 20, "TITLE=Featured One", "ARTIST=Band A"), featured, One);
		TestSongs.FeaturedZip(TestSongs.Make(Path.Combine(home, "src", "two.flac"), 5, "TITLE=Featured Two", "ARTIST=Band B"), featured, Two);
		using (TestSongs.Server server = new TestSongs.Server(featured))
		{
			// The first show lists both titles; the second, after DOWNLOAD, has no DOWNLOAD button
			// and an enabled START; the last scene dump must report the game level, so the song
			// really started.
			PlayerRun.Result run = PlayerRun.Run(home, null, server.Port, 120, AddSongTests.ToSongList("click FEATURED SONGS", "wait 1", "show",
				"click Featured One", "wait 1", "click DOWNLOAD", "wait 3", "show", "click START", "wait 2", "click 215 307", "wait 6",
				"key Space", "wait 3", "scene"));
			Assert.DoesNotContain("\nException:", "\n" + run.Output);
			Assert.Contains("GET /" + One + ".zip", server.Log);
			string[] shows = TestSongs.Shows(run.Output);
			Assert.Contains("Button \"Featured One\"", shows[0]);
			Assert.Contains("Button \"Featured Two\"", shows[0]);
			Assert.DoesNotContain("DOWNLOAD", shows[1]);
			Assert.Contains("Button \"START\" [BlackButton] bg BlackButton (7", shows[1]);
			Assert.Contains("Level: " + ConstValue.GAME_LEVEL, run.Output.Substring(run.Output.LastIndexOf("> scene", StringComparison.Ordinal)));
		}
		// Query joins the columns with '|': the ogg path under the record's content folder, then
		// four level-file rows and three curve rows tied to that song.
		Assert.Equal("/Data_l/Content/" + One.Replace('-', '_') + "/song.ogg|4|3", TestSongs.Query(home, "SELECT ogg_song_file_path, "
			+ "(SELECT COUNT(*) FROM GameDataFile WHERE Song_id = Song.id), (SELECT COUNT(*) FROM CurveFile WHERE Song_id = Song.id) FROM Song WHERE network_record_id = @0", One).Single());
	}

	[Fact]
	public void AZipWithoutASongIsNotDownloaded()
	{
		string home = PlayerRun.NewHome(), featured = Path.Combine(home, "featured"), readme = Path.Combine(home, "readme.xml");
		File.WriteAllText(readme, "<notASong/>");
		TestSongs.Zip(Path.Combine(featured, One + ".zip"), readme);
		using (TestSongs.Server server = new TestSongs.Server(featured))
		{
			string output = PlayerRun.Run(home, null, server.Port, 120, AddSongTests.ToSongList("click FEATURED SONGS", "wait 1", "click " + One,
				"wait 1", "click DOWNLOAD", "wait 3", "show", "click OK", "wait 1", "show")).Output;
			Assert.DoesNotContain("\nException:", "\n" + output);
			string[] shows = TestSongs.Shows(output);
			// shows[0] is the error after DOWNLOAD; shows[1], after OK, still offers DOWNLOAD.
			Assert.Contains("The song could not be downloaded.", shows[0]);
			Assert.Contains("Button \"DOWNLOAD\"", shows[1]);
		}
		// The Song row exists from the listing, but its ogg path stays empty.
		Assert.Equal("", TestSongs.Query(home, "SELECT ogg_song_file_path FROM Song WHERE network_record_id = @0", One).Single());
	}
}
