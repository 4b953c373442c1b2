/*
 * Drives the leaderboard screen with three tabs. The friend and global tabs fetch scores per song
 * and difficulty from the network; the stats tab shows stat leaderboards loaded through the
 * platform controller. Show resets the view, subscribes once to the platform controller's update
 * event, and can preselect song and difficulty from a game data file given through SetMessage. It
 * then calls SetLeaderboardsCallBack, which is also handed to the view as its update callback. The
 * stats tab keeps a loading popup open until the platform reports the leaderboards loaded,
 * retrying on later platform updates when the first load could not start.
 */
using UnityEngine;
using System.Collections;

public class LeaderboardViewController : ViewController
{
    public const DataGrid.RowEntry blankEntry = null;
    
	private LeaderboardView _leaderboardView;
    private LoadingView _loadingView;
    private PlatformController _platformController;
    
    /// <summary>
    /// Set when LoadLeaderboards could not start; the next non-leaderboard platform update tries
    /// again.
    /// </summary>
    private bool _tryAgain;
    /// <summary>
    /// Becomes true only on a successful leaderboard update and is reset on each Show, so the stats
    /// tab loads again each time the screen is shown.
    /// </summary>
    private bool _leaderboardsLoaded;
    // Counts the score requests; only the latest one's response fills the table.
    private int _scoresRequest;
    /// <summary>
    /// Set by SetMessage. While non-null, Show opens the friend scores tab on this file's song and
    /// difficulty. Show does not clear it, so it applies to later Shows until another message
    /// replaces it.
    /// </summary>
    private GameDataFile _gameDataFile;
    
	public LeaderboardViewController ()
	{
	}
    /// <summary>
    /// Any message that is not a GameDataFile, including null, clears the target file.
    /// </summary>
    public override void SetMessage(object message) {
        if((message != null) && message is GameDataFile) {
            _gameDataFile = message as GameDataFile;
        } else {
            _gameDataFile = null;
        }
    }
	
	public override void Show ()
	{
        _leaderboardsLoaded = false;
        _leaderboardView = (LeaderboardView)AddCurrentView(typeof(LeaderboardView));
        _leaderboardView.BackButtonPressed = Back;
        _leaderboardView.UpdateLeaderboardInfo = SetLeaderboardsCallBack;
        
        // Subscribes only once per controller instance; without the check, each Show would add
        // another handler and every platform update would run the callback once per handler.
        if(_platformController == null) {
            _platformController = (PlatformController)ControllerManager.Singleton.GetController(typeof(PlatformController));
			_platformController.Updated += PlatformController_UpdateEventCallBack;
			int hashCode = _platformController.GetHashCode();
			Util.Debug_Log(hashCode.ToString()+"ADDED LISTENER");
		}
    	
		_leaderboardView.title = StringAssets.GetString(StringAssets.STRING.LEADERBOARD_TITLE);
		_leaderboardView.TabStrings = new string[]{StringAssets.GetString(StringAssets.STRING.FRIENDS_SCORES),
			StringAssets.GetString(StringAssets.STRING.GLOBAL_SCORES),
			StringAssets.GetString(StringAssets.STRING.SONG_STATS)
		};
        _leaderboardView.Loading = false;
        _leaderboardView.HasError = false;
        
        SongLibraryController songLibrary = (SongLibraryController) ControllerManager.Singleton.GetController(typeof(SongLibraryController));
        ArrayList songs = songLibrary.GetFingerprintedTitleArray();
		
		_leaderboardView.Songs = songs;
        if(_gameDataFile != null) {
            _leaderboardView.CurrentTab = LeaderboardView.TABS.FRIENDS_SCORE;
            Song targetSong = null;
            // A missing Song_id is compared as an empty string.
            string songRecordId = (_gameDataFile["Song_id"] != null)? _gameDataFile["Song_id"].ToString(): "";
            // The loop does not stop at a match, so with duplicate ids the last matching song is
            // chosen.
            foreach (SongLibraryController.SongProperty prop in songs) {
                Debug.Log(songRecordId + " == " + prop.song.Id);
                if(prop.song.Id.Equals(songRecordId)) {
                    targetSong = prop.song;
                }
            }
            if(targetSong != null) {
                _leaderboardView.CurrentSong = targetSong;
            } else if(songs.Count > 0) {
                Util.Debug_Log("COULDN'T FIND SONG IN CONTROLLER");
                _leaderboardView.CurrentSong = (songs[0] as SongLibraryController.SongProperty).song;
            }
            _leaderboardView.Difficulty = _gameDataFile.Difficulty;
        }
        SetLeaderboardsCallBack();
	}
	
    /// <summary>
    /// A leaderboard update ends any retry, then shows either the stats or an error. Any other
    /// update type only serves as the moment to retry a load that could not start.
    /// </summary>
    private void PlatformController_UpdateEventCallBack(object sender, PlatformController.UpdateEventArgs e) {
        if(e.type == PlatformController.UpdateEventType.LEADERBOARD) {
            Util.Debug_Log("Got what we needed");
            _tryAgain = false;
            if(e.success) {
                _leaderboardsLoaded = true;
                SetLeaderboardsCallBack();
            } else {
                if (_loadingView != null) {
                    PopUpViewController.RemovePopUp (_loadingView);
                    _loadingView = null;
                }
                _leaderboardView.HasError = true;
                _leaderboardView.ErrorMessage = StringAssets.GetString(StringAssets.STRING.LEADERBOARD_UNAVAILABLE);
            }
        } else {
            if(_tryAgain) {
                if(_platformController.LoadLeaderboards()) {
                    _tryAgain = false;    
                }
            }
        }
    }
    
    private void SetLeaderboardsCallBack() {
        _leaderboardView.Loading = false;
        _leaderboardView.HasError = false;
        Util.Debug_Log("SetLeaderboardsCallBack");
        // A tab or song change drops the response of a request still pending.
        int request = ++_scoresRequest;
        // The lambda captures this call's number. For example, if request 3 answers after request
        // 4 has started, the counter is 4 and the response is ignored.
        Model.ActionCallBack scoresCallBack = (success, result) => { if(request == _scoresRequest) Networkgame_AllScoresCallBack(success, result); };
        Song song;
        switch(_leaderboardView.CurrentTab) {
            
            case LeaderboardView.TABS.FRIENDS_SCORE:
                string[] friendLogins = _platformController.PlatformFriendLogins;
                // An empty friend list shows the no-stats error without sending any request.
                if(friendLogins.Length > 0) {
                    song = _leaderboardView.CurrentSong;
                    if (song != null) {
                        _leaderboardView.Loading = true;
                        string difficulty = GameDataFile.GetDifficultyString(_leaderboardView.Difficulty);
                        Networkgame.AllScores(song.NetworkRecordId, difficulty, friendLogins, scoresCallBack);
                    } else {
                        _leaderboardView.HasError = true;
                        _leaderboardView.ErrorMessage = StringAssets.GetString(StringAssets.STRING.LEADERBOARD_UNAVAILABLE);
                    }
                    // The tables are cleared before the response arrives, so old rows do not stay
                    // on screen during loading.
                    _leaderboardView.UserLeaderboardEntry = null;
                    _leaderboardView.LeaderboardEntries = new DataGrid.RowEntry[0];
                } else {
                    _leaderboardView.HasError = true;
                    _leaderboardView.ErrorMessage = StringAssets.GetString(StringAssets.STRING.NO_STATS);
                    _leaderboardView.UserLeaderboardEntry = null;
                    _leaderboardView.LeaderboardEntries = new DataGrid.RowEntry[0];
                }
                break;
            
            case LeaderboardView.TABS.GLOBAL_SCORE:
                song = _leaderboardView.CurrentSong;
                if(song != null) {
                    _leaderboardView.Loading = true;
                    string difficulty = GameDataFile.GetDifficultyString(_leaderboardView.Difficulty);
                    // The null friend list asks for scores among all players; the cast selects the
                    // overload with the string array parameter.
                    Networkgame.AllScores(song.NetworkRecordId, difficulty, (string[])null, scoresCallBack);
                } else {
                    _leaderboardView.HasError = true;
                    _leaderboardView.ErrorMessage = StringAssets.GetString(StringAssets.STRING.LEADERBOARD_UNAVAILABLE);
                }
                _leaderboardView.UserLeaderboardEntry = null;
                _leaderboardView.LeaderboardEntries = new DataGrid.RowEntry[0];
                break;
                
            case LeaderboardView.TABS.SONG_STATS:
                // The first stats visit opens a cancellable loading popup and returns. The
                // platform update callback later calls this method again with _leaderboardsLoaded
                // set, which reaches SetStatLeaderboards.
                if(!_leaderboardsLoaded) {
                    _loadingView = (LoadingView)PopUpViewController.ShowPopUp("LoadingView");
                    _loadingView.ButtonPressCallBack = Back;
                    _loadingView.ButtonLabel = StringAssets.GetString(StringAssets.STRING.CANCEL);
                    if(!_platformController.LoadLeaderboards()) {
                        Util.Debug_Log("MUST TRY AGAIN");
                        _tryAgain = true;
                    }
                    _leaderboardView.LeaderboardEntries = new DataGrid.RowEntry[0];
                    _leaderboardView.UserLeaderboardEntry = null;
                    
                    return;
                }
                SetStatLeaderboards();
                break;
        }
    }
    /// <summary>
    /// The response list holds the player's own game first and the table rows after it. Rows are
    /// ranked by position, not by their rank field. For example, a list of 4 gives 3 rows ranked 1,
    /// 2 and 3, while the player's row uses its own rank field.
    /// </summary>
    private void Networkgame_AllScoresCallBack(bool success, object result) {
        Util.Debug_Log("Networkgame_AllScoresCallBack Got response");
        _leaderboardView.Loading = false;
        _leaderboardView.HasError = false;
        // A successful response with one element or none has no rows and shows no-stats; a failed
        // request shows unavailable.
        if(success && result is ArrayList && (result as ArrayList).Count > 1) {  
            ArrayList finalArray = result as ArrayList;
            DataGrid.RowEntry[] entries = new DataGrid.RowEntry[finalArray.Count - 1];//first entry is the user's own
            int ind = 0;
            foreach (Networkgame entry in finalArray) {
                if(ind > 0) {
                    entries[ind - 1] = MapEntryFromNetworkgame(entry, ind);
                } else if ((entry != null) && entry.Id != null) {
                    _leaderboardView.UserLeaderboardEntry = MapEntryFromNetworkgame(entry, System.Convert.ToInt32(entry["rank"]));
                } else {
                    _leaderboardView.UserLeaderboardEntry = null;
                }
				
                ind++;
            }
            _leaderboardView.LeaderboardEntries  = entries;
        } else if(success) {
            _leaderboardView.HasError = true;
            _leaderboardView.ErrorMessage = StringAssets.GetString(StringAssets.STRING.NO_STATS);
        } else {
            _leaderboardView.HasError = true;
            _leaderboardView.ErrorMessage = StringAssets.GetString(StringAssets.STRING.LEADERBOARD_UNAVAILABLE);
        }
    }
    
    private void SetStatLeaderboards(){
        _leaderboardView.Loading = false;
        Util.Debug_Log("Setting Stats Leaderboard");
        if (_loadingView != null) {
            PopUpViewController.RemovePopUp (_loadingView);
            _loadingView = null;
        }
        ArrayList boardNames = new ArrayList();
        foreach(ThirdPartyCommunityDataInterfaceScript.LEADERBOARD leader in _platformController.StatLeaderboards) {
            boardNames.Add(leader.leaderboardName);
        }
        
        _leaderboardView.LeaderboardNames = boardNames;
        // A board index that is negative or past the end is reset to the first board.
        if(_platformController.StatLeaderboards.Length <= _leaderboardView.StatLeaderboardIndex || _leaderboardView.StatLeaderboardIndex < 0 ) {
            _leaderboardView.StatLeaderboardIndex = 0;
        }
        if (_platformController.StatLeaderboards[_leaderboardView.StatLeaderboardIndex].entries != null) {
            int ind = 0;
            DataGrid.RowEntry[] entries = new DataGrid.RowEntry[_platformController.StatLeaderboards[_leaderboardView.StatLeaderboardIndex].entries.Length];
            foreach(ThirdPartyCommunityDataInterfaceScript.LEADERBOARD_ENTRY leaderEntry in _platformController.StatLeaderboards[_leaderboardView.StatLeaderboardIndex].entries) {
                // If any row's icon is not ready yet, the table is set empty and the method
                // returns without updating the user entry.
                if(!leaderEntry.icon.ready) {
                    _leaderboardView.LeaderboardEntries  = new DataGrid.RowEntry[0];
                    return;
                }
                DataGrid.RowEntry entry = MapEntryFromLEADERBOARD_ENTRY(leaderEntry);
                entries[ind] = entry;
                ind++;
            }
            _leaderboardView.LeaderboardEntries = entries;
            _leaderboardView.UserLeaderboardEntry = MapEntryFromLEADERBOARD_ENTRY(_platformController.StatLeaderboards[_leaderboardView.StatLeaderboardIndex].usersEntry);
        } else {
            _leaderboardView.HasError = true;
            _leaderboardView.ErrorMessage = StringAssets.GetString(StringAssets.STRING.LEADERBOARD_UNAVAILABLE);
            _leaderboardView.LeaderboardEntries  = new DataGrid.RowEntry[0];
            _leaderboardView.UserLeaderboardEntry = null;
        }
    }
    private DataGrid.RowEntry MapEntryFromLEADERBOARD_ENTRY(ThirdPartyCommunityDataInterfaceScript.LEADERBOARD_ENTRY entry) {
        // A rank of 0 maps to a null row.
        if(entry.rank == 0) {
            return null;
        }
        DataGrid.RowEntry retEntry = new DataGrid.RowEntry();
        retEntry.name = entry.userName;
        // Positive scores get group separators, e.g. 12345 becomes 12,345 where the culture uses
        // commas; zero or negative scores show as "0".
        retEntry.detail = (entry.score > 0)?string.Format("{0:#,0}", entry.score):"0";
        retEntry.image = entry.icon.texture;
        retEntry.rank = (int)entry.rank;
        return retEntry;
    }
    
    /// <summary>
    /// Also used by the game results screen. An entry without an id maps to null. The rank is
    /// whatever the caller passes in, not a field of the entry, and the score is shown with a
    /// Points suffix.
    /// </summary>
    public static DataGrid.RowEntry MapEntryFromNetworkgame(Networkgame entry, int i) {
        if(entry.Id == null) {
			return null;
		}
        DataGrid.RowEntry retEntry = new DataGrid.RowEntry();
		retEntry.name = entry["username"].ToString();
		int score = System.Convert.ToInt32(entry["score"]);
		retEntry.detail = (score > 0)?string.Format("{0:#,0}", score) + " Points":"0 Points";
		if (entry["login"] != null) {
			retEntry.image = PlatformController.Singleton.GetUserIcon(entry["login"].ToString());
		}
		retEntry.rank = i;
        return retEntry;
    }
	
	/// <summary>
	/// Closes the loading popup before leaving so it does not stay open after the screen goes away.
	/// </summary>
	protected override void Back ()
	{
		if (_loadingView != null) {
			PopUpViewController.RemovePopUp (_loadingView);
			_loadingView = null;
		}
		base.Back ();
	}
}
