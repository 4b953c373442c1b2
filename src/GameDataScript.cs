/*
 * Holds data carried between scenes: song file names and metadata, difficulty, options that mirror
 * player settings, and the score and experience results of a finished song. Awake marks the object
 * to survive scene loads, so these field values stay available after a new scene loads.
 */
using UnityEngine;

public class GameDataScript : MonoBehaviour {
	public enum DIFFICULTIES {EASY, MEDIUM, HARD, EXPERT}
	public enum POLY{LOW, MED, HIGH}
	public enum GAME_RESULT_STATE {NONE, SUCCESS, FAIL, ABORT}
	/// <summary>
	/// Marks a high score that is not known; UserHighScore and GlobalHighScore start at this value.
	/// </summary>
	public const int NO_SCORE_FOUND = -1;
	// PlayerPrefs names of the options (Setting).
	public static readonly string[] SETTINGS_NAMES = {"TextMessages", "SoundEffects", "FailureWarning", "QuickPlayNoFail", "SongDucking", "QuickPlayRandom", "QuickPlayDifficulty", "QualityLevel", "Resolution"};

	public POLY mashQuality;
	
	public GAME_RESULT_STATE gameResultState;
	
	public bool IsQuickPlay;
	public bool isFeatureSong;
	
	public string difficulty = System.String.Empty;
	public int difficultyLevel;
	
	/// <summary>
	/// These defaults describe one song and its files, and they hold until something overwrites
	/// them.
	/// </summary>
	public string songTitle= "Back In Black";
	public string artistName = "AC/DC";
	public string albumName = "Back In Black";
	public string oggFileName = "song.ogg";
	public string songDataFileName = "songData.xml";
	public string lowCurveFileName = "low.curve";
	public string highCurveFileName = "high.curve";
	public string volumeCurveFileName = "volume.curve";
	
	public SongAssets songAssets;
	public int numOfParticles = 1000;
	
	//player prefs
	public bool TextMessages;
	public bool SoundEffects;
	public bool FailureWarning;
	public bool QuickPlayNoFail;
	public bool SongDucking;
	public bool disableCrossFade;
	public bool disableGlowEffect;
	public bool disableCrossFadeGlowEffect;
	
	public bool canTrackSway = true;
	public bool SongLongerThanThreshold = true;
	
	//score parameters
	public int score;
	public int accuracy;
	public int performanceBonus;
	public int logestStreak;
	public int totalNote;
	public int hitNote;
	public int missedNote;
	
	public int experienceGain;
	
	public int UserHighScore = NO_SCORE_FOUND;
	public int GlobalHighScore = NO_SCORE_FOUND;
	
	public int StartingExperiencePoints;
	public int currentLevelAfterCompletingSong;
	public float currentLevelPercentAfterCompletingSong;
	
	void Awake() {
		// Calling DontDestroyOnLoad on the component keeps its whole GameObject across scene
		// loads, so these values persist until the object is destroyed.
		DontDestroyOnLoad(this);
	}
}
