using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using TPC = ThirdPartyCommunityDataInterfaceScript;

// Issue 15: stats, experience and achievements kept on the platform stand-in through StatUpdateScript and
// ThirdPartyCommunityDataInterfaceScript, in process (the platform user of this test run).
[Collection("game")]
public class AchievementTests
{
	static StatUpdateScript stats;

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++) { Host.RunFrames(1); Thread.Sleep(5); }
	}

	// The global object as the menu makes it, until the platform's start-up loads (leaderboards last) are done.
	static void Platform()
	{
		bool done = false;
		Host.Reset();
		GameObject global = new GameObject("GlobalObject");
		global.AddComponent<ControllerManager>();
		stats = global.AddComponent<StatUpdateScript>();
		ControllerManager.Singleton.AddController(typeof(ThreadController));
		ControllerManager.Singleton.AddController(typeof(PlatformController));
		PlatformController.Singleton.Updated += (s, e) => done |= e.type == PlatformController.UpdateEventType.LEADERBOARD;
		for (int i = 0; i < 300 && !done; i++) Frames(1);
		Assert.True(done);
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

	[Fact]
	public void AddingAndCompletingASongRaisesStatsExperienceAndUnlocksAchievementsKeptAfterARestart()
	{
		string home = PlayerRun.NewHome();
		TestSongs.Make(System.IO.Path.Combine(home, "Music", "first.flac"), 46, "TITLE=First Song");
		string[] menu = { "click I Accept", "wait 6", "key Return", "wait 3", "click RANK", "wait 1" };
		string first = PlayerRun.Run(home, null, 0, 180, menu.Concat(new[] { "click MY ACHIEVEMENTS", "wait 3", "show", "click BACK", "wait 2", "click BACK", "wait 1", "click PLAY", "wait 1",
			"click MY SONGS", "wait 2" }).Concat(ResultTests.AddAndPlay("first.flac", "First Song", 46)).Concat(new[] { "wait 2", "quit" }).ToArray()).Output;
		string second = PlayerRun.Start(home, menu.Concat(new[] { "click MY PROFILE", "wait 2", "show", "click BACK", "wait 2", "click MY ACHIEVEMENTS", "wait 3", "show", "quit" }).ToArray()).Output;
		Assert.DoesNotContain("\nException:", "\n" + first + second);
		string locked = TestSongs.Shows(first)[0];
		Assert.Contains("Label \"One Million Points\" [DialogTitleLabel] bg DialogTitleLabel (disabled)", locked);
		Assert.False(System.Text.RegularExpressions.Regex.IsMatch(locked, @"DialogTitleLabel \(\d"), locked);
		string[] shows = TestSongs.Shows(second);
		Assert.Contains("Label \"Songs completed: 1\"", shows[0]);
		Assert.Contains("Label \"Experience: 525 / 900\"", shows[0]);
		Assert.Contains("Label \"Songs in library: 2\"", shows[0]);
		Assert.Contains("Label \"ACHIEVEMENTS\"", shows[1]);
		string platform = System.IO.File.ReadAllText(System.IO.Path.Combine(home, ".platform-stand-in", "1001", "stats.txt"));
		foreach (string line in new[] { "stat TOTAL_SONGS_ADDED 1", "stat SONGS_COMPLETED_EASY 1", "stat EXPERIENCE_POINTS 525", "stat CURRENT_LEVEL 1",
			"achievement SONGS_ADDED_INTRO", "achievement COMPLETE_SONGS_EASY_INTRO", "achievement LEVEL_UP_INTRO" })
			Assert.Contains(line + "\n", platform);
		Assert.DoesNotContain("achievement ONE_MILLION_POINTS", platform);
	}

	[Fact]
	public void TheTwentyFifthCompletedSongEarnsBonusExperienceAndTheLevelFollowsTheExperience()
	{
		Platform();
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
		Assert.True(PlatformController.Singleton.UserAchievements[(int)TPC.ACHIEVEMENTS.LEVEL_UP_INTRO].unlocked);
		Assert.False(TPC.DurationLongerThanMinimum("45000"));
		Assert.True(TPC.DurationLongerThanMinimum(45001));
	}

	[Fact]
	public void AnAchievementUnlockedInPlayIsUnlockedAfterAReload()
	{
		Platform();
		stats.UnlockAchievement(TPC.ACHIEVEMENTS.CONTROL_SCHEME);
		Frames(30);
		Reload();
		TPC.USER_ACHIEVEMENT achievement = PlatformController.Singleton.UserAchievements[(int)TPC.ACHIEVEMENTS.CONTROL_SCHEME];
		Assert.Equal("Control Scheme", achievement.displayName);
		Assert.True(achievement.unlocked);
	}
}
