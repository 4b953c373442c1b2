/*
 * Requests score records for a song and difficulty through the network driver. The public methods
 * differ only in three things: relative or top scores, how many scores to request, and an optional
 * friends filter. Each of them builds one parameter table in the private All and passes it to
 * Model.All with the scores.xml URL override.
 */
using System.Collections;

public class Networkgame : NetworkModel
{

	private enum ScoreType {
		RelativeScores,
		TopScores
	}
	
	private const string SCORES_URL = "scores";
	private const uint TOP_SCORE_COUNT = 1;
	private const uint TOP_SCORES_COUNT = 100;
	
	private const string USER_NETWORK_ID_PARAM = "account_guid";
	private const string SONG_NETWORK_ID_PARAM = "song_guid";
	private const string DIFFICULTY_PARAM = "difficulty";
	
	private const string COUNT_PARAM = "count";
	private const string FRIENDS_PARAM = "friends";
	private const string RELATIVE_PARAM = "relative";
	
	public Networkgame() {
	}
	
	public static void RelativeScores(string songNetworkId, string difficulty, Model.ActionCallBack callBack)
    {
		All(songNetworkId, difficulty, null, 0, ScoreType.RelativeScores, callBack);
    }
	
	public static void RelativeScores(string songNetworkId, string difficulty, string[] friends, Model.ActionCallBack callBack)
    {
		All(songNetworkId, difficulty, friends, 0, ScoreType.RelativeScores, callBack);
    }
	
	/// <summary>
	/// TopScore requests 1 score, while AllScores requests 100.
	/// </summary>
	public static void TopScore(string songNetworkId, string difficulty, Model.ActionCallBack callBack)
    {
		All(songNetworkId, difficulty, null, TOP_SCORE_COUNT, ScoreType.TopScores, callBack);
    }

	public static void AllScores(string songNetworkId, string difficulty, Model.ActionCallBack callBack)
    {
		All(songNetworkId, difficulty, null, TOP_SCORES_COUNT, ScoreType.TopScores, callBack);
    }
	
	public static void AllScores(string songNetworkId, string difficulty, string[] friends, Model.ActionCallBack callBack)
    {
		All(songNetworkId, difficulty, friends, TOP_SCORES_COUNT, ScoreType.TopScores, callBack);
    }
	
	private static void All(string songNetworkId, string difficulty, string[] friends, uint count, ScoreType scoreType, Model.ActionCallBack callBack)
    {
		// Requires User.CurrentUser, whose network record id is sent as account_guid. Without it,
		// the callback gets false and null at once and no request is made.
		if (User.CurrentUser != null)
		{
			Hashtable parameters = new Hashtable();
			parameters["URL_OVERRIDE"] = SCORES_URL + ".xml";
			parameters[USER_NETWORK_ID_PARAM] = User.CurrentUser.NetworkRecordId;
			parameters[SONG_NETWORK_ID_PARAM] = songNetworkId;
			parameters[DIFFICULTY_PARAM] = difficulty;
			
			// Relative requests send relative=1 and no count, so the count argument has no effect
			// for them.
			if (scoreType == ScoreType.RelativeScores) {
				parameters[RELATIVE_PARAM] = "1";
			}
			else if (count < 1) {
				parameters[COUNT_PARAM] = TOP_SCORES_COUNT;
			}
			else {
				parameters[COUNT_PARAM] = count;
			}
			
			if (friends != null)
			{
				// An empty friends array is sent as a one-element array holding "-1". A null array
				// sends no friends parameter at all.
				if (friends.Length == 0)
				{
					friends = new string[1];
					friends[0] = "-1";
				}
				parameters[FRIENDS_PARAM] = friends;
			}
			
			Model.All(typeof(Networkgame), parameters, new NetworkModelDriver(), callBack);
		}
		else {
			callBack(false, null);
		}
    }
}
