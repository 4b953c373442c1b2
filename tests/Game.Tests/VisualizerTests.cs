using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Issue 9: the visualizers of a played song on the GAME_LEVEL scene (the player's builders): through the player,
// their objects move while the song plays; in process, the title and artist pick them and the first fades into the next.
[Collection("game")]
public class VisualizerTests
{
	// Replays the loaded song under a title and artist; the scene shown at the start and 55 s later.
	static string[] Scenes(string title, string artist)
	{
		PlayTests.data.songTitle = title;
		PlayTests.data.artistName = artist;
		Application.LoadLevel(ConstValue.GAME_LEVEL);
		Host.RunFrames(3);
		Host.Press(KeyCode.Space);
		VisualizerMasterScript vms = (VisualizerMasterScript)UnityEngine.Object.FindObjectOfType(typeof(VisualizerMasterScript));
		string first = vms.GetCurrentBaseVisualizer().name;
		Host.RunFrames(30 * 55);
		return new[] { first, vms.GetCurrentBaseVisualizer().name };
	}

	[Fact]
	public void TheVisualizerObjectsMoveWhileASongPlays()
	{
		string home = PlayerRun.NewHome();
		TestSongs.Make(Path.Combine(home, "Music", "vis.flac"), 12, "TITLE=Visual Song");
		string output = PlayerRun.Start(home, AddSongTests.ToSongList(ResultTests.AddAndStart("vis.flac", "Visual Song")
			.Concat(new[] { "wait 7", "scene", "wait 2", "scene" }).ToArray())).Output;
		Assert.DoesNotContain("\nException:", "\n" + output);
		string[] objects = TestSongs.Shows(output, "scene").Select(s => string.Join("\n", s.Split('\n').Where(l => l.StartsWith("Vs")))).ToArray();
		Assert.NotEqual("", objects[0]);
		Assert.NotEqual(objects[0], objects[1]);
	}

	[Fact]
	public void TitleAndArtistPickTheScenesAndTheFirstFadesIntoTheNext()
	{
		TextWriter stdout = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			PlayTests.Play(0, 90, "88", "1", null);
			string[] moon = Scenes("Moon", "Zed");
			Assert.NotEqual(moon[0], moon[1]);
			Assert.Contains("SimpleDoFade calling RandConfig", log.ToString());
			Assert.Equal(moon, Scenes("ZED", "moon"));
			Assert.NotEqual(moon, Scenes("Sun", "Zed"));
		}
		finally { Console.SetOut(stdout); }
		Assert.DoesNotContain("Exception:", log.ToString());
	}
}
