using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Issue 17 through the player: help categories from help.xml and a category's text, the scrolling credits,
// and the profile with the platform user's name and the library's size, and its numbers after a completed song.
// Issue 33 in process: a help file that stops parsing in its first section.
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

	// An indent that is no number ends the parse before any section is complete: the help screen draws with no sections.
	[Fact]
	public void HelpFileThatFailsInItsFirstSectionDrawsNoSection()
	{
		string resources = Path.Combine(PlayerRun.NewHome(), "Resources"), en = Path.Combine(resources, "languages", "en");
		Directory.CreateDirectory(Path.Combine(en, "help"));
		File.Copy(Path.Combine(Host.ResourcesRoot, "languages", "en", "strings.txt"), Path.Combine(en, "strings.txt"));
		File.WriteAllText(Path.Combine(en, "help", "help.xml"), "<helpfile><help header=\"Basics\"><text indent=\"one\">Press Return.</text></help></helpfile>");
		Directory.SetCurrentDirectory(PlayerRun.NewHome());
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			bool done = false;
			Host.ResourcesRoot = resources;
			PlayerRun.Scene(() => { MainMenuManager.createGlobalObject(() => PlatformController.Singleton.Updated += (s, e) => done |= e.type == PlatformController.UpdateEventType.LEADERBOARD); Scene_MainMenu.Build(); }, 1);
			for (int i = 0; i < 300 && !done; i++) { Host.RunFrames(1); System.Threading.Thread.Sleep(5); }
			new GameObject("Help").AddComponent<HelpViewController>().Show();
			Host.RunFrames(3);
		}
		finally { Console.SetOut(console); Host.ResourcesRoot = null; }
		Assert.Contains("Could not load help files", log.ToString());
		Assert.DoesNotContain("Exception:", log.ToString());
		Assert.Contains("Button \"BACK\" [BlackButton]", string.Join("\n", Host.Show()));
	}
}
