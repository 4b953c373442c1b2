/// <summary>
/// Database record for one game data file of a song. It stores mode and difficulty as strings and
/// converts them to and from the Mode and Difficulty enums, mapping unknown values to band and
/// hard.
/// </summary>
public class GameDataFile : DatabaseModel
{
	public GameDataFile() : base()
	{}
	
	public const string MODE = "mode";
	public const string DIFFICULTY = "difficulty";
	
	public const string MODE_BAND = "band";
	public const string MODE_MELODY = "melody";
	public const string MODE_DRUM = "drum";
	
	public const string DIFFICULTY_EASY = "easy";
	public const string DIFFICULTY_MEDIUM = "medium";
	public const string DIFFICULTY_HARD = "hard";
	public const string DIFFICULTY_EXPERT = "expert";
	
	public static string GetDifficultyString(Difficulty difficulty)
	{
		switch(difficulty)
		{
		case Difficulty.Easy:
			return(DIFFICULTY_EASY);
		case Difficulty.Medium:
			return(DIFFICULTY_MEDIUM);
		case Difficulty.Hard:
			return(DIFFICULTY_HARD);
		case Difficulty.Expert:
			return(DIFFICULTY_EXPERT);		
		// Any Difficulty not listed falls back to the hard string, which matches the fallback in
		// GetDifficulty.
		default:
			return(DIFFICULTY_HARD);
		}
	}
	
	public static string GetModeString(Mode mode)
	{
		switch(mode)
		{
		case Mode.Band:
			return(MODE_BAND);
		case Mode.Drum:
			return(MODE_DRUM);		
		case Mode.Melody:
			return(MODE_MELODY);		
		default:
			return(MODE_BAND);
		}
	}
	
	/// <summary>
	/// The constant is the receiver of Equals, so a null or unknown string returns Hard instead of
	/// throwing.
	/// </summary>
	public static Difficulty GetDifficulty(string difficulty)
	{
		if(DIFFICULTY_EASY.Equals(difficulty))
			return(Difficulty.Easy);
		if(DIFFICULTY_MEDIUM.Equals(difficulty))
			return(Difficulty.Medium);
		if(DIFFICULTY_HARD.Equals(difficulty))
			return(Difficulty.Hard);
		if(DIFFICULTY_EXPERT.Equals(difficulty))
			return(Difficulty.Expert);
		return(Difficulty.Hard);
	}
	
	/// <summary>
	/// Follows the same pattern as GetDifficulty: null or unrecognised text gives Mode.Band.
	/// </summary>
	public static Mode GetMode(string mode)
	{
		if(MODE_BAND.Equals(mode))
			return(Mode.Band);
		if(MODE_MELODY.Equals(mode))
			return(Mode.Melody);
		if(MODE_DRUM.Equals(mode))
			return(Mode.Drum);
		return(Mode.Band);
	}
	
	public static void AllWithSongId(string song_id, ActionCallBack callBack)
	{
		long songId;
		string condition = "Song_id = " + (long.TryParse(song_id, out songId) ? songId.ToString() : "NULL");
		DatabaseDriver driver = DatabaseDriver.Singleton;
		All(typeof(GameDataFile), condition, driver, callBack);
	}
	
	// Property to set the Song assoicated with the GameDataFile model
	public Song Song
	{
		set
		{
			if(value != null)
			{
				// This writes propertyHashtable directly because the DatabaseModel indexer throws
				// for keys ending in _id; a song without an Id stores null.
				propertyHashtable["Song_id"] = value.Id;
			}
			else
			{
				propertyHashtable["Song_id"] = null;
			}
		}
	}
	
	/// <summary>
	/// Read-only, and parsed again from the stored string on every access, so the current
	/// this["mode"] value always decides it.
	/// </summary>
	public Mode Mode
	{
		get
		{
			return(GetMode((string)propertyHashtable[MODE]));
		}
	}
	
	public Difficulty Difficulty
	{
		get
		{
			return(GetDifficulty((string)propertyHashtable[DIFFICULTY]));
		}
	}
}
