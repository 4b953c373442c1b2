using System;
using UnityEngine;

public class Game : NetworkModelOwner
{
	private string account_guid = null;
	private string song_guid = null;
	private string difficulty = null;
	private string mode = null;
	public Game() : base()
	{}

	/// <summary>
	/// Returns at most one row: the highest score for that level file.
	/// </summary>
	private const string TOP_SCORE_CONDITION = "GameDataFile_id = {0} ORDER BY score DESC LIMIT 1";
	public static void TopScore(string gameDataFileId, Model.ActionCallBack callBack)
	{
		long fileId;
		string condition = String.Format(TOP_SCORE_CONDITION, long.TryParse(gameDataFileId, out fileId) ? fileId.ToString() : "NULL");
		DatabaseDriver driver = DatabaseDriver.Singleton;
		All(typeof(Game), condition, driver, callBack);
	}

	// Property to set the User assoicated with the Game model
	public User User
	{
		set
		{
			// The network guid is kept only for users that already have a network record; without
			// it CreateNetworkRecord sends nothing.
			if(value != null && value.HasNetworkRecord) 
			{
				account_guid = value.NetworkRecordId; 
				propertyHashtable["User_id"] = value.Id;
			}
			else
			{
				account_guid = null;
				propertyHashtable["User_id"] = value != null ? value.Id : null;
			}
		}
	}

	// Property to set the Song assoicated with the Game model
	public Song Song
	{
		set
		{
			if(value != null && value.HasNetworkRecord) 
			{
				song_guid = value.NetworkRecordId; 
			}
			else
			{
				song_guid = null;
			}
		}
	}
	
	// Property to set the GameDataFile assoicated with the Game model
	public GameDataFile GameDataFile
	{
		set
		{
			if(value != null)
			{
				mode = (string)value["mode"];
				difficulty = (string)value["difficulty"];
				propertyHashtable["GameDataFile_id"] = value.Id;
			}
			else
			{
				mode = null;
				difficulty = null;
				propertyHashtable["GameDataFile_id"] = null;
			}
		}
	}
	
	public override void CreateNetworkRecord ()
	{
		// All four values must be set first, or the upload fails at once.
		if(account_guid != null && song_guid != null && difficulty != null && mode != null)
		{
			Networkgame game = new Networkgame();
			game["account_guid"] = account_guid;
			game["song_guid"] = song_guid;
			game["difficulty"] = difficulty;
			game["mode"] = mode;
			game["failout"] = this["failout"];
			game["score"] = this["score"];
			game["game_version"] = MenuEnvironment.GameVersion;
			game["data_version"] = MenuEnvironment.DataVersion;
			game.Save(NetworkModel_SaveCallBack);
		}
		else
		{
			NetworkModel_SaveCallBack(false, null);
		}
	}
}
