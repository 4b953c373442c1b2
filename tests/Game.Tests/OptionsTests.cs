using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Issue 16: the options as a new user changes them through the player: OK stores them across a restart,
// Cancel drops a change, DEFAULT then OK brings the defaults back; a lane key rebound there drives the lane in play.
[Collection("game")]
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

	// The first lane's top binding (A) set to Q in the controls tab; then a song in process (PlayTests) with the stored bindings.
	[Fact]
	public void AReboundKeyHitsItsLaneAndTheOldOneDoesNot()
	{
		PlayerRun.Result run = PlayerRun.Start(PlayerRun.NewHome(), new[] { "click I Accept", "wait 8", "key Return", "wait 2" }.Concat(OpenOptions)
			.Concat(new[] { "click CONTROLS", "wait 1", "click 220 349", "key Q", "click OK", "wait 1", "quit" }).ToArray());
		Assert.DoesNotContain("\nException:", "\n" + run.Output);
		Directory.SetCurrentDirectory(run.WorkDir);
		PlayTests.Play(0, 8, "3 5", "1 1", null);
		PlayTests.At(3); Host.Press(KeyCode.Q);
		PlayTests.At(4);
		Assert.Equal(1, PlayTests.score.hitNoteCount);
		PlayTests.At(5); Host.Press(KeyCode.A);
		PlayTests.At(7);
		Assert.Equal(1, PlayTests.score.hitNoteCount);
		Assert.Equal(1, PlayTests.score.numMissingNote);
	}
}
