/*
 * Holds the interface text for the current language. SetLanguage reads the language's strings.txt
 * and keeps its non-comment lines in order. GetString returns the line whose position equals the
 * STRING value, loading English on first use. The help and EULA properties build paths in the same
 * language folder and load them through MenuResources.
 */
using UnityEngine;
using System.Collections;

public class StringAssets
{
	/// <summary>
	/// Formats with group separators and no decimals, so 1234567 becomes 1,234,567 under a culture
	/// that uses commas.
	/// </summary>
	public const string NumberFormat = "{0:#,0}";
	/*
	 * INDEX ENUMS
	 */
	
	public enum LANGUAGE
	{
		EN
	}
	
	/// <summary>
	/// Member order must match the order of kept lines in strings.txt: the nth kept line is the
	/// text for the member with value n, and a file with fewer kept lines makes GetString throw for
	/// the later members.
	/// </summary>
	public enum STRING
	{
		YES,
		NO,
		OK,
		OPEN,
		CANCEL,
		BACK,
		START,
		EDIT,
		ADD_SONG,
		PLAY,
		MAIN_MENU,
		RETRY_SONG,
		NEXT_SONG,
		NEW_SONG,
		SAVE_AND_EXIT,
		DEFAULT,
		SEND_CHALLENGE,
		DELETE_SONG,
		DOWNLOAD,
		LASTFM,
		ALBUM,
		ARTIST,
		GENRE,
		TITLE,
		UNKNOWN_ALBUM,
		UNKNOWN_ARTIST,
		UNKNOWN_GENRE,
		UNKNOWN_TITLE,
		SONG_LIST_TITLE,
		ERROR_MESSAGE_TITLE,
		ANALYSIS_FAILURE,
		DOWNLOAD_FAILURE,
		GENERAL_ERROR,
		MISSING_FILES,
		CORRUPTED_FILES,
		NO_DUPLICATE_SONGS,
		PLATFORM_UNAVAILABLE,
		NO_CONNECTION,
		SONG_TOO_SHORT,
		NEED_ONE_SONG,
		PROFILE_UNAVAILABLE,
		LEADERBOARD_UNAVAILABLE,
		ACHIEVEMENTS_UNAVAILABLE,
		NEW_TAGS_TITLE,
		LASTFM_RETRY,
		LASTFM_SUCCESSFUL,
		USE_ID3_TAGS,
		ACHIEVEMENTS_TITLE,
		ANALYZING_TITLE,
		ANALYZING_COMPLETE_TITLE,
		ANALYSIS_COMPLETE_NO_FINGERPRINT,
		CREDITS_TITLE,
		COMPUTER,
		GAME_RESULT_TITLE,
		NOTE_COUNT,
		HIT,
		MISSED,
		TOTAL,
		SCORE,
		DID_NOT_FINISH,
		GRADE,
		LONGEST_STREAK,
		PERFORMANCE_BONUS,
		EXPERIENCE_GAINED,
		HELP_TITLE,
		LEADERBOARD_TITLE,
		FRIENDS_SCORES,
		GLOBAL_SCORES,
		SONG_STATS,
		LEADERBOARD_SONG_LIST_TITLE,
		RANK,
		PLAYER,
		LOADING,
		DIFFICULTY,
		MODE,
		OPTIONS_TITLE,
		GAMEPLAY,
		VIDEO,
		CONTROLS,
		ON,
		GAMEPLAY_OPTION_TITLE_0,
		GAMEPLAY_OPTION_TEXT_0,
		GAMEPLAY_OPTION_TITLE_1,
		GAMEPLAY_OPTION_TEXT_1,
		GAMEPLAY_OPTION_TITLE_2,
		GAMEPLAY_OPTION_TEXT_2,
		GAMEPLAY_OPTION_TITLE_3,
		GAMEPLAY_OPTION_TEXT_3,
		GAMEPLAY_OPTION_TITLE_4,
		GAMEPLAY_OPTION_TEXT_4,
		GAMEPLAY_OPTION_TITLE_5,
		GAMEPLAY_OPTION_TEXT_5,
		GAMEPLAY_OPTION_TITLE_6,
		GAMEPLAY_OPTION_TEXT_6,
		QUALITY_SETTING,
		QUALITY_0,
		QUALITY_1,
		QUALITY_2,
		QUALITY_3,
		QUALITY_4,
		QUALITY_5,
		CONTROLS_MESSAGE,
		HIT_ANY_KEY,
		PROFILE_TITLE,
		SONGS_IN_LIBRARY,
		SONGS_COMPLETED,
		HIGHEST_NOTE_STREAK,
		TOTAL_POINTS_EARNED,
		EXPERIENCE,
		CONFIRM_EXIT,
		SEIZURE_WARNING,
		NO_STATS
	}
	
	/*
	 * END INDEX ENUMS
	 */
	
	public static string EmptyString = "";
	
	public static string CommaFormatNumber(int number)
	{
		return string.Format(NumberFormat, number);
	}
	
	private const string EnglishDirectory = "en";
	
	private static string[] localStrings;
	private static LANGUAGE currentLanguage;
	
	public static string HelpFolder
	{
		get { 
			return "languages/" + GetLanguageDirectory(currentLanguage) + "/help/";
		}
	}
	
	public static string HelpXMLString
	{
		get {
			return MenuResources.LoadString(HelpFolder + "help.xml");
		}
	}
	
	public static string EulaFolder
	{
		get {
			return "languages/" + GetLanguageDirectory(currentLanguage) + "/";
		}
	}
	
	public static string EulaXMLString
	{
		get {
			return MenuResources.LoadString(EulaFolder + "eula.xml");
		}
	}
	
	
	public static void SetLanguage(LANGUAGE lang)
	{
		currentLanguage = lang;
		string langPath = "languages/" + GetLanguageDirectory(lang) + "/strings.txt";
		
		string fileText = MenuResources.LoadString(langPath);
		
		System.Collections.ArrayList strings = new System.Collections.ArrayList();
		string[] lines = fileText.Split('\n');
		for(int i = 0; i < lines.Length; i++) {
			// Lines that begin with // and empty lines are dropped and take no index. A literal
			// backslash-n becomes a newline, and text from the first // onward is cut, so "Back //
			// label" keeps "Back " with its trailing space.
			if(lines[i].IndexOf("//") != 0 && lines[i].Length > 0)
			{
				string line = lines[i].Replace("\\n", "\n");
				if(line.Contains("//"))
				{
					line = line.Substring(0, line.IndexOf("//"));
				}
				strings.Add(line);
			}
		}
		
		localStrings = (string[])strings.ToArray(typeof(string));
		
		// The dialog button labels are static and are set here, so a language change reaches
		// dialogs too; GetString already works because localStrings was just assigned.
		DialogView.OkButtonLabel =     	StringAssets.GetString(StringAssets.STRING.OK);
		DialogView.CancelButtonLabel = 	StringAssets.GetString(StringAssets.STRING.CANCEL);
		DialogView.YesButtonLabel =    	StringAssets.GetString(StringAssets.STRING.YES);
		DialogView.NoButtonLabel = 	   	StringAssets.GetString(StringAssets.STRING.NO);
	}
	
	public static string GetLanguageDirectory(LANGUAGE lang)
	{
		// Any language without its own case falls back to the English folder.
		switch(lang)
		{
		case LANGUAGE.EN:
			return EnglishDirectory;
		}
		return EnglishDirectory;
	}
	
	public static string GetString(STRING strIndex)
	{
		// The first lookup loads English if no language has been set yet.
		if(localStrings == null) {
			SetLanguage(LANGUAGE.EN);
		}
		
		return localStrings[(int)strIndex];
	}
}
