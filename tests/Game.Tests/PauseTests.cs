using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Issue 10 through the player: Escape pauses a song (nothing moves), resuming counts down and play goes on; quitting
// leaves the song for the menu's song list without a game saved.
public class PauseTests
{
	[Fact]
	public void PauseResumeWithACountDownThenQuitToTheSongListWithoutAGame()
	{
		string home = PlayerRun.NewHome();
		TestSongs.Make(Path.Combine(home, "Music", "pause.flac"), 12, "TITLE=Pause Song");
		string output = PlayerRun.Start(home, AddSongTests.ToSongList(ResultTests.AddAndStart("pause.flac", "Pause Song").Concat(new[] { "wait 8",
			"key Escape", "wait 1", "show", "scene", "wait 1", "scene", "key Escape", "wait 1", "show", "wait 3", "scene",
			"key Escape", "wait 1", "click MAIN MENU", "wait 1", "click YES", "wait 2", "show" }).ToArray())).Output;
		Assert.DoesNotContain("\nException:", "\n" + output);
		string[] shows = TestSongs.Shows(output), scenes = TestSongs.Shows(output, "scene");
		Assert.Contains("Texture [image PauseWindow]", shows[0]);
		Assert.Contains("Button \"MAIN MENU\"", shows[0]);
		Assert.Contains("PauseMask", scenes[0]);
		Assert.Equal(scenes[0], scenes[1]);
		Assert.Contains("[image Count", shows[1]);
		Assert.DoesNotContain("PauseMask", scenes[2]);
		Assert.NotEqual(Regex.Replace(scenes[1], "PauseMask .*\n", ""), scenes[2]);
		Assert.Contains("Label \"MY SONGS\"", shows[2]);
		Assert.Equal("0", TestSongs.Query(home, "SELECT COUNT(*) FROM Game").Single());
	}
}
