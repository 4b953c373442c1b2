/// <summary>
/// A network model for a user's song keyed by song_guid. The string constructor sets the record id,
/// and a null id makes it throw.
/// </summary>
public class Networkuser_song : NetworkModel
{
    static private string SONG_GUID = "song_guid";
	
	public static string GetIdField()
    {
        return SONG_GUID;
    }
	
    override public string IdField
    {
        get {
			return SONG_GUID;
		}
    }
	
	public Networkuser_song(string id)
	{
		this.id = id.ToString();
	}
	
	public Networkuser_song ()
	{
	}


}
