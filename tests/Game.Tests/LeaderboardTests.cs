using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Issue 14: the leaderboards of two platform users who played two featured songs, the second after a server restart, and DataGrid's rank order.
public class LeaderboardTests
{
	static string Order(ArrayList rows, IComparer comparer)
	{
		rows.Sort(comparer);
		return string.Join(" ", rows.Cast<DataGrid.RowEntry>().Select(r => r.name));
	}

	[Fact]
	public void TheGlobalTabRanksBothUsersPerSongAndDifficultyAndSongStatsShowThePlatformBoards()
	{
		string home = PlayerRun.NewHome(), first, second, featured = ResultTests.Featured(home, "Board One", "Board Two", "Board Three"), state = Path.Combine(home, "state.xml");
		using (TestSongs.Server server = new TestSongs.Server(featured, state))
			first = PlayerRun.Run(home, null, server.Port, 180, AddSongTests.ToSongList(ResultTests.Play("Board One", true)
				.Concat(new[] { "click NEW SONG", "wait 2" }).Concat(ResultTests.Play("Board Two", false)).ToArray())).Output;
		// The second user starts the game again: a new server with the same state file.
		using (TestSongs.Server server = new TestSongs.Server(featured, state))
			second = PlayerRun.Run(home, ResultTests.Rival, server.Port, 180, AddSongTests.ToSongList(ResultTests.Play("Board One", false)
				.Concat(new[] { "click NEW SONG", "wait 2" }).Concat(ResultTests.Play("Board Two", true)).Concat(new[] { "click MAIN MENU", "wait 2",
				"click RANK", "wait 1", "click MY STATS", "wait 3", "show", "click 330 209", "wait 1", "click 267 249", "wait 2", "show",
				"click Board Two", "wait 2", "show", "click Board Three", "wait 2", "show", "click FRIENDS' SCORES", "wait 2", "show",
				"click SONG STATS", "wait 3", "click Songs Completed", "wait 1", "show" }).ToArray())).Output;
		Assert.DoesNotContain("\nException:", "\n" + first + second);
		string[] shows = TestSongs.Shows(second).Skip(2).ToArray();
		Assert.Contains("Box \"No stats yet.\"", shows[0]);
		Assert.Contains("Button \"Board One\" [CurrentListItem]", shows[1]);
		Assert.True(Rows(shows[1]) == "1 Player 2 Rival 2 Rival", shows[1]);
		Assert.True(Rows(shows[2]) == "1 Rival 2 Player 1 Rival", shows[2]);
		Assert.Contains("Box \"No stats yet.\"", shows[3]);
		Assert.Contains("Toggle \"FRIENDS' SCORES\" [TabToggleButton] bg TabToggleButton (on)", shows[4]);
		Assert.Contains("Box \"No stats yet.\"", shows[4]);
		Assert.Equal("1 Player 2 2 Rival 2 2 Rival 2", Rows(shows[5]));
	}

	// With no songs in the library (the server features none) the global tab says the boards are unavailable.
	[Fact]
	public void AnEmptyLibrarySaysTheBoardsAreUnavailable()
	{
		string home = PlayerRun.NewHome(), output, featured = Directory.CreateDirectory(Path.Combine(home, "featured")).FullName;
		using (TestSongs.Server server = new TestSongs.Server(featured))
			output = PlayerRun.Run(home, null, server.Port, 120, "click I Accept", "wait 8", "key Return", "wait 2", "click RANK", "wait 1", "click MY STATS", "wait 2", "show").Output;
		Assert.DoesNotContain("\nException:", "\n" + output);
		Assert.Contains("Box \"The leaderboards are not available right now.\"", PlayerRun.Between(output, "show", null));
	}

	// The rank, name and detail labels of the grid's rows and the player's own row.
	static string Rows(string show)
	{
		return string.Join(" ", Regex.Matches(show, "Label \"([^\"]*)\" \\[(?:Label)\\]").Cast<Match>().Select(m => m.Groups[1].Value).Where(v => !v.EndsWith("Points")));
	}

	[Fact]
	public void RowsSortByRank()
	{
		ArrayList rows = new ArrayList();
		foreach (var r in new[] { new { name = "bob", rank = 3 }, new { name = "Al", rank = 1 }, new { name = "carl", rank = 2 }, new { name = "Dee", rank = 12 } })
			rows.Add(new DataGrid.RowEntry { name = r.name, rank = r.rank });
		Assert.Equal("Al carl bob Dee", Order(rows, new DataGrid.RankCompararer()));
	}
}
