using System;
using Xunit;

// Issue 12 through the player: quick play.
public class QuickPlayTests
{
	static string After(string output, string command)
	{
		int at = output.IndexOf("> " + command, StringComparison.Ordinal);
		Assert.True(at >= 0, "no " + command + " in:\n" + output);
		return output.Substring(at);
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
