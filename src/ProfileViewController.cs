/*
 * Fills the profile view when it is shown. Labels come from StringAssets, the name and icon from
 * PlatformController, and the counts and level from the community stats. The icon is null if the
 * platform has not reported it ready.
 */
using UnityEngine;

/// <summary>
/// Shows the platform user's name, icon, library size, stats and level.
/// </summary>
public class ProfileViewController : ViewController
{
	private ProfileView profileView;
	
	public override void Show()
	{
		profileView = (ProfileView)AddCurrentView(typeof(ProfileView));
		profileView.BackButtonPressedCallBack = Back;
		profileView.title = StringAssets.GetString(StringAssets.STRING.PROFILE_TITLE);
		profileView.SongsInLibraryLabel = StringAssets.GetString(StringAssets.STRING.SONGS_IN_LIBRARY);
		profileView.SongsCompletedLabel = StringAssets.GetString(StringAssets.STRING.SONGS_COMPLETED);
		profileView.HighestNoteStreakLabel = StringAssets.GetString(StringAssets.STRING.HIGHEST_NOTE_STREAK);
		profileView.TotalPointsEarnedLabel = StringAssets.GetString(StringAssets.STRING.TOTAL_POINTS_EARNED);
		profileView.ExperienceLabel = StringAssets.GetString(StringAssets.STRING.EXPERIENCE);
		
		PlatformController platformController = PlatformController.Singleton;
		profileView.UserName = platformController.PlatformUserName;
		profileView.UserImage = platformController.PlatformUserIcon;
		// The message is empty when platform data is available; otherwise it is a notice that the
		// profile is unavailable.
		profileView.Message = platformController.PlatformDataAvailable ? "" : StringAssets.GetString(StringAssets.STRING.PROFILE_UNAVAILABLE);
		// A library that has not loaded counts as zero songs.
		profileView.SongsInLibrary = StringAssets.CommaFormatNumber(SongLibraryController.songs == null ? 0 : SongLibraryController.songs.Count);
		profileView.SongsCompleted = StringAssets.CommaFormatNumber(ThirdPartyCommunityDataInterfaceScript.getStatValue(ThirdPartyCommunityDataInterfaceScript.STATS.TOTAL_SONGS_COMPLETED));
		profileView.HighestNoteStreak = StringAssets.CommaFormatNumber(ThirdPartyCommunityDataInterfaceScript.getStatValue(ThirdPartyCommunityDataInterfaceScript.STATS.MAX_NOTE_STREAK));
		profileView.TotalPointsEarned = StringAssets.CommaFormatNumber(ThirdPartyCommunityDataInterfaceScript.getStatValue(ThirdPartyCommunityDataInterfaceScript.STATS.TOTAL_POINTS_EARNED));
		
		int level = ThirdPartyCommunityDataInterfaceScript.getLevelBasedOnExpPoints();
		int[] required = ThirdPartyCommunityDataInterfaceScript.EXPERIENCE_POINTS_REQUIRED_FOR_LEVEL;
		profileView.Level = level;
		profileView.NextLevelPercentage = ThirdPartyCommunityDataInterfaceScript.getNextLevelPercentage(level, 0);
		profileView.CurrentExperiencePoints = PlatformController.CurrentExperience;
		// The target is the entry for the next level, clamped to the last entry. With ten entries,
		// level 4 reads index 5, and level 9 or higher reads index 9.
		profileView.NeededExperiencePoints = required[Mathf.Min(level + 1, required.Length - 1)];
	}
}
