/*
 * Drives the game scene inside the test process. Play writes a tiny song's files to a temp folder,
 * points the global GameDataScript at them, builds the game level and runs frames until the song
 * plays; At then runs frames until the audio clock reaches a time. The static fields are set by
 * Platform and Play and read by At, the tests and other test classes, so Play must run first. The
 * first test instead drives the whole player process and times its keys from the level file it
 * stored.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Issue 8: the scoring rules of a song played on the GAME_LEVEL scene (the player's builder), in process:
// keys are pressed when the song clock reaches a note's time.
[Collection("game")]
public class PlayTests
{
	internal static GameManageScript gms;
	internal static ScoreSystemScript score;
	internal static AudioControl audio;
	internal static GameDataScript data;

	// The global object as the menu makes it (MainMenuManager.createGlobalObject), once its controllers are added.
	static void Platform()
	{
		GameManageScript.TRACK_ONLY = false;
		bool added = false;
		MainMenuManager.createGlobalObject(() => added = true);
		// Waits at most 300 frames, sleeping 5 ms after each, for the creation callback;
		// Assert.True fails the test if it never came.
		for (int i = 0; i < 300 && !added; i++) { Host.RunFrames(1); System.Threading.Thread.Sleep(5); }
		Assert.True(added);
		data = UnityEngine.Object.FindObjectOfType(typeof(GameDataScript)) as GameDataScript;
	}

	// Writes a level file, the three curves and a silent song of the given length, and plays up to the start of the song
	// (spaced: run on the frame after Space).
	internal static void Play(int difficulty, float length, string times, string bins, string sustains, Action spaced = null)
	{
		Host.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		// Powers, and sustains when none are given, get one zero per note: times "3 5" gives n = 2
		// and "0 0".
		int n = times.Split(' ').Length;
		string zeros = string.Join(" ", Enumerable.Repeat("0", n));
		File.WriteAllText(Path.Combine(dir, "band_easy.xml"), "<songData><trackLoudness>-10.46</trackLoudness><eventTimes>" + times + "</eventTimes><eventBins>" + bins
			+ "</eventBins><eventSustains>" + (sustains ?? zeros) + "</eventSustains><eventPowers>" + zeros + "</eventPowers><beats>1</beats><sectionTimes>0</sectionTimes></songData>");
		// One 0.5 value per hundredth of a second: an 8 s song gives 800 values per curve.
		string curve = string.Join(" ", Enumerable.Repeat("0.5", (int)(length * 100)));
		foreach (string c in new[] { "volume", "low", "high" }) File.WriteAllText(Path.Combine(dir, c + ".curve"), curve);
		using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(dir, "song.ogg"))))
		{
			// A PCM WAVE header followed by silence: 8000 samples a second, one channel, 8 bits,
			// so 8 s is 64000 data bytes and a RIFF size of 36 + 64000.
			int size = (int)(length * 8000);
			w.Write("RIFF".ToCharArray()); w.Write(36 + size); w.Write("WAVEfmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)1);
			w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8); w.Write("data".ToCharArray()); w.Write(size); w.Write(new byte[size]);
		}
		Directory.SetCurrentDirectory(dir);
		Platform();
		data.songDataFileName = Path.Combine(dir, "band_easy.xml");
		data.oggFileName = Path.Combine(dir, "song.ogg");
		data.volumeCurveFileName = Path.Combine(dir, "volume.curve");
		data.lowCurveFileName = Path.Combine(dir, "low.curve");
		data.highCurveFileName = Path.Combine(dir, "high.curve");
		data.difficultyLevel = difficulty;
		data.FailureWarning = data.SoundEffects = true;
		// The menu level is registered empty, so leaving the song (as on a failure) changes the
		// level without building the menu.
		Host.RegisterScene(ConstValue.GAME_LEVEL, Scene_GameLevel.Build);
		Host.RegisterScene(ConstValue.MENU_LEVEL, () => { });
		Host.Start(ConstValue.GAME_LEVEL);
		// Three frames reach the song-info state checked below; Space starts the song and the loop
		// runs frames until it plays.
		Host.RunFrames(3);
		gms = UnityEngine.Object.FindObjectOfType(typeof(GameManageScript)) as GameManageScript;
		score = UnityEngine.Object.FindObjectOfType(typeof(ScoreSystemScript)) as ScoreSystemScript;
		audio = UnityEngine.Object.FindObjectOfType(typeof(AudioControl)) as AudioControl;
		Assert.Equal(GameManageScript.GAME_STATE.SONG_INFO, gms.gameState);
		Host.Press(KeyCode.Space);
		if (spaced != null) spaced();
		while (!gms.isPlayingSong) Host.RunFrames(1);
	}

	// Runs until the song clock reaches the time.
	internal static void At(float time)
	{
		while (audio.playbackPosition(0) < time && audio.soundIsPlaying(0)) Host.RunFrames(1);
	}

	// The job through the player: a song added in the song list, Start, Easy, Space, then each note's lane key at its time in
	// the level file (the song starts about 6.07 s after Space: camera move, count-down, lead-in; a key command takes 2 frames).
	// With no server the result is kept locally and its ranks are unavailable.
	[Fact]
	public void APlayedSongEndsOnTheResultScreen()
	{
		string home = PlayerRun.NewHome();
		TestSongs.Make(Path.Combine(home, "Music", "beat.flac"), 8, "TITLE=Beat Song");
		string added = PlayerRun.Start(home, AddSongTests.ToSongList("click ADD SONG", "wait 1", "click beat.flac", "click beat.flac", "wait 4",
			"click OK", "wait 1", "click YES", "wait 2")).Output;
		Assert.DoesNotContain("\nException:", "\n" + added);
		string level = TestSongs.Query(home, "SELECT file_path FROM GameDataFile WHERE mode = 'band' AND difficulty = 'easy'").Single();
		System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
		// The stored level path is appended to the user's data folder under the home.
		xml.Load(Path.Combine(home, ".platform-stand-in", "1001") + level);
		float[] times = xml.GetElementsByTagName("eventTimes")[0].InnerText.Split(' ').Select(t => float.Parse(t, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		int[] bins = xml.GetElementsByTagName("eventBins")[0].InnerText.Split(' ').Select(int.Parse).ToArray();
		var play = AddSongTests.ToSongList("click Beat Song", "wait 1", "click START", "wait 2", "click 215 307", "wait 4", "key Space").ToList();
		play.RemoveAt(play.Count - 1);
		// Clock of the last keyed note, starting at -6.07 s so the first wait covers the lead-in:
		// a note at 3 s gives wait 3 + 6.07 - 0.067 = 9.003.
		float at = -6.07f;
		for (int i = 0; i < times.Length; i++)
		{
			// Notes within 0.1 s of the last keyed one, such as a chord's other lanes, get no key.
			if (times[i] - at < 0.1f) continue;
			play.Add("wait " + (times[i] - at - 0.067f).ToString(System.Globalization.CultureInfo.InvariantCulture));
			// The lowest set bit of the bin picks the key: bin 1 gives A, bin 5 (bits 0 and 2)
			// also gives A.
			play.Add("key " + "ASDF"[Enumerable.Range(0, 4).First(b => (bins[i] & 1 << b) != 0)]);
			at = times[i];
		}
		play.AddRange(new[] { "wait 6", "show", "quit" });
		string output = PlayerRun.Run(home, null, 0, 120, play.ToArray()).Output;
		Assert.DoesNotContain("\nException:", "\n" + output);
		string result = TestSongs.Shows(output).Last();
		Assert.Contains("Label \"RESULTS\"", result);
		Assert.Contains("Label \"Beat Song\"", result);
		// Without a server port both rank fields read Data Not Available, and the saved Game row
		// has failout 0 and an empty third column.
		Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(result, "Label \"Data Not Available\"").Count);
		string score = ResultTests.Value(result, "Score").Replace(",", "");
		Assert.NotEqual("0", score);
		Assert.Equal(score + "|0|", TestSongs.Query(home, "SELECT score, failout, network_record_created FROM Game").Single());
	}

	[Fact]
	public void AKeyOnTimeHitsAndALateOneMisses()
	{
		// Lane A notes at 3 s and 5 s; the second press comes 0.25 s late and counts as a miss.
		Play(0, 8, "3 5", "1 1", null);
		At(3); Host.Press(KeyCode.A);
		At(5.25f); Host.Press(KeyCode.A);
		At(7);
		Assert.Equal(1, score.hitNoteCount);
		Assert.Equal(1, score.numMissingNote);
		Assert.Equal(0, score.curStreak);
		Assert.True(score.totalScore > 0);
	}

	[Fact]
	public void AChordNeedsEachOfItsKeys()
	{
		// Bin 5 puts each note in lanes A and D: the first chord is hit in both, the second only
		// in A, giving three hits and one miss.
		Play(0, 8, "3 5", "5 5", null);
		At(3); Host.KeyDown(KeyCode.A); Host.KeyDown(KeyCode.D); Host.RunFrames(1); Host.KeyUp(KeyCode.A); Host.KeyUp(KeyCode.D);
		At(5); Host.Press(KeyCode.A);
		At(7);
		Assert.Equal(3, score.hitNoteCount);
		Assert.Equal(1, score.numMissingNote);
	}

	[Fact]
	public void HoldingASustainScoresItsLength()
	{
		// Both notes have 1.5 s sustains; the first is held 1.6 s, the second 0.2 s, and the first
		// must earn at least 90 more points.
		Play(0, 10, "3 6", "1 1", "1.5 1.5");
		At(3); Host.KeyDown(KeyCode.A);
		At(4.6f); Host.KeyUp(KeyCode.A);
		int held = score.totalScore;
		At(6); Host.KeyDown(KeyCode.A);
		At(6.2f); Host.KeyUp(KeyCode.A);
		At(8);
		int released = score.totalScore - held;
		Assert.Equal(2, score.hitNoteCount);
		Assert.True(held - released >= 3 * 30, held + " / " + released);
	}

	[Fact]
	public void ElevenNotesInARowDoubleTheMultiplierAndAMissResetsIt()
	{
		// Thirteen lane A notes 0.25 s apart from 3 s to 6 s; only eleven are pressed, so the
		// misses at 5.75 s and 6 s reset the streak to 0 and the multiplier to 1.
		Play(0, 9, string.Join(" ", Enumerable.Range(0, 13).Select(i => (3 + i * 0.25f).ToString(System.Globalization.CultureInfo.InvariantCulture))), string.Join(" ", Enumerable.Repeat("1", 13)), null);
		for (int i = 0; i < 11; i++) { At(3 + i * 0.25f); Host.Press(KeyCode.A); }
		Assert.Equal(11, score.curStreak);
		Assert.Equal(2, score.GetCurMutiplyer());
		At(6.5f);
		Assert.Equal(0, score.curStreak);
		Assert.Equal(1, score.GetCurMutiplyer());
	}

	[Fact]
	public void MissingOnExpertGreysTheViewThenFailsTheSong()
	{
		// Fifty unpressed lane S notes every 0.2 s from 2.5 s on expert; the view greys by the
		// 26th note, and the song fails before all of them pass, hence 30 to 45 misses.
		Play(3, 14, string.Join(" ", Enumerable.Range(0, 50).Select(i => (2.5f + i * 0.2f).ToString(System.Globalization.CultureInfo.InvariantCulture))), string.Join(" ", Enumerable.Repeat("2", 50)), null);
		DesaturateScript desaturate = UnityEngine.Object.FindObjectOfType(typeof(DesaturateScript)) as DesaturateScript;
		At(2.5f + 25 * 0.2f);
		Assert.True(desaturate.isDesaturating);
		At(14);
		Host.RunFrames(2);
		Assert.Equal(GameDataScript.GAME_RESULT_STATE.FAIL, data.gameResultState);
		Assert.Equal(ConstValue.MENU_LEVEL, Application.loadedLevelName);
		Assert.InRange(data.missedNote, 30, 45);
	}

	// The HUD: no focus power unit before any is collected (the start's Space would deploy it), the score and name drawn opaque, a repeated streak message clears.
	[Fact]
	public void TheHudGrantsNoFreeFocusShowsTheScoreAndClearsARepeatedStreak()
	{
		Play(0, 8, "6", "1", null, () => Assert.False(score.mixPowerIsOn));
		HUDDrawScript hud = UnityEngine.Object.FindObjectOfType(typeof(HUDDrawScript)) as HUDDrawScript;
		// Of two streak messages the later one, 100, is drawn, and it is gone by 3.5 s.
		data.TextMessages = true;
		hud.SetMessage(HUDDrawScript.MESSAGE_TYPE.STREAK, 50);
		hud.SetMessage(HUDDrawScript.MESSAGE_TYPE.STREAK, 100);
		At(1);
		Assert.Contains(Host.Show(), l => l.StartsWith("Label \"100 Note Streak!\""));
		Assert.Equal(1f, hud.scoreNumberStyle.normal.textColor.a);
		Assert.Equal(1f, hud.userNameStyle.normal.textColor.a);
		At(3.5f);
		Assert.DoesNotContain(Host.Show(), l => l.Contains("Note Streak!"));
	}

	// A lane key held past the miss interval with no note scores one miss, not a second one at its release.
	[Fact]
	public void AHeldKeyThatHitsNothingMissesOnce()
	{
		// The only note is at 6 s, so the press at 3 s hits nothing.
		Play(0, 8, "6", "1", null);
		At(3); Host.KeyDown(KeyCode.A);
		At(3.5f);
		float once = score.performanceRating;
		Assert.True(once < 0);
		Host.KeyUp(KeyCode.A); Host.RunFrames(2);
		Assert.Equal(once, score.performanceRating);
	}

	[Fact]
	public void ALevelFileChangedOnDiskIsRefused()
	{
		Host.Reset();
		Platform();
		Song song = new Song();
		song[Song.TITLE] = "Tampered";
		song.Save();
		DirectoryInfo files = Directory.CreateDirectory(Path.Combine(LocalFileSystemManager.DataDirectory, "song"));
		foreach (string f in new[] { "band_easy.xml", "band_medium.xml", "band_hard.xml", "band_expert.xml", "volume.curve", "low.curve", "high.curve" })
			File.WriteAllText(Path.Combine(files.FullName, f), f.EndsWith(".xml") ? "<songData><eventTimes>3</eventTimes></songData>" : "0.5 0.5");
		// The files are recorded as first written; rewriting band_easy.xml later makes its
		// contents differ from that record.
		SongAssetManager.AddFilesToSong(song, files);
		SongAssetManager assets = new SongAssetManager();
		foreach (bool tampered in new[] { false, true })
		{
			if (tampered) File.WriteAllText(Path.Combine(files.FullName, "band_easy.xml"), "<songData><eventTimes>4</eventTimes></songData>");
			bool? ready = null;
			assets.LoadAssets(song, (ok, result) => ready = ok);
			// Pumps the controllers up to 100 times for the load callback; if it never reports,
			// ready stays null and the check fails.
			for (int i = 0; i < 100 && ready == null; i++) ControllerManager.Singleton.Update();
			Assert.Equal(tampered ? SongAssetManager.LoadingStatus.FilesTamperedWith : SongAssetManager.LoadingStatus.Ready, assets.CurrentStatus);
			Assert.Equal(!tampered, ready);
		}
	}
}
