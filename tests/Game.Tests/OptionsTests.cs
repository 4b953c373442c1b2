using System;
using System.Linq;
using Xunit;

// Issue 16: the options as a new user changes them through the player: OK stores them across a restart,
// Cancel drops a change, DEFAULT then OK brings the defaults back.
public class OptionsTests
{
	// EXTRA then OPTIONS in the main menu's image buttons; the gameplay toggles' and Hard's screen points.
	static readonly string[] OpenOptions = { "click EXTRA", "wait 1", "click OPTIONS", "wait 2" }, ReopenOptions = { "click OPTIONS", "wait 2" };
	const string TextMessages = "click 851 194", SoundEffects = "click 851 264", QuickPlayNoFail = "click 851 404", Hard = "click 713 727";

	// The gameplay toggles' states (true = on) and the drop-down's difficulty in the show after the given command.
	static bool[] Toggles(string output, int show, out bool hard)
	{
		string[] parts = output.Split(new[] { "> show" }, StringSplitOptions.None);
		string part = parts[show];
		part = part.Substring(0, part.IndexOf("\n> ", StringComparison.Ordinal) < 0 ? part.Length : part.IndexOf("\n> ", StringComparison.Ordinal));
		hard = part.Substring(0, Math.Max(0, part.IndexOf("[ArrowToggle]", StringComparison.Ordinal))).Contains("Label \"HARD\"");
		return part.Split('\n').Where(l => l.StartsWith("Toggle \"ON\"")).Select(l => l.Contains("(on)")).ToArray();
	}

	[Fact]
	public void OkKeepsChangesAcrossRestartCancelDropsThemDefaultRestores()
	{
		string home = PlayerRun.NewHome();
		PlayerRun.Result first = PlayerRun.Start(home, new[] { "click I Accept", "wait 8", "key Return", "wait 2" }
			.Concat(OpenOptions).Concat(new[] { TextMessages, QuickPlayNoFail, Hard, "wait 1", "click OK", "wait 2", "quit" }).ToArray());
		PlayerRun.Result second = PlayerRun.Start(home, new[] { "wait 8", "key Return", "wait 2" }.Concat(OpenOptions)
			.Concat(new[] { "show", SoundEffects, "click CANCEL", "wait 2" }).Concat(ReopenOptions)
			.Concat(new[] { "show", "click DEFAULT", "click OK", "wait 2" }).Concat(ReopenOptions).Concat(new[] { "show", "quit" }).ToArray());
		foreach (PlayerRun.Result r in new[] { first, second })
			Assert.DoesNotContain("\nException:", "\n" + r.Output);
		bool hard;
		Assert.Equal(new[] { false, true, true, true, true, true }, Toggles(second.Output, 1, out hard));
		Assert.True(hard);
		Assert.Equal(new[] { false, true, true, true, true, true }, Toggles(second.Output, 2, out hard));
		Assert.Equal(new[] { true, true, true, false, true, true }, Toggles(second.Output, 3, out hard));
		Assert.False(hard);
	}
}
