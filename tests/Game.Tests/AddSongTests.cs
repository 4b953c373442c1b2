/*
 * Drives the game player through scripted clicks to add songs from a test home's Music folder,
 * then checks both the drawn screens and the local database. ToSongList builds every script: it
 * gets past the licence, reaches the song list, runs the test's own steps and quits. Each "show"
 * step captures the screen, and TestSongs.Shows splits the output so shows[i] is the i-th capture.
 * The first test also runs a local server and checks the fingerprint upload in its log.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// Issue 7: ADD SONG in the song list: the file browser, the analysis stand-in, the saved song and its fingerprint
// upload; a duplicate, a file that is not audio and a cancelled analysis add nothing.
public class AddSongTests
{
	/// <summary>
	/// The fixed prefix accepts the licence, presses Return and clicks two screen positions to
	/// reach the song list. "quit" is always appended, so callers pass only the steps in between.
	/// </summary>
	internal static string[] ToSongList(params string[] more)
	{
		return new[] { "click I Accept", "wait 6", "key Return", "wait 3", "click 856 232", "wait 1", "click 856 323", "wait 2" }
			.Concat(more).Concat(new[] { "quit" }).ToArray();
	}

	[Fact]
	public void AddsASongPickedInTheFileBrowser()
	{
		string home = PlayerRun.NewHome(), music = Path.Combine(home, "Music");
		TestSongs.Make(Path.Combine(music, "tune.flac"), 12, "TITLE=Tagged Tune", "ARTIST=Test Artist");
		TestSongs.Make(Path.Combine(music, "Albums", "inner.wav"), 3);
		File.WriteAllText(Path.Combine(music, "notes.txt"), "not a song");
		string[] shows;
		// The server offers a featured song named "Zed Song", so the later FEATURED SONGS capture
		// has an entry with DOWNLOAD. The server is disposed only after its log has been checked.
		using (TestSongs.Server server = new TestSongs.Server(ResultTests.Featured(home, "Zed Song")))
		{
			string output = PlayerRun.Run(home, null, server.Port, 120, ToSongList("click ADD SONG", "wait 1", "show", "click Albums", "click Albums",
				"wait 1", "show", "click BACK", "wait 1", "click tune.flac", "click tune.flac", "wait 4", "show", "click OK", "wait 1", "show",
				"click YES", "wait 2", "show", "click FEATURED SONGS", "wait 1", "show")).Output;
			Assert.DoesNotContain("\nException:", "\n" + output);
			Assert.Contains("POST /user_songs.xml", server.Log);
			shows = TestSongs.Shows(output);
		}
		// The browser lists folders and candidate audio files but hides notes.txt. After entering
		// Albums (shows[1]) only that folder's inner.wav appears.
		Assert.Contains("Button \"Albums\" [FBLabelStyle]", shows[0]);
		Assert.Contains("Button \"tune.flac\" [FBLabelStyle]", shows[0]);
		Assert.DoesNotContain("notes.txt", shows[0]);
		Assert.Contains("Button \"inner.wav\"", shows[1]);
		Assert.DoesNotContain("tune.flac", shows[1]);
		Assert.Contains("ANALYSIS COMPLETE", shows[2]);
		Assert.Contains("Title: Tagged Tune\\nArtist: Test Artist", shows[3]);
		Assert.Contains("\"Tagged Tune\"", shows[4]);
		Assert.Contains("Button \"Test Artist\"", shows[4]);
		Assert.Contains("Button \"DOWNLOAD\"", shows[5]);
		Assert.Contains("Button \"START\" [BlackButton] bg BlackButton (disabled)", shows[5]);
		// Only songs added from a file have source_song_file_path set, so Single() also proves
		// that exactly one song was added.
		string[] song = TestSongs.Query(home, "SELECT title, artist, network_record_id, ogg_song_file_path FROM Song WHERE source_song_file_path IS NOT NULL")
			.Single().Split('|');
		Assert.Equal(new[] { "Tagged Tune", "Test Artist" }, song.Take(2));
		Assert.NotEqual("", song[2]);
		Assert.True(File.Exists(Path.Combine(home, ".platform-stand-in", "1001") + song[3]));
		// The saved song must have 4 GameDataFile rows and 3 CurveFile rows linked by Song_id.
		Assert.Equal("4|3", TestSongs.Query(home, "SELECT (SELECT COUNT(*) FROM GameDataFile WHERE Song_id = Song.id), (SELECT COUNT(*) "
			+ "FROM CurveFile WHERE Song_id = Song.id) FROM Song WHERE source_song_file_path IS NOT NULL").Single());
	}

	[Fact]
	public void ADuplicateAFileThatIsNotAudioAndACancelledAnalysisAddNothing()
	{
		string home = PlayerRun.NewHome(), music = Path.Combine(home, "Music");
		TestSongs.Make(Path.Combine(music, "dup.flac"), 5, "TITLE=Dup Tune");
		TestSongs.Make(Path.Combine(music, "long.flac"), 1800);
		File.WriteAllText(Path.Combine(music, "bad.mp3"), "not audio at all");
		// The steps run in order: add dup.flac, add it again (shows[0]), try bad.mp3 (shows[1]),
		// then start long.flac and capture after only 0.3 so analysis is still under way
		// (shows[2]). Cancelling returns to MY SONGS (shows[3]). Four BACKs climb to the root "/"
		// (shows[4]), and opening it lists folders (shows[5]).
		string output = PlayerRun.Start(home, ToSongList("click ADD SONG", "wait 1", "click dup.flac", "click OPEN", "wait 3", "click OK", "wait 1",
			"click YES", "wait 2", "click ADD SONG", "wait 1", "click dup.flac", "click OPEN", "wait 1", "show", "click OK", "wait 1",
			"click ADD SONG", "wait 1", "click bad.mp3", "click OPEN", "wait 2", "show", "click OK", "wait 1",
			"click ADD SONG", "wait 1", "click long.flac", "click OPEN", "wait 0.3", "show", "click CANCEL", "wait 2", "show",
			"click ADD SONG", "wait 1", "click BACK", "click BACK", "click BACK", "click BACK", "wait 1", "show", "click /", "click /", "wait 1", "show")).Output;
		Assert.DoesNotContain("\nException:", "\n" + output);
		string[] shows = TestSongs.Shows(output);
		Assert.Contains("This song is already in your library.", shows[0]);
		Assert.Contains("The song could not be analyzed.", shows[1]);
		Assert.Contains("Label \"ANALYZING\"", shows[2]);
		Assert.Contains("MY SONGS", shows[3]);
		Assert.DoesNotContain("ANALYZING", shows[3]);
		Assert.Contains("Button \"/\" [FBLabelStyle]", shows[4]);
		Assert.Contains("[FBDirIconStyle]", shows[5]);
		// None of the failed or cancelled attempts may leave a row, so only the first Dup Tune
		// remains.
		Assert.Equal("Dup Tune", TestSongs.Query(home, "SELECT title FROM Song WHERE source_song_file_path IS NOT NULL").Single());
	}
}
