using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Issue 11: the result screen after a song: its numbers, the game saved and sent to the server, the ranks of two
// platform users, Retry / New Song / Main Menu and the bonus rules (the server-down path: PlayTests' player run).
[Collection("game")]
public class ResultTests
{
	/// <summary>
	/// Run sets these as environment variables, so passing Rival makes the run a second platform
	/// user on the same home; with null, Run removes both variables.
	/// </summary>
	internal static readonly Dictionary<string, string> Rival = new Dictionary<string, string> { { "PLATFORM_USER_ID", "1002" }, { "PLATFORM_USER_NAME", "Rival" } };

	// From the song list: downloads the featured song (if not yet), plays it on Easy pressing the lane keys (or none)
	// until its result shows, then shows the result.
	internal static string[] Play(string title, bool keys)
	{
		List<string> c = new List<string> { "click FEATURED SONGS", "wait 1", "click " + title, "wait 1", "click DOWNLOAD", "wait 3",
			"click START", "wait 2", "click 215 307", "wait 6", "key Space" };
		// Sixteen rounds of half a second cover about 8 s, the length Featured gives its songs;
		// with keys false no lane is pressed.
		for (int i = 0; i < 16; i++) c.AddRange(keys ? new[] { "key A", "key S", "key D", "key F", "wait 0.5" } : new[] { "wait 0.5" });
		// The 20 seconds let the song end and the result screen appear before show prints it.
		c.AddRange(new[] { "wait 20", "show" });
		return c.ToArray();
	}

	// From the song list: adds the song file of the user's music folder with its tags and starts it on Easy.
	internal static string[] AddAndStart(string file, string title)
	{
		return new[] { "click ADD SONG", "wait 1", "click " + file, "click OPEN", "wait 3", "click OK", "wait 1", "click YES", "wait 2",
			"click " + title, "wait 1", "click START", "wait 2", "click 215 307", "wait 6", "key Space" };
	}

	// As AddAndStart, then waits for the song's end and shows the result.
	internal static string[] AddAndPlay(string file, string title, int seconds)
	{
		return AddAndStart(file, title).Concat(new[] { "wait " + (seconds + 20), "show" }).ToArray();
	}

	internal static string Featured(string home, params string[] titles)
	{
		string featured = Path.Combine(home, "featured");
		// Each title becomes an 8-second song tagged with it and the artist Band, zipped under the
		// title with dashes for spaces: "Result Song" gives Result-Song.zip.
		foreach (string title in titles)
			TestSongs.FeaturedZip(TestSongs.Make(Path.Combine(home, "src", title + ".flac"), 8, "TITLE=" + title, "ARTIST=Band"), featured, title.Replace(' ', '-'));
		return featured;
	}

	internal static string Value(string show, string label)
	{
		// Takes the text of the Label line right after the named one: a "Total" label followed by
		// Label "12" gives "12".
		Match m = Regex.Match(show, "Label \"" + label + "\" .*\nLabel \"([^\"]*)\"");
		Assert.True(m.Success, label + " in:\n" + show);
		return m.Groups[1].Value;
	}

	[Fact]
	public void TheResultIsSavedUploadedRankedAndLeadsToRetryNewSongAndMainMenu()
	{
		string home = PlayerRun.NewHome();
		using (TestSongs.Server server = new TestSongs.Server(Featured(home, "Result Song")))
		{
			// Retry plays the song a second time, so this run saves two games; wait 28 lets that
			// second play end.
			List<string> c = new List<string>(Play("Result Song", true)) { "click RETRY SONG", "wait 6", "scene", "key Space", "wait 28", "show", "click NEW SONG", "wait 2", "show" };
			string first = PlayerRun.Run(home, null, server.Port, 150, AddSongTests.ToSongList(c.ToArray())).Output;
			Assert.DoesNotContain("\nException:", "\n" + first);
			string[] shows = TestSongs.Shows(first);
			Assert.Contains("Label \"RESULTS\"", shows[0]);
			Assert.Contains("Label \"Result Song\"", shows[0]);
			// Every note is counted once, as hit or as missed.
			Assert.Equal(int.Parse(Value(shows[0], "Total")), int.Parse(Value(shows[0], "Hit")) + int.Parse(Value(shows[0], "Missed")));
			string[] games = TestSongs.Query(home, "SELECT score, failout, data_version, network_record_created FROM Game ORDER BY id");
			Assert.Equal(2, games.Length);
			// Score shown as "1,234" must be stored as "1234|0|1.0|1".
			Assert.Equal(Value(shows[0], "Score").Replace(",", "") + "|0|1.0|1", games[0]);
			Assert.Equal(2, Regex.Matches(server.Log, "POST /games.xml").Count);
			int scene = first.IndexOf("> scene", StringComparison.Ordinal);
			// The scene printed after Retry, up to the next Space press, must be the game level's.
			Assert.Contains("Level: " + ConstValue.GAME_LEVEL, first.Substring(scene, first.IndexOf("> key Space", scene, StringComparison.Ordinal) - scene));
			Assert.Contains("Label \"RESULTS\"", shows[1]);
			Assert.Contains("Label \"MY SONGS\"", shows[2]);

			string second = PlayerRun.Run(home, Rival, server.Port, 150, AddSongTests.ToSongList(Play("Result Song", false).Concat(new[] { "click MAIN MENU", "wait 2", "show" }).ToArray())).Output;
			Assert.DoesNotContain("\nException:", "\n" + second);
			shows = TestSongs.Shows(second);
			Assert.Contains("Label \"RESULTS\"", shows[0]);
			string global = shows[0].Substring(shows[0].IndexOf("GLOBAL LEADERBOARDS", StringComparison.Ordinal));
			// The first user, who pressed keys, must rank above Rival, who pressed none.
			Assert.True(global.IndexOf("Label \"Player\"", StringComparison.Ordinal) < global.IndexOf("Label \"Rival\"", StringComparison.Ordinal), global);
			// The better of the two saved scores is the one shown, with thousands separators.
			Assert.Contains(string.Format("Label \"{0:#,0} Points\"", games.Max(g => int.Parse(g.Split('|')[0]))), global);
			Assert.Contains("Label \"0 Points\"", global);
			Assert.Contains("bg PLAY", shows[1]);
		}
	}

	[Fact]
	public void AccuracyEarnsABonusOfTenOrSevenPercentOfTheScore()
	{
		PlayTests.Play(0, 6, "3 4", "1 8", null);
		PlayTests.At(3); Host.Press(KeyCode.A);
		PlayTests.At(4); Host.Press(KeyCode.F);
		Host.RunFrames(150);
		Assert.Equal(100, PlayTests.data.accuracy);
		// data.score already holds the bonus, so it is taken off first: a score of 1100 with bonus
		// 100 gives (1100 - 100) * 0.1 = 100.
		Assert.Equal((int)((PlayTests.data.score - PlayTests.data.performanceBonus) * 0.1f), PlayTests.data.performanceBonus);
		Assert.True(PlayTests.data.performanceBonus > 0);

		PlayTests.Play(0, 8, string.Join(" ", Enumerable.Range(0, 10).Select(i => (3 + i * 0.4f).ToString(System.Globalization.CultureInfo.InvariantCulture))), string.Join(" ", Enumerable.Repeat("1", 10)), null);
		// The loop starts at 1, so the note at 3 s is missed: 9 of 10 hit gives 90 accuracy and
		// the 7% bonus.
		for (int i = 1; i < 10; i++) { PlayTests.At(3 + i * 0.4f); Host.Press(KeyCode.A); }
		Host.RunFrames(200);
		Assert.Equal(90, PlayTests.data.accuracy);
		Assert.Equal((int)((PlayTests.data.score - PlayTests.data.performanceBonus) * 0.07f), PlayTests.data.performanceBonus);
	}
}
