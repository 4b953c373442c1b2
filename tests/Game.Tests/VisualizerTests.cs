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

	// Issue 30, in process: a pulse falls back to the object's scale while param1 holds and when it drops to zero,
	// a track piece morphs up to the mesh asked for, and the tunnel keeps its meshes when turned off and on.
	[Fact]
	public void PulsesAndMorphsEndOnTheirShapes()
	{
		Host.Reset();
		GameObject pulse = new GameObject("Pulse");
		BaseVisualizer bv = pulse.AddComponent<BaseVisualizer>();
		bv.enabled = false; // param1 set here, not from a song's volume
		pulse.AddComponent<ScaleObjectScript>();
		bv.param1 = 0.5f;
		Host.RunFrames(15);
		Assert.Equal(Vector3.one, pulse.transform.localScale);
		bv.param1 = 0.8f;
		Host.RunFrames(2);
		bv.param1 = 0;
		Host.RunFrames(15);
		Assert.Equal(Vector3.one, pulse.transform.localScale);

		GameObject piece = Host.Prefab("TrackPiece");
		piece.AddComponent<MeshFilter>();
		TrackMorphScript morph = piece.AddComponent<TrackMorphScript>();
		morph.m_Meshes = Enumerable.Range(0, 3).Select(i => new Mesh { vertices = new[] { new Vector3(i, 0, 0) } }).ToArray();
		morph.trackTextures = new Texture2D[0];
		morph = ((GameObject)UnityEngine.Object.Instantiate(piece)).GetComponent<TrackMorphScript>();
		morph.SetMorph(2);
		Host.RunFrames(30 * 3);
		Assert.Equal(morph.m_Meshes[2].vertices, morph.m_Mesh.vertices);

		GameObject tunnel = Host.Prefab("Tube");
		tunnel.AddComponent<MeshFilter>();
		TubeMashMorpher tube = tunnel.AddComponent<TubeMashMorpher>();
		tube.m_Meshes = morph.m_Meshes;
		tube.m_OrgObjects = new[] { tunnel };
		tube = ((GameObject)UnityEngine.Object.Instantiate(tunnel)).GetComponent<TubeMashMorpher>();
		tube.gameObject.SetActiveRecursively(false);
		Host.RunFrames(1);
		tube.gameObject.SetActiveRecursively(true);
		tube.setMeshIndex(1);
		Assert.True(tube.GetComponent<MeshFilter>().sharedMesh != null);
		Assert.Equal(tube.m_Meshes[1].vertices, tube.GetComponent<MeshFilter>().sharedMesh.vertices);
	}
}
