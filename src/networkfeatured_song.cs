/*
 * A network model for featured songs keyed by song_guid. All fetches every record through a new
 * NetworkModelDriver with no parameters and hands the result to the callback.
 */
using UnityEngine;

public class Networkfeatured_song : NetworkModel
{
    private const string SONG_GUID = "song_guid";
	
	public Networkfeatured_song() {
	}
	
	public static void All(Model.ActionCallBack callBack)
    {
		Model.All(typeof(Networkfeatured_song), null, new NetworkModelDriver(), callBack);
    }
	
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

}
