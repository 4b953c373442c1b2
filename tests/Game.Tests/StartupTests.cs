/*
 * Runs the player on a fresh home as a new user would meet it and slices the printed output
 * between script commands. One test covers the seizure warning, the menu appearing only after
 * KeypadEnter, the four main-menu image buttons and the sub-menu opened by the first button. It
 * then reads the User row the platform user produced straight from the SQLite file. The other test
 * covers the exit dialog: Escape, NO, a held Escape, then YES ending the process with exit code 0.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Xunit;

// Issue 4: start-up through the player as a new user meets it: the loading screen, the controllers and the
// platform user, the main menu and its sub-menus, and the exit dialog.
public class StartupTests
{
	// Main-menu buttons are images, clicked by their texture's name.
	const string FirstButton = "click PLAY", FourthButton = "click BACK";

	/// <summary>
	/// Splitting on part gives one more piece than there are matches: "a,b,c" split on "," gives 3
	/// pieces, so the count is 2.
	/// </summary>
	static int Count(string text, string part)
	{
		return text.Split(new[] { part }, StringSplitOptions.None).Length - 1;
	}

	[Fact]
	public void LoadingScreenThenMainMenuWithThePlatformUser()
	{
		string home = PlayerRun.NewHome();
		PlayerRun.Result run = PlayerRun.Start(home, "click I Accept", "wait 1", "show", "key Return", "wait 8",
			"key KeypadEnter", "wait 3", "show", FirstButton, "wait 1", "show", FourthButton, "wait 1", "show", "quit");
		string output = run.Output;
		Assert.DoesNotContain("\nException:", "\n" + output);
		string loading = PlayerRun.Between(output, "show", "key Return");
		Assert.Contains("Label \"WARNING: A very small number of people may have seizures", loading);
		Assert.Contains("[image LoadingPill3]", loading);
		// During the eight-second wait after Return, the main menu has not appeared yet; it shows
		// only after KeypadEnter.
		Assert.DoesNotContain("MAIN_MENU", PlayerRun.Between(output, "key Return", "key KeypadEnter"));
		string menu = PlayerRun.Between(output, "key KeypadEnter", FirstButton);
		Assert.Contains("MAIN_MENU", menu);
		// The four main-menu buttons carry empty labels and are told apart only by their images.
		Assert.Equal(4, Count(menu, "Button \"\" [MainMenuButton]"));
		Assert.Contains("Texture [image CHALLENGE]", PlayerRun.Between(output, FirstButton, FourthButton));
		// A null end makes Between take the rest of the output, so the CHALLENGE image is gone
		// after the fourth button.
		Assert.DoesNotContain("CHALLENGE", PlayerRun.Between(output, FourthButton, null));

		string data = Path.Combine(home, ".platform-stand-in", "1001", "Data_l", "data");
		using (var connection = new SQLiteConnection("URI=\"file:" + data + "\""))
		{
			connection.Open();
			using (var command = new SQLiteCommand("SELECT login, platform_name, username, COUNT(*) FROM User", connection))
			using (var reader = command.ExecuteReader())
			{
				Assert.True(reader.Read());
				Assert.Equal("1001", reader[0].ToString());
				Assert.Equal("STEAM", reader[1].ToString());
				Assert.Equal("Player", reader[2].ToString());
				// Exactly one User row exists after the first start.
				Assert.Equal(1L, Convert.ToInt64(reader[3]));
			}
		}
	}

	[Fact]
	public void EscapeOpensExitDialogNoClosesItYesQuits()
	{
		string home = PlayerRun.NewHome();
		// Between the "down Escape" and "up Escape" commands, Escape is held for 0.4 s.
		PlayerRun.Result run = PlayerRun.Start(home, "click I Accept", "wait 8", "key Return", "wait 2",
			"key Escape", "wait 1", "show", "click NO", "wait 1", "show", "down Escape", "wait 0.4", "show", "up Escape", "wait 1", "click YES", "wait 1", "show");
		Assert.DoesNotContain("\nException:", "\n" + run.Output);
		string dialog = PlayerRun.Between(run.Output, "show", "click NO");
		Assert.Contains("Label \"Are you sure you want to quit?\"", dialog);
		Assert.Contains("Button \"YES\"", dialog);
		Assert.Contains("Button \"NO\"", dialog);
		string closed = PlayerRun.Between(run.Output, "click NO", "down Escape");
		Assert.Contains("[MainMenuButton]", closed);
		Assert.DoesNotContain("Are you sure", closed);
		// A held Escape opens the dialog once; it does not close it again while held.
		Assert.Contains("Are you sure", PlayerRun.Between(run.Output, "down Escape", "up Escape"));
		string quit = PlayerRun.Between(run.Output, "click YES", null);
		Assert.Contains("PlatformController.Shutdown", quit);
		// After YES, no further "show" is echoed, because the game has shut down.
		Assert.DoesNotContain("> show", quit);
		Assert.False(run.TimedOut);
		// The run ended by itself, not by timeout, with exit code 0.
		Assert.Equal(0, run.ExitCode);
	}
}
