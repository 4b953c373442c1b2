/*
 * Connects the game to Steam through native plugin functions, mapping index-ordered stat and
 * achievement tables to Steam API names. getUpdatedUserStatsAndAchievements registers each
 * achievement name with the native layer at its array index, then asks Steam for the user's stats
 * and achievements. getAllUserStats and getAllUserAchievements then read the results by index into
 * the abstraction layer's USER_STAT and USER_ACHIEVEMENT structs. Achievement icons arrive as raw
 * four-byte-per-pixel buffers; GetColorArrayFromIntrPtr turns them into Unity Colors, and
 * GetTexture2DFromColorArray turns those into textures.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

public class SteamScript
{
	/// <summary>
	/// Position i is the Steam identifier for stat i. getAllUserStats pairs it by index with
	/// defaultStatsNames[i] and only compares lengths, so the order must also follow the STATS
	/// enum.
	/// </summary>
	static string[] STEAM_STAT_API_NAMES =
		{
			"TOTAL_SONGS_ADDED",//0
			"ARTISTS_ADDED",//1
			"SONGS_COMPLETED_EXPERT",//2
			"SONGS_COMPLETED_HARD",//3
			"SONGS_COMPLETED_MEDIUM",//4
			"SONGS_COMPLETED_EASY",//5
			"QUICKPLAY_SONGS_COMPLETED",//6
			"TOTAL_SONGS_COMPLETED",//7
			"TOTAL_FEATURED_SONGS_COMPLETED",//8
			"NUM_VISUALIZERS_SEEN",//9
			"TOTAL_POINTS_EARNED",//10
			"TOTAL_MULTIPLIERS_EARNED",//11
			"TIMES_FOCUS_POWER_DEPLOYED",//12
			"TIMES_FOCUS_POWER_DEPLOYED_WHEN_FAILING",//13
			"TIMES_SONG_FAILED_WITHIN_25_SECS",//14
			"SONGS_COMPLETED_100_PERCENT_EASY",//15
			"SONGS_COMPLETED_100_PERCENT_MEDIUM",//16
			"SONGS_COMPLETED_100_PERCENT_HARD",//17
			"SONGS_COMPLETED_100_PERCENT_EXPERT",//18
			"FEATURED_SONGS_COMPLETED_100_PERCENT_EASY",//19
			"FEATURED_SONGS_COMPLETED_100_PERCENT_MEDIUM",//20
			"FEATURED_SONGS_COMPLETED_100_PERCENT_HARD",//21
			"FEATURED_SONGS_COMPLETED_100_PERCENT_EXPERT",//22
			"MAX_NOTE_STREAK",//23
			"TIMES_FAILED_AFTER_95_PERCENT_EASY",//24
			"TIMES_FAILED_AFTER_95_PERCENT_MEDIUM",//25
			"TIMES_FAILED_AFTER_95_PERCENT_HARD",//26
			"TIMES_FAILED_AFTER_95_PERCENT_EXPERT",//27
			"TOTAL_CHORDS_PLAYED",//28
			"CURRENT_LEVEL",//29
			"TOTAL_SONGS_COMPLETED_100_PERCENT",//30
			"TOTAL_SONGS_FAILED",//31
			"EXPERIENCE_POINTS"
		};
	
	//these need to match the API names on steamworks EXACTLY.
	static string[] STEAM_ACHIEVEMENT_API_NAMES = 
		{ 
			"ONE_MILLION_POINTS",//0
			"TEN_MILLION_POINTS",//1
			"HUNDRED_MILLION_POINTS",//2
			"ONE_HUNDRED_MULTIPLIERS",//3
			"FIVE_HUNDRED_MULTIPLIERS",//4
			"TWO_THOUSAND_MULTIPLIERS",//5
			"FOCUS_POWER_WHILE_FAILING",//6
			"FOCUS_POWER_WHILE_FAILING_TIER_TWO",//7
			"FOCUS_POWER_DEPLOYED_TIER_ONE",//8
			"FOCUS_POWER_DEPLOYED_TIER_TWO",//9
			"FOCUS_POWER_DEPLOYED_TIER_THREE",//10
			"FAIL_SONG_IN_25_SECONDS",//11
			"SONGS_COMPLETED_HUNDRED_PERCENT_TIER_ONE",//12
			"SONGS_COMPLETED_HUNDRED_PERCENT_TIER_TWO",//13
			"SONGS_COMPLETED_HUNDRED_PERCENT_TIER_THREE",//14
			"SONGS_COMPLETED_HUNDRED_PERCENT_TIER_FOUR",//15
			"SONGS_COMPLETED_HUNDRED_PERCENT_TIER_FIVE",//16
			"NOTE_STREAK_INTRO_ONE",//17
			"NOTE_STREAK_INTRO_TWO",//18
			"NOTE_STREAK_TIER_ONE",//19
			"NOTE_STREAK_TIER_TWO",//20
			"NOTE_STREAK_TIER_THREE",//21
			"NOTE_STREAK_TIER_FOUR",//22
			"EASY_HUNDRED_PERCENT",//23
			"EASY_FAIL_NINETYFIVE_PERCENT",//24
			"MEDIUM_HUNDRED_PERCENT",//25
			"MEDIUM_FAIL_NINETYFIVE_PERCENT",//26
			"HARD_HUNDRED_PERCENT",//27
			"HARD_FAIL_NINETYFIVE_PERCENT",//28
			"EXPERT_HUNDRED_PERCENT",//29
			"EXPERT_FAIL_NINETYFIVE_PERCENT",//30
			"FEATURED_SONG_COMPLETE_INTRO",//31
			"FEATURED_SONG_COMPLETE_TIER_ONE",//32
			"FEATURED_SONG_COMPLETE_TIER_TWO",//33
			"FEATURED_SONG_COMPLETE_TIER_THREE",//34
			"SONGS_ADDED_INTRO",//35
			"SONGS_ADDED_TIER_ONE",//36
			"SONGS_ADDED_TIER_TWO",//37
			"SONGS_ADDED_TIER_THREE",//38
			"SONGS_ADDED_TIER_FOUR",//39
			"SONGS_ADDED_TIER_FIVE",//40
			"SONGS_ADDED_TIER_SIX",//41
			"SONGS_ADDED_TIER_SEVEN",//42
			"SONGS_ADDED_TIER_EIGHT",//43
			"COMPLETE_SONGS_EASY_INTRO",//44
			"COMPLETE_SONGS_EASY",//45
			"COMPLETE_SONGS_MEDIUM_INTRO",//46
			"COMPLETE_SONGS_MEDIUM",//47
			"COMPLETE_SONGS_HARD_INTRO",//48
			"COMPLETE_SONGS_HARD",//49
			"COMPLETE_SONGS_EXPERT_INTRO",//50
			"COMPLETE_SONGS_EXPERT",//51
			"LEVEL_UP_INTRO",//52
			"LEVEL_UP_ONE",//53
			"LEVEL_UP_TWO",//54
			"LEVEL_UP_THREE",//55
			"LEVEL_UP_FOUR",//56
			"LEVEL_UP_FIVE",//57
			"CHORDS_PLAYED_TIER_ONE",//58
			"CHORDS_PLAYED_TIER_TWO",//59
			"CHORDS_PLAYED_TIER_THREE",//60
			"FEATURED_SONG_HUNDRED_PERCENT_EASY",//61
			"FEATURED_SONG_HUNDRED_PERCENT_MEDIUM",//62
			"FEATURED_SONG_HUNDRED_PERCENT_HARD",//63
			"FEATURED_SONG_HUNDRED_PERCENT_EXPERT",//64
			"EXPERT_BADASSERY",//65
			"CONTROL_SCHEME"//66
		};

	/// <summary>
	/// These two bind straight to the Steam API library; every other import goes through the
	/// steamDll wrapper.
	/// </summary>
	[DllImport("steam_api")]
	public static extern bool SteamAPI_Init();

	[DllImport("steam_api")]
	public static extern void SteamAPI_Shutdown();

	[DllImport("steamDll")]
	public static extern bool InitSteam();

	[DllImport("steamDll")]
	public static extern void FreeSteam ();

	[DllImport("steamDll")]
	public static extern bool IsLogOn();

	[DllImport("steamDll")]
	public static extern uint GetAccountID();

	/// <summary>
	/// The IntPtr results here and below point to native ANSI strings. This file reads them with
	/// Marshal.PtrToStringAnsi.
	/// </summary>
	[DllImport("steamDll")]
	public static extern IntPtr GetLocalUserName();

	[DllImport("steamDll")]
	public static extern IntPtr GetSteamUserDataFolder();

	/// <summary>
	/// bufSize, w and h are written back by the native side, in the same form that
	/// GetColorArrayFromIntrPtr consumes.
	/// </summary>
	[DllImport("steamDll")]
	public static extern IntPtr GetLocalUserAvatarImage(ref uint bufSize, ref uint w, ref uint h);

	[DllImport("steamDll")]
	public static extern void LaunchSteamOverlayWithBrowser([MarshalAs(UnmanagedType.LPStr)] string address);

	[DllImport("steamDll")]
	public static extern bool InitStatsAchievement(uint numAchievements);

	[DllImport("steamDll")]
	public static extern void FreeStatsAchievement();

	/// <summary>
	/// This is the only import that declares a calling convention explicitly.
	/// </summary>
	[DllImport("steamDll", CallingConvention = CallingConvention.StdCall)]
	public static extern bool RequestStatsAndAchievements();

	/// <summary>
	/// outputVal receives the stat value; the bool reports whether the read succeeded.
	/// </summary>
	[DllImport("steamDll")]
	public static extern bool GetStat([MarshalAs(UnmanagedType.LPStr)] string statAPI, ref int outputVal);

	[DllImport("steamDll")]
	public static extern bool SetStat([MarshalAs(UnmanagedType.LPStr)] string statAPI, int inputVal);

	[DllImport("steamDll")]
	public static extern bool CommitStats();

	/// <summary>
	/// idx is the slot that GetAchievementName, GetAchievementDescription, GetAchievementStatus,
	/// GetAchievementIcon and SetAchievement take later.
	/// </summary>
	[DllImport("steamDll")]
	public static extern void SetAchievementAPI(int idx, [MarshalAs(UnmanagedType.LPStr)] string api);

	[DllImport("steamDll")]
	public static extern IntPtr GetAchievementName(int idx);

	[DllImport("steamDll")]
	public static extern IntPtr GetAchievementDescription(int idx);

	[DllImport("steamDll")]
	public static extern bool GetAchievementStatus(int idx);

	[DllImport("steamDll")]
	public static extern IntPtr GetAchievementIcon(int idx, ref uint bufSize, ref uint w, ref uint h);

	[DllImport("steamDll")]
	public static extern bool SetAchievement(int idx);

	//leaderboards
	[DllImport("steamDll")]
	public static extern bool InitLeaderboards ();

	[DllImport("steamDll")]
	public static extern void FreeLeaderboards ();

	/// <summary>
	/// The returned handle is what GetLeaderboardList and UpdateLeaderboard expect as hHandle.
	/// </summary>
	[DllImport("steamDll")]
	public static extern ulong FindLeaderboard([MarshalAs(UnmanagedType.LPStr)] string pName);

	[DllImport("steamDll")]
	public static extern bool GetLeaderboardList(ulong hHandle, bool aroundUser, int maxNum);

	[DllImport("steamDll")]
	public static extern int GetNumberOfLeaderboardEntries ();

	[DllImport("steamDll")]
	public static extern uint GetLeaderRank(int idx);

	[DllImport("steamDll")]
	public static extern IntPtr GetLeaderName(int idx);

	[DllImport("steamDll")]
	public static extern uint GetLeaderScore(int idx);

	[DllImport("steamDll")]
	public static extern IntPtr GetLeaderAvatar(int idx, ref uint bufSize, ref uint w, ref uint h);

	[DllImport("steamDll")]
	public static extern bool UpdateLeaderboard(ulong hHandle, uint Score);

	//friends
	[DllImport("steamDll")]
	public static extern uint RetrieveFriends ();

	[DllImport("steamDll")]
	public static extern void FreeFriends ();

	/// <summary>
	/// num is written back with the number of friend IDs at the returned pointer.
	/// </summary>
	[DllImport("steamDll")]
	public static extern IntPtr GetFriendsSteamIDs(ref uint num);

	[DllImport("steamDll")]
	public static extern IntPtr GetFriendName(int idx);

	[DllImport("steamDll")]
	public static extern IntPtr GetFriendAvatarIcon(int idx, ref uint bufSize, ref uint w, ref uint h);

	/// <summary>
	/// Every name must be registered before stats are requested, so that the index-based
	/// achievement getters resolve to the right Steam achievement. On failure this logs and returns
	/// false, and nothing else is undone.
	/// </summary>
	public static bool getUpdatedUserStatsAndAchievements ()
	{
		for (int i = 0; i < STEAM_ACHIEVEMENT_API_NAMES.Length; i++) {
			SetAchievementAPI (i, STEAM_ACHIEVEMENT_API_NAMES [i]);
		}

		bool success = RequestStatsAndAchievements ();
		if (!success) {
			Util.Always_Log ("failure getting stats and achievements");
			return false;
		}

		return true;

	}

	public static ThirdPartyCommunityDataInterfaceScript.USER_STAT[] getAllUserStats ()
	{
		// Both checks compare only counts, against the STATS enum and against defaultStatsNames.
		// On a mismatch the method returns null, so callers must handle null.
		if (STEAM_STAT_API_NAMES.Length != (int)ThirdPartyCommunityDataInterfaceScript.STATS.NUM_STATS || STEAM_STAT_API_NAMES.Length != ThirdPartyCommunityDataInterfaceScript.defaultStatsNames.Length) {
			Util.Always_Log ("looks like a discrepency in number of stats between abstraction layer and steam layer");
			return null;
		}
		int numStats = (int)ThirdPartyCommunityDataInterfaceScript.STATS.NUM_STATS;
		ThirdPartyCommunityDataInterfaceScript.USER_STAT[] stats = new ThirdPartyCommunityDataInterfaceScript.USER_STAT[numStats];
		
		// A failed GetStat is only logged. The entry is still returned with its name and
		// identifier filled in.
		for (int i = 0; i < numStats; i++) {
			stats[i].statName = ThirdPartyCommunityDataInterfaceScript.defaultStatsNames[i];
			stats[i].statIdentifier = STEAM_STAT_API_NAMES[i];
			// Passing ref to an element of a struct array writes the native value directly into
			// that element, with no copy to assign back.
			bool success = GetStat (STEAM_STAT_API_NAMES [i], ref stats [i].statValue);
			if (!success) {
				Util.Always_Log("could not get stat: " + STEAM_STAT_API_NAMES[i]);
			} else {
				Util.Always_Log ("stat: " + stats[i].statName + " - " + stats [i].statValue);
			}
		}
		
		return stats;
	}

	public static ThirdPartyCommunityDataInterfaceScript.USER_ACHIEVEMENT[] getAllUserAchievements ()
	{
		// The count must equal ACHIEVEMENTS.NUM_ACHIEVEMENTS (67), so adding or removing an
		// achievement name means updating that enum too.
		if (STEAM_ACHIEVEMENT_API_NAMES.Length != (int)ThirdPartyCommunityDataInterfaceScript.ACHIEVEMENTS.NUM_ACHIEVEMENTS) {
			Util.Always_Log("looks like a discrepency in number of achievements between abstraction layer and steam layer");
			return null;
		}
		// Index i here is the same slot that getUpdatedUserStatsAndAchievements registered through
		// SetAchievementAPI.
		int numAchievements = STEAM_ACHIEVEMENT_API_NAMES.Length;
		Util.Always_Log ("numAchievements: " + numAchievements);
		ThirdPartyCommunityDataInterfaceScript.USER_ACHIEVEMENT[] achievements = new ThirdPartyCommunityDataInterfaceScript.USER_ACHIEVEMENT[numAchievements];
		
		for (int i = 0; i < numAchievements; i++) {
			IntPtr buf = GetAchievementName(i);
			// PtrToStringAnsi yields null for a zero pointer, so displayName and description can
			// be null.
			achievements[i].displayName = Marshal.PtrToStringAnsi (buf);
			buf = GetAchievementDescription(i);
			achievements[i].description = Marshal.PtrToStringAnsi (buf);
			achievements[i].unlocked = GetAchievementStatus(i);
			// These start at zero so that, if the native call reports no icon, bufSize stays 0 and
			// pixels becomes null.
			uint bufSize = 0, w = 0, h = 0;
			IntPtr icon = GetAchievementIcon(i, ref bufSize, ref w, ref h);
			achievements[i].icon.width = w;
			achievements[i].icon.height = h;
			// Only the pixel data is stored here; no texture is built, and ready is left false.
			achievements[i].icon.ready = false;
			achievements[i].icon.pixels = GetColorArrayFromIntrPtr(icon, bufSize, w, h);
		}

		return achievements;
	}

	/// <summary>
	/// Returns null when bufSize is 0. Otherwise the buffer must hold at least imgWidth*imgHeight*4
	/// bytes, read as R, G, B, A bytes per pixel and scaled to the 0–1 range.
	/// </summary>
	public static Color[] GetColorArrayFromIntrPtr(IntPtr buf, uint bufSize, uint imgWidth, uint imgHeight) {
		if (bufSize == 0)
			return null; //null buffer

		byte[] pixels = new byte[bufSize];
		Marshal.Copy (buf, pixels, 0, (int)bufSize);

		// we have to "flip" the pixels vertically. (Steam ships them back bitmap style....)
		Color[] allPix = new Color[imgWidth * imgHeight];
		
		// o walks the source buffer forward while y runs from the last row down, so the first
		// source row lands in the last destination row. Example with a 2×2 image (16 bytes): bytes
		// 0–7 fill indices 2 and 3 (y=1), and bytes 8–15 fill indices 0 and 1 (y=0).
		int o = 0;
		for (int y = (int)imgHeight - 1; y >= 0; y--) {
			for (int x = 0; x < imgWidth; x++) {
				int c = (int)(x + imgWidth * y);
				allPix[c].r = ((float)(pixels[o + 0])) / 255.0F;
				allPix[c].g = ((float)(pixels[o + 1])) / 255.0F;
				allPix[c].b = ((float)(pixels[o + 2])) / 255.0F;
				allPix[c].a = ((float)(pixels[o + 3])) / 255.0F;
				o += 4;
			}
		}
		return allPix;
	}

	public static Texture2D GetTexture2DFromColorArray(Color[] c, uint imgWidth, uint imgHeight)
	{
		// This matches the null that GetColorArrayFromIntrPtr returns for an empty buffer, so a
		// missing icon passes through as a null texture.
		if (c == null)
			return null; // place a "null" texture to indicate a dud image
		
		Texture2D tex = new Texture2D((int)imgWidth, (int)imgHeight);
		tex.SetPixels(c);
		// Apply(true) uploads the pixels and also regenerates mipmaps.
		tex.Apply(true);
		
		// Keeps the texture alive across scene loads, so the caller owns its lifetime from here
		// on.
		GameObject.DontDestroyOnLoad(tex);

		return tex;
	}
}
