using System.Linq;
using UnityEngine;
using Xunit;

// Issue 10: Escape pauses a song (its clock stops), resuming counts down and play goes on; quitting leaves the
// song for the menu's song list without a result.
[Collection("game")]
public class PauseTests
{
	[Fact]
	public void PauseStopsTheClockAndResumeCountsDownThenPlayGoesOn()
	{
		PlayTests.Play(0, 10, "6", "1", null);
		PlayTests.At(2);
		Host.Press(KeyCode.Escape);
		float stopped = PlayTests.audio.playbackPosition(0);
		Host.RunFrames(60);
		Assert.Equal(stopped, PlayTests.audio.playbackPosition(0));
		Assert.Contains(Host.Show(), s => s.StartsWith("Button \"MAIN MENU\""));
		Host.Press(KeyCode.Escape);
		Host.RunFrames(45);
		Assert.Contains(Host.Show(), s => s.Contains("Count2"));
		Assert.Equal(stopped, PlayTests.audio.playbackPosition(0));
		Host.RunFrames(60);
		Assert.True(PlayTests.audio.playbackPosition(0) > stopped);
		PlayTests.At(6); Host.Press(KeyCode.A);
		Assert.Equal(1, PlayTests.score.hitNoteCount);
	}

	[Fact]
	public void QuitFromThePauseWindowLeavesWithoutAResult()
	{
		PlayTests.Play(0, 10, "3", "1", null);
		PlayTests.At(3); Host.Press(KeyCode.A);
		Host.Press(KeyCode.Escape);
		Host.RunFrames(1);
		Assert.True(Host.Click("MAIN MENU"));
		Host.RunFrames(1);
		Assert.Contains(Host.Show(), s => s.Contains("Are you sure you want to quit?"));
		Assert.True(Host.Click("YES"));
		Host.RunFrames(2);
		Assert.Equal(ConstValue.MENU_LEVEL, Application.loadedLevelName);
		Assert.Equal(GameDataScript.GAME_RESULT_STATE.ABORT, PlayTests.data.gameResultState);
		Assert.Equal(0, PlayTests.data.score);
		Assert.Equal(1f, Time.timeScale);
	}
}
