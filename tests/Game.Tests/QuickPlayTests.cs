/*
 * Runs quick play in the player against a local server of three songs, and in process through
 * PlayTests for the no-fail rule, and checks the prompt shown with an empty library.
 */
using System;
using System.Linq;
using Xunit;

// Issue 12: quick play through the player, and its no-fail rule.
[Collection("game")]
public class QuickPlayTests
{
	[Fact]
	public void QuickPlayStartsOneOfTheSongsAtTheOptionsDifficultyAndShowsItsResult()
	{
		string home = PlayerRun.NewHome();
		string[] titles = { "Quick One", "Quick Two", "Quick Three" };
		using (TestSongs.Server server = new TestSongs.Server(ResultTests.Featured(home, titles)))
		{
			// Only the first two titles are downloaded, so Quick Three stays undownloaded.
			string[] download = titles.Take(2).SelectMany(t => new[] { "click FEATURED SONGS", "wait 1", "click " + t, "wait 1", "click DOWNLOAD", "wait 3" }).ToArray();
			// The 713 727 point is Hard, the same point OptionsTests uses; the later START proves
			// it by loading band_hard.xml.
			string output = PlayerRun.Run(home, null, server.Port, 200, AddSongTests.ToSongList(download.Concat(new[] { "click BACK", "wait 2", "click PLAY", "wait 1",
				"click QUICK PLAY", "wait 8", "key Space", "wait 22", "show", "click NEXT SONG", "wait 8", "scene", "key Escape", "wait 1", "click MAIN MENU",
				"click YES", "wait 3", "click BACK", "wait 2", "click EXTRA", "wait 1", "click OPTIONS", "wait 2", "click 851 544", "click 713 727",
				"click OK", "wait 2", "click BACK", "wait 1", "click PLAY", "wait 1", "click QUICK PLAY", "wait 3", "click Quick Three", "wait 1", "show",
				"click Quick Two", "wait 1", "click START", "wait 8", "show" }).ToArray())).Output;
			Assert.DoesNotContain("\nException:", "\n" + output);
			string result = TestSongs.Shows(output)[0];
			Assert.Contains("Label \"RESULTS\"", result);
			// Exactly one title appears on the result. Before the options change the difficulty is
			// medium; quick play shows no leaderboards, posts no game and saves no Game row.
			Assert.Single(titles, t => result.Contains("Label \"" + t + "\""));
			Assert.Contains("[image MediumDifficultyButtonActive]", result);
			Assert.Contains("Button \"NEXT SONG\"", result);
			Assert.DoesNotContain("LEADERBOARDS", result);
			Assert.Contains("Level: " + ConstValue.GAME_LEVEL, PlayerRun.Between(output, "click NEXT SONG", "key Escape"));
			string chooser = TestSongs.Shows(output)[1];
			// The second show is the quick-play chooser after clicking Quick Three; it lacks the
			// song list's ADD SONG, DOWNLOAD and EDIT buttons.
			Assert.Contains("Label \"Quick Three\" [CurrentListItem]", chooser);
			foreach (string hidden in new[] { "ADD SONG", "DOWNLOAD", "EDIT" })
				Assert.DoesNotContain("\"" + hidden + "\"", chooser);
			Assert.Contains("band_hard.xml", PlayerRun.Between(output, "click START", null));
			Assert.Contains("Label \"Quick Two\"", TestSongs.Shows(output)[2]);
			Assert.DoesNotContain("POST /games.xml", server.Log);
		}
		Assert.Equal("0", TestSongs.Query(home, "SELECT COUNT(*) FROM Game").Single());
	}

	[Fact]
	public void NoFailQuickPlayFinishesASongWithNoKeyPressed()
	{
		PlayTests.Play(3, 14, string.Join(" ", Enumerable.Range(0, 50).Select(i => (2.5f + i * 0.2f).ToString(System.Globalization.CultureInfo.InvariantCulture))), string.Join(" ", Enumerable.Repeat("2", 50)), null);
		// The no-fail flags are set after Play has started the song. It uses the same expert
		// pattern that fails in PlayTests, and 150 more frames let the song's end be handled.
		PlayTests.data.IsQuickPlay = PlayTests.data.QuickPlayNoFail = true;
		PlayTests.At(14);
		UnityEngine.Host.RunFrames(150);
		Assert.Equal(GameDataScript.GAME_RESULT_STATE.SUCCESS, PlayTests.data.gameResultState);
		// All 50 notes are missed, yet the result is SUCCESS.
		Assert.Equal(50, PlayTests.data.missedNote);
	}

	[Fact]
	public void WithAnEmptyLibraryQuickPlayAsksForASongThenOpensTheSongList()
	{
		PlayerRun.Result run = PlayerRun.Start(PlayerRun.NewHome(), "click I Accept", "wait 6", "key Return", "wait 2",
			"click PLAY", "wait 1", "click QUICK PLAY", "wait 2", "show", "click OK", "wait 2", "show", "quit");
		Assert.DoesNotContain("\nException:", "\n" + run.Output);
		// The prompt shows between QUICK PLAY and OK; after OK the song list opens without it.
		Assert.Contains("Label \"Add at least one song to your library first.\"", PlayerRun.Between(run.Output, "click QUICK PLAY", "click OK"));
		string list = PlayerRun.Between(run.Output, "click OK", null);
		Assert.Contains("Label \"MY SONGS\"", list);
		Assert.Contains("Button \"ADD SONG\"", list);
		Assert.DoesNotContain("Add at least one song", list);
	}
}
