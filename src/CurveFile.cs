/// <summary>
/// Database record for one curve file tied to a song; the type constants must equal the whole file
/// names, because AddFilesToSong stores each file name as the type.
/// </summary>
public class CurveFile : DatabaseModel
{
	
	public const string TYPE_FIELD = "type";
	public const string LOW_TYPE = "low.curve";
	public const string HIGH_TYPE = "high.curve";
	public const string VOLUME_TYPE = "volume.curve";
	
	public CurveFile() : base()
	{}
	
	public static void AllWithSongId(string song_id, ActionCallBack callBack)
	{
		long songId;
		// A song id that does not parse as a long produces the condition Song_id = NULL.
		string condition = "Song_id = " + (long.TryParse(song_id, out songId) ? songId.ToString() : "NULL");
		DatabaseDriver driver = DatabaseDriver.Singleton;
		All(typeof(CurveFile), condition, driver, callBack);
	}

	// Property to set the song assoicated with the CurveFile model
	public Song Song
	{
		set
		{
			if(value != null)
			{
				propertyHashtable["Song_id"] = value.Id;
			}
			else
			{
				propertyHashtable["Song_id"] = null;
			}
		}
	}
}
