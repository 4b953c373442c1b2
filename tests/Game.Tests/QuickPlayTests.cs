using System;
using System.Linq;
using Xunit;

// Issue 12: quick play through the player, and its no-fail rule.
[Collection("game")]
public class QuickPlayTests
{
	static string After(string output, string command)
	{
		int at = output.IndexOf("> " + command, StringComparison.Ordinal);
		Assert.True(at >= 0, "no " + command + " in:\n" + output);
		return output.Substring(at);
	}

	[Fact]
	public void QuickPlayStartsOneOfTheSongsAtTheOptionsDifficultyAndShowsItsResult()
	{
		string home = PlayerRun.NewHome();
		string[] titles = { "Quick One", "Quick Two", "Quick Three" };
		using (TestSongs.Server server = new TestSongs.Server(ResultTests.Featured(home, titles)))
		{
			string[] download = titles.SelectMany(t => new[] { "click FEATURED SONGS", "wait 1", "click " + t, "wait 1", "click DOWNLOAD", "wait 3" }).ToArray();
			string output = PlayerRun.Run(home, null, server.Port, 150, AddSongTests.ToSongList(download.Concat(new[] { "click BACK", "wait 2", "click PLAY", "wait 1",
				"click QUICK PLAY", "wait 8", "key Space", "wait 22", "show", "click NEXT SONG", "wait 8", "scene" }).ToArray())).Output;
			Assert.DoesNotContain("\nException:", "\n" + output);
			string result = TestSongs.Shows(output).Last();
			Assert.Contains("Label \"RESULTS\"", result);
			Assert.Single(titles, t => result.Contains("Label \"" + t + "\""));
			Assert.Contains("[image MediumDifficultyButtonActive]", result);
			Assert.Contains("Button \"NEXT SONG\"", result);
			Assert.DoesNotContain("LEADERBOARDS", result);
			Assert.Contains("Level: " + ConstValue.GAME_LEVEL, After(output, "click NEXT SONG"));
			Assert.DoesNotContain("POST /games.xml", server.Log);
		}
		Assert.Equal("0", TestSongs.Query(home, "SELECT COUNT(*) FROM Game").Single());
	}

	[Fact]
	public void NoFailQuickPlayFinishesASongWithNoKeyPressed()
	{
		PlayTests.Play(3, 14, string.Join(" ", Enumerable.Range(0, 50).Select(i => (2.5f + i * 0.2f).ToString(System.Globalization.CultureInfo.InvariantCulture))), string.Join(" ", Enumerable.Repeat("2", 50)), null);
		PlayTests.data.IsQuickPlay = PlayTests.data.QuickPlayNoFail = true;
		PlayTests.At(14);
		UnityEngine.Host.RunFrames(150);
		Assert.Equal(GameDataScript.GAME_RESULT_STATE.SUCCESS, PlayTests.data.gameResultState);
		Assert.Equal(50, PlayTests.data.missedNote);
	}

	[Fact]
	public void WithAnEmptyLibraryQuickPlayAsksForASongThenOpensTheSongList()
	{
		PlayerRun.Result run = PlayerRun.Start(PlayerRun.NewHome(), "click I Accept", "wait 6", "key Return", "wait 2",
			"click PLAY", "wait 1", "click QUICK PLAY", "wait 2", "show", "click OK", "wait 2", "show", "quit");
		Assert.DoesNotContain("\nException:", "\n" + run.Output);
		string dialog = After(run.Output, "click QUICK PLAY");
		Assert.Contains("Label \"Add at least one song to your library first.\"", dialog.Substring(0, dialog.IndexOf("> click OK")));
		string list = After(run.Output, "click OK");
		Assert.Contains("Label \"MY SONGS\"", list);
		Assert.Contains("Button \"ADD SONG\"", list);
		Assert.DoesNotContain("Add at least one song", list);
	}
}
