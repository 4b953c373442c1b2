using System;
using System.Linq;
using Xunit;

// Issue 17 through the player: help categories from help.xml and a category's text, the scrolling credits,
// and the profile with the platform user's name and the library's size, and its numbers after a completed song.
public class ExtrasTests
{
	[Fact]
	public void HelpCreditsAndProfile()
	{
		PlayerRun.Result run = PlayerRun.Start(PlayerRun.NewHome(), "click I Accept", "wait 8", "key Return", "wait 2",
			"click EXTRA", "wait 1", "click HELP", "wait 2", "show", "click Lane Keys", "wait 1", "show",
			"click BACK", "wait 2", "click CREDITS", "wait 12", "show", "click BACK", "wait 2",
			"click BACK", "wait 1", "click RANK", "wait 1", "click MY PROFILE", "wait 2", "show", "quit");
		string output = run.Output;
		Assert.DoesNotContain("\nException:", "\n" + output);
		string help = PlayerRun.Between(output, "show", "click Lane Keys");
		foreach (string category in new[] { "Getting Started", "Adding Songs", "Choosing a Song", "Difficulties", "Lane Keys", "Mix Power", "Pause and Scoring" })
			Assert.Contains("Button \"" + category + "\"", help);
		Assert.Contains("Label \"Getting Started\"", help);
		string lanes = PlayerRun.Between(output, "click Lane Keys", "click BACK");
		Assert.Contains("By default the first keys are A, S, D and F", lanes);
		string credits = PlayerRun.Between(output, "wait 12", "click BACK");
		Assert.Contains("Label \"Game Team\"", credits);
		Assert.Contains("Label \"Executive Producer\"", credits);
		string profile = PlayerRun.Between(output, "click MY PROFILE", "quit");
		Assert.Contains("Label \"PROFILE\"", profile);
		Assert.Contains("Label \"Player\"", profile);
		Assert.Contains("Label \"Songs in library: 1\"", profile);
		Assert.Contains("Label \"Experience: 0 / 400\"", profile);
	}

	// A featured song (which earns experience at any length) played through on Easy, then the profile.
	[Fact]
	public void ProfileNumbersMoveAfterACompletedSong()
	{
		string home = PlayerRun.NewHome();
		using (TestSongs.Server server = new TestSongs.Server(ResultTests.Featured(home, "Profile Song")))
		{
			string output = PlayerRun.Run(home, null, server.Port, 150, AddSongTests.ToSongList(ResultTests.Play("Profile Song", true)
				.Concat(new[] { "click MAIN MENU", "wait 2", "click RANK", "wait 1", "click MY PROFILE", "wait 2", "show" }).ToArray())).Output;
			Assert.DoesNotContain("\nException:", "\n" + output);
			string profile = TestSongs.Shows(output).Last();
			Assert.Contains("Texture [image Texture2D]", profile);
			Assert.Contains("Label \"Songs completed: 1\"", profile);
			Assert.Matches("Label \"Total points earned: [1-9]", profile);
			Assert.Contains("Label \"Experience: 100 / 400\"", profile);
			Assert.Matches(@"LevelFill\] \(\d+,\d+ 192x48\)", profile);
		}
	}
}
