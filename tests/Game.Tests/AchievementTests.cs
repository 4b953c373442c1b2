using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using TPC = ThirdPartyCommunityDataInterfaceScript;

// Issues 15, 23, 24: stats, experience and achievements as the player earns them and the game shows them; the 25th
// song's bonus in process, with the global object the menu makes.
[Collection("game")]
public class AchievementTests
{
	static void Frames(int n)
	{
		for (int i = 0; i < n; i++) { Host.RunFrames(1); Thread.Sleep(5); }
	}

	// Loads the stats and achievements again from the platform, as the achievements screen does.
	static void Reload()
	{
		bool done = false;
		PlatformController.Singleton.Updated += (s, e) => done |= e.type == PlatformController.UpdateEventType.Achievements && e.success;
		for (int i = 0; i < 300 && !PlatformController.Singleton.LoadStatsAndAchievements(); i++) Frames(1);
		for (int i = 0; i < 300 && !done; i++) Frames(1);
		Assert.True(done);
	}

	// Lane keys rebound so that four are W, A, S, D (the fourth lane's F set to W), then a song added and completed on Hard;
	// after a restart the profile and the achievements list scrolled to its last row, CONTROL_SCHEME.
	[Fact]
	public void CompletingASongOnHardWithWasdKeysRaisesStatsAndUnlocksControlSchemeKeptAfterARestart()
	{
		string home = PlayerRun.NewHome();
		TestSongs.Make(Path.Combine(home, "Music", "first.flac"), "46 sine 220", "TITLE=First Song");
		string[] menu = { "click I Accept", "wait 6", "key Return", "wait 3", "click RANK", "wait 1" }, achievements = { "click MY ACHIEVEMENTS", "wait 3", "wheel 500 400 100", "show" };
		string first = PlayerRun.Run(home, null, 0, 180, menu.Concat(achievements).Concat(new[] { "click BACK", "wait 2", "click BACK", "wait 1", "click EXTRA", "wait 1",
			"click OPTIONS", "wait 2", "click CONTROLS", "wait 1", "click 654 349", "key W", "click OK", "wait 1", "click BACK", "wait 1", "click PLAY", "wait 1",
			"click MY SONGS", "wait 2" }).Concat(ResultTests.AddAndPlay("first.flac", "First Song", 46).Select(c => c == "click 215 307" ? "click 610 307" : c))
			.Concat(new[] { "wait 2", "quit" }).ToArray()).Output;
		string second = PlayerRun.Start(home, menu.Concat(new[] { "click MY PROFILE", "wait 2", "show", "click BACK", "wait 2" }).Concat(achievements).Concat(new[] { "quit" }).ToArray()).Output;
		Assert.DoesNotContain("\nException:", "\n" + first + second);
		string[] shows = TestSongs.Shows(first).Concat(TestSongs.Shows(second)).ToArray();
		Assert.Contains("Label \"Control Scheme\" [DialogTitleLabel] bg DialogTitleLabel (disabled)", shows[0]);
		Assert.Contains("Texture [image HardDifficultyButtonActive]", shows[1]);
		Assert.Contains("Label \"Songs completed: 1\"", shows[2]);
		Assert.Contains("Label \"Experience: 750 / 900\"", shows[2]);
		Assert.Contains("Label \"Control Scheme\" [DialogTitleLabel] bg DialogTitleLabel (224,", shows[3]);
	}

	// The menu's global object in a new home, once the platform's start-up loads are done; its stat updater.
	static StatUpdateScript Global()
	{
		bool done = false;
		Host.Reset();
		Directory.SetCurrentDirectory(PlayerRun.NewHome());
		MainMenuManager.createGlobalObject(() => PlatformController.Singleton.Updated += (s, e) => done |= e.type == PlatformController.UpdateEventType.LEADERBOARD);
		for (int i = 0; i < 300 && !done; i++) Frames(1);
		Assert.True(done);
		return (StatUpdateScript)UnityEngine.Object.FindObjectOfType(typeof(StatUpdateScript));
	}

	[Fact]
	public void TheTwentyFifthCompletedSongEarnsBonusExperienceAndTheLevelFollowsTheExperience()
	{
		StatUpdateScript stats = Global();
		stats.UpdateStat(TPC.STATS.TOTAL_SONGS_COMPLETED, StatUpdateScript.ACTION.SET, 24, false);
		stats.UpdateStat(TPC.STATS.EXPERIENCE_POINTS, StatUpdateScript.ACTION.SET, 850, false);
		stats.UpdateStat(TPC.STATS.TOTAL_SONGS_COMPLETED, StatUpdateScript.ACTION.INCREMENT, 1, true);
		Frames(30);
		Assert.Equal(1850, TPC.getStatValue(TPC.STATS.EXPERIENCE_POINTS));
		stats.UpdateStat(TPC.STATS.EXPERIENCE_POINTS, StatUpdateScript.ACTION.INCREMENT, 100, true);
		Frames(30);
		Reload();
		Assert.Equal(25, TPC.getStatValue(TPC.STATS.TOTAL_SONGS_COMPLETED));
		Assert.Equal(1950, TPC.getStatValue(TPC.STATS.EXPERIENCE_POINTS));
		Assert.Equal(4, TPC.getStatValue(TPC.STATS.CURRENT_LEVEL));
		Assert.Equal(0.05f, TPC.getNextLevelPercentage(4, 0), 3);
		Assert.Equal(5, TPC.getLevelBasedOnExpPoints(950));
		Assert.False(TPC.DurationLongerThanMinimum("45000"));
		Assert.True(TPC.DurationLongerThanMinimum(45001));
	}

	// As the first leaderboard submit after a commit is about to go out, another submit takes the platform (its worker
	// waits for the console this line holds) and a third request is refused.
	sealed class Interloper : StringWriter
	{
		public bool tried, refused;
		public override void WriteLine(string line)
		{
			base.WriteLine(line);
			if (line == "sendLeaderboardUpdate()" && !tried) { tried = true; refused = TPC.submitLeaderboardScore(TPC.LEADERBOARD_ID.SONGS_FAILED, 0, null) && !TPC.getUserIcon(null); }
		}
	}

	// Issue 31: a request right after another is refused; a leaderboard submit refused after a commit leaves later
	// updates going out; the debug overlay with a single friend draws without error.
	[Fact]
	public void ARefusedRequestLeavesLaterUpdatesGoingOut()
	{
		StatUpdateScript stats = Global();
		stats.UpdateStat(TPC.STATS.TOTAL_SONGS_FAILED, StatUpdateScript.ACTION.INCREMENT, 1, true);
		Frames(30);
		TextWriter stdout = Console.Out;
		Interloper log = new Interloper();
		Console.SetOut(log);
		try
		{
			stats.UpdateStat(TPC.STATS.TOTAL_SONGS_FAILED, StatUpdateScript.ACTION.INCREMENT, 1, true);
			Frames(30);
			stats.UpdateStat(TPC.STATS.NUM_VISUALIZERS_SEEN, StatUpdateScript.ACTION.SET, 7, true);
			Frames(30);
			TPC.friends = new TPC.FRIEND[1];
			new GameObject("overlay").AddComponent<tempTestScript>();
			Frames(2);
		}
		finally { Console.SetOut(stdout); TPC.friends = null; }
		Assert.True(log.refused);
		Assert.Contains("could not submit leaderboard score", log.ToString());
		Assert.DoesNotContain("Exception:", log.ToString());
		Reload();
		Assert.Equal(7, TPC.getStatValue(TPC.STATS.NUM_VISUALIZERS_SEEN));
	}
}
