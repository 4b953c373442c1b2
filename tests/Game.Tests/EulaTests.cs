using System.IO;
using Xunit;

// The licence agreement as a new user meets it through the player: declining quits, accepting is stored and
// moves on to the sonic splash scene, and a later start does not ask again.
public class EulaTests
{
	[Fact]
	public void DeclineQuitsAcceptMovesOnAndIsRemembered()
	{
		string home = PlayerRun.NewHome();
		PlayerRun.Result declined = PlayerRun.Start(home, "show", "click I Decline", "show");
		Assert.Contains("Label \"End User License Agreement\"", declined.Output);
		Assert.Contains("Button \"I Accept\"", declined.Output);
		Assert.Contains("Button \"I Decline\"", declined.Output);
		Assert.False(declined.TimedOut);
		int decline = declined.Output.IndexOf("> click I Decline");
		Assert.True(decline > 0 && !declined.Output.Substring(decline).Contains("> show"));
		Assert.False(File.Exists(Path.Combine(declined.WorkDir, "PlayerPrefs.txt")) && File.ReadAllText(Path.Combine(declined.WorkDir, "PlayerPrefs.txt")).Contains("AgreedToEula0"));

		PlayerRun.Result accepted = PlayerRun.Start(home, "click I Accept", "wait 1", "scene", "quit");
		Assert.Contains("Level: " + ConstValue.SONIC_SPLASH, accepted.Output);
		Assert.Equal(0, accepted.ExitCode);

		PlayerRun.Result again = PlayerRun.Start(home, "show", "scene", "quit");
		Assert.DoesNotContain("I Accept", again.Output);
		Assert.Contains("Level: " + ConstValue.SONIC_SPLASH, again.Output);
		foreach (PlayerRun.Result r in new[] { declined, accepted, again })
			Assert.DoesNotContain("\nException:", "\n" + r.Output);
	}
}
