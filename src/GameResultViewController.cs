/*
 * Builds the end-of-game results screen. It picks a quick-play or a full results view from the
 * shared game data, fills it with the outcome, experience and label strings, and wires its three
 * buttons to menu state changes. For a game that is not quick play, with a signed-in user and a
 * known song, it runs a chain: save the game, create its network record, fetch scores relative to
 * friends, then relative to all players. Each step starts in the previous step's callback.
 * Wherever the chain cannot start or a step fails, the full view's friend and global tables, set
 * to null at the start, get empty arrays instead.
 */
using UnityEngine;
using System.Collections;

public class GameResultViewController : ViewController
{
	/// <summary>
	/// Holds whichever view Show created. Every later callback reads it, and the table updates only
	/// apply when it is a PlayResultView.
	/// </summary>
	private GameResultView gameResultView;
	private GameDataScript gameDataScript;
    /// <summary>
    /// Copied from the game data at Show time; the callbacks read this copy rather than the shared
    /// data.
    /// </summary>
    private bool IsQuickPlay;
	
	public GameResultViewController ()
	{
	}
	
	public override void Show ()
	{
		// Looked up in the scene on every Show rather than cached, so each results screen reads
		// the data of the game just played.
		gameDataScript = (GameDataScript)FindObjectOfType(typeof(GameDataScript));
        IsQuickPlay = gameDataScript.IsQuickPlay;
		
        if (IsQuickPlay) {
            gameResultView = (GameResultView)AddCurrentView(typeof(QuickPlayResultView));
        } else {
            PlayResultView playResultView = (PlayResultView)AddCurrentView(typeof(PlayResultView));
            playResultView.LeaderboardButtonCallBack = LeaderboardButtonCallBack;
            // Null tables mean the leaderboard parts are not filled yet; the save chain below
            // replaces them with results or with empty arrays.
            playResultView.FriendsEntries = null;
            playResultView.GlobalEntries = null;
            // LeaderboardAvailable is only set when a platform controller exists; otherwise the
            // view keeps its own value.
            if(PlatformController.HasSingleton) {
                playResultView.LeaderboardAvailable= PlatformController.Singleton.PlatformDataAvailable;
            }
            gameResultView = playResultView;
        }
        gameResultView.drawSuccess = gameDataScript.gameResultState == GameDataScript.GAME_RESULT_STATE.SUCCESS;
        // Reset right after it is read, so a later results screen does not show this game's
        // outcome unless the game data sets it again.
        gameDataScript.gameResultState = GameDataScript.GAME_RESULT_STATE.NONE;
        gameResultView.RightButtonPressed = RightButtonPressedCallBack;
        gameResultView.CenterButtonPressed = CenterButtonPressedCallBack;
        gameResultView.LeftButtonPressed = LeftButtonPressedCallBack;
        gameResultView.DifficultyLevel = gameDataScript.difficultyLevel;
        gameResultView.GameDataScript = gameDataScript;
        
        gameResultView.ExperienceLabel = StringAssets.GetString(StringAssets.STRING.EXPERIENCE);
        // The needed points come from the table entry after the current level index, e.g. at level
        // index 2 the threshold is the value at index 3.
        int currentLevelIndex = ThirdPartyCommunityDataInterfaceScript.getStatValue(ThirdPartyCommunityDataInterfaceScript.STATS.CURRENT_LEVEL);
        gameResultView.NeededExperiencePoints = ThirdPartyCommunityDataInterfaceScript.EXPERIENCE_POINTS_REQUIRED_FOR_LEVEL[currentLevelIndex + 1];
        gameResultView.CurrentExperiencePoints = ThirdPartyCommunityDataInterfaceScript.getStatValue(ThirdPartyCommunityDataInterfaceScript.STATS.EXPERIENCE_POINTS);
        // Labels are set after the view is chosen because the right button's text depends on the
        // view type.
        SetStrings();
		
		//send game data post
		bool isUserAvailable = (User.CurrentUser != null);
		// Song assets, target song and data file must all be present, because the saved game
		// record takes both the song and its data file.
		bool isSongAvailable = gameDataScript.songAssets != null && gameDataScript.songAssets.TargetSong != null && gameDataScript.songAssets.TargetGameDataFile != null;
        if(!gameDataScript.IsQuickPlay && isUserAvailable && isSongAvailable) {
                
            Game newGame = new Game();
            newGame.User = User.CurrentUser;
            newGame.Song = gameDataScript.songAssets.TargetSong;
            newGame.GameDataFile = gameDataScript.songAssets.TargetGameDataFile;
            newGame["score"] = gameDataScript.score;
            // A failed game is sent as the string "1" and a success as "0", taken from the success
            // flag set above.
            newGame["failout"] = (!gameResultView.drawSuccess)?"1":"0";
            newGame["data_version"] = "1.0";
            // The save completes later in Game_SaveCallBack; Show returns before any scores are
            // known.
            newGame.Save(Game_SaveCallBack);
        } else {
            // Quick play, no user or no song: the tables are emptied at once, since no request
            // will fill them.
            if(gameResultView is PlayResultView) {
                (gameResultView as PlayResultView).GlobalEntries = new DataGrid.RowEntry[0];
                (gameResultView as PlayResultView).FriendsEntries = new DataGrid.RowEntry[0];
            }
        }
        
	}
    /// <summary>
    /// Second step of the chain. On a saved Game it asks for the network record; a failure or any
    /// other result type ends the chain with empty tables.
    /// </summary>
    void Game_SaveCallBack(bool success, object result) {
        if(success && result is Game) {
            //Got the game, lets create the Networkgame
            Game newGame = result as Game;
            newGame.CreateNetworkRecord(Game_CreateNetworkRecordCallBack);
        } else {
            if(gameResultView is PlayResultView) {
                (gameResultView as PlayResultView).GlobalEntries = new DataGrid.RowEntry[0];
                (gameResultView as PlayResultView).FriendsEntries = new DataGrid.RowEntry[0];
            }
                
        }
    }
    /// <summary>
    /// Third step. Friend scores are requested only when all of these hold: the record was created,
    /// the game is not quick play, platform data is available, and the song has either of the two
    /// flags checked. Otherwise the tables are emptied.
    /// </summary>
    void Game_CreateNetworkRecordCallBack(bool success, object result) {
        bool isPossibleToGetFriends = false;
        if(success) {
            Debug.Log("Network Game created");
            
            isPossibleToGetFriends = !IsQuickPlay && PlatformController.HasSingleton
                && PlatformController.Singleton.PlatformDataAvailable
                && ( gameDataScript.songAssets.TargetSong.HasLastfmTag || gameDataScript.songAssets.TargetSong.Featured );
        }
        if(isPossibleToGetFriends) {
            string difficulty = gameDataScript.songAssets.DifficultyString;
            string songNetworkRecordId = gameDataScript.songAssets.TargetSong.NetworkRecordId;
            // The platform's friend logins limit the relative score query to those players.
            string[] friendLogins = PlatformController.Singleton.PlatformFriendLogins;
            Networkgame.RelativeScores(songNetworkRecordId, difficulty, friendLogins,
                                   Networkgame_RelativeFriendScoresCallBack);
        } else {
            if(gameResultView is PlayResultView) {
                (gameResultView as PlayResultView).GlobalEntries = new DataGrid.RowEntry[0];
                (gameResultView as PlayResultView).FriendsEntries = new DataGrid.RowEntry[0];
            }
        }
            
    }
    /// <summary>
    /// Fourth step. It fills the friends table, then always starts the global query, even when the
    /// friend query failed.
    /// </summary>
    void Networkgame_RelativeFriendScoresCallBack(bool success, object result) {
        if(gameResultView is PlayResultView) {
            (gameResultView as PlayResultView).FriendsEntries = GetRelativeResults(success, result);
        }
        //Refresh the global results to reflect the net result of us
        string songNetworkRecordId = gameDataScript.songAssets.TargetSong.NetworkRecordId;
        string difficulty = gameDataScript.songAssets.DifficultyString;
        // This overload takes no friend list, so the scores come back relative to all players.
        Networkgame.RelativeScores(songNetworkRecordId, difficulty,
                               Networkgame_RelativeGlobalScoresCallBack);
    }
    /// <summary>
    /// Last step of the chain; a failed query becomes an empty table through GetRelativeResults.
    /// </summary>
    void Networkgame_RelativeGlobalScoresCallBack(bool success, object result) {
        if(gameResultView is PlayResultView) {
            (gameResultView as PlayResultView).GlobalEntries = GetRelativeResults(success, result);
        }
    }
    /// <summary>
    /// Turns a relative-scores response into three rows. The response must be a list of exactly
    /// three entries with the player's own game in the middle; anything else yields an empty array.
    /// </summary>
    DataGrid.RowEntry[] GetRelativeResults(bool success, object result) {
        DataGrid.RowEntry[] finalEntries = new DataGrid.RowEntry[0];
        if(success && result is ArrayList && (result as ArrayList).Count == 3) {
            Networkgame userEntry = (Networkgame)(result as ArrayList)[1];
            // If the player's own entry has no id, no rows are built and the empty array is
            // returned.
            if(userEntry.HasId) {
                int rank = 0;
                Debug.Log(userEntry.Id);
                Debug.Log(userEntry["rank"]);
                if(userEntry["rank"] != null) {
                    // Rank arrives as an object and is converted through its string form; a
                    // missing rank keeps 0.
                    rank = System.Convert.ToInt32(userEntry["rank"].ToString());
                }
                finalEntries = new DataGrid.RowEntry[3];
                int rowIndex = 0;
                foreach (Networkgame entry in result as ArrayList) {
                    // Rows get consecutive ranks around the player. With the player at rank 5,
                    // rows 0, 1 and 2 get ranks 4, 5 and 6; a player rank of 0 gives every row
                    // rank 0.
                    int rowRank = (rank != 0)?rank -1 + rowIndex:0;
                    if(entry.Id != null) {
                        finalEntries[rowIndex] = LeaderboardViewController.MapEntryFromNetworkgame(entry, rowRank);
                    } else {
                        Debug.Log(string.Format("setting {0} to null", rowIndex));
                        // A neighbour entry without an id leaves its row null, while the other
                        // rows keep their positions.
                        finalEntries[rowIndex] = null;
                    }
                    rowIndex++;
                }
            }
        }
        return finalEntries;
    }
    
    /// <summary>
    /// Opens the stats menu. When the song and its data file are known, the data file is passed to
    /// SetState along with the state.
    /// </summary>
    void LeaderboardButtonCallBack() {
        bool hasSong = gameDataScript.songAssets != null && gameDataScript.songAssets.TargetSong != null && gameDataScript.songAssets.TargetGameDataFile != null;
        if (hasSong) {
            MainMenuManager mainMenuManager = (MainMenuManager)FindObjectOfType(typeof(MainMenuManager));
            mainMenuManager.SetState(MainMenuManager.MENU_STATE.MYSTATS, gameDataScript.songAssets.TargetGameDataFile);
        } else {
            MainMenuManager_SetState(MainMenuManager.MENU_STATE.MYSTATS);
        }
        
    }
	
	/// <summary>
	/// The right button returns to song choice: the quick play menu after quick play, otherwise the
	/// song list.
	/// </summary>
	void RightButtonPressedCallBack ()
	{
        if (IsQuickPlay) {
            MainMenuManager_SetState(MainMenuManager.MENU_STATE.QUICK_PLAY);
        } else {
            MainMenuManager_SetState(MainMenuManager.MENU_STATE.MYSONGLIST);
        }
	}
	
	/// <summary>
	/// The center button, labelled as a retry, switches to the PLAY state.
	/// </summary>
	void CenterButtonPressedCallBack ()
	{
        MainMenuManager_SetState(MainMenuManager.MENU_STATE.PLAY);
	}
	
	void LeftButtonPressedCallBack ()
	{
        MainMenuManager_SetState(MainMenuManager.MENU_STATE.MAIN_MENU);
	}
    /// <summary>
    /// Looks up the menu manager in the scene on each call.
    /// </summary>
    void MainMenuManager_SetState(MainMenuManager.MENU_STATE state) {
        MainMenuManager mainMenuManager = (MainMenuManager)FindObjectOfType(typeof(MainMenuManager));
        mainMenuManager.SetState(state);
    }
	void SetStrings ()
	{
		gameResultView.CenterButtonLabel = StringAssets.GetString(StringAssets.STRING.RETRY_SONG);
		gameResultView.LeftButtonLabel = StringAssets.GetString(StringAssets.STRING.MAIN_MENU);
        // Only the quick-play view with random quick play enabled labels the right button as the
        // next song; every other case uses the new-song label.
        if(gameResultView is QuickPlayResultView && Setting.QuickPlayRandom) {
            gameResultView.RightButtonLabel = StringAssets.GetString(StringAssets.STRING.NEXT_SONG);
        } else {
            gameResultView.RightButtonLabel = StringAssets.GetString(StringAssets.STRING.NEW_SONG);
        }
        
        gameResultView.title = StringAssets.GetString(StringAssets.STRING.GAME_RESULT_TITLE);
        
        gameResultView.NoteCountLabel = StringAssets.GetString(StringAssets.STRING.NOTE_COUNT);
        gameResultView.HitLabel = StringAssets.GetString(StringAssets.STRING.HIT);
        gameResultView.MissedLabel = StringAssets.GetString(StringAssets.STRING.MISSED);
        gameResultView.TotalLabel = StringAssets.GetString(StringAssets.STRING.TOTAL);
        gameResultView.ScoreLabel = StringAssets.GetString(StringAssets.STRING.SCORE);
        gameResultView.DidNotFinishLabel = StringAssets.GetString(StringAssets.STRING.DID_NOT_FINISH);
        gameResultView.GradeLabel = StringAssets.GetString(StringAssets.STRING.GRADE);
        gameResultView.LongestStreakLabel = StringAssets.GetString(StringAssets.STRING.LONGEST_STREAK);
        gameResultView.PerformanceBonusLabel = StringAssets.GetString(StringAssets.STRING.PERFORMANCE_BONUS);
        gameResultView.ExperienceGainedLabel = StringAssets.GetString(StringAssets.STRING.EXPERIENCE_GAINED);
	}
}
