/*
 * Prepares a song for play and hands the results to the scene's GameDataScript. Quick play takes
 * random songs from the song library controller and loads their assets, retrying with another song
 * until MAX_ATTEMPTS is reached. The chosen-song path loads assets first and waits for
 * CompleteSong to pick the mode and difficulty. Both paths report progress through CurrentStatus
 * and the stored callback. The static methods then fill in high scores, asking the network first
 * and falling back to local game records when no user score came back.
 */
using System.Collections;


public class GameSetupManager {
  public enum LoadingStatus {
    None,
    Started,
    GotSong,
    LoadedSongAssets,
    Ready,
    ReadyScoresLoaded,
    NoSongFound,
    InvalidSong,
  }

  /// <summary>
  /// Counts every LoadARandomSong call, the first one included. After the fourth failed load, 4
  /// &lt; 4 is false and setup ends with InvalidSong.
  /// </summary>
  const int MAX_ATTEMPTS = 4;

  /// <summary>
  /// Every callback from this class passes the manager itself as result, so callers read
  /// CurrentStatus and SongStatus from it.
  /// </summary>
  public delegate void SetupCompleteCallBack(bool success, object result);

  private LoadingStatus _loadingStatus;
  /// <summary>
  /// Only set when asset loading fails, from the asset manager's own status.
  /// </summary>
  private SongAssetManager.LoadingStatus _songStatus;
  private SetupCompleteCallBack _callBack;

  private bool _isQuickPlay;
  private int _attemptedSongs;

  private SongAssetManager _songAssetManager;

  public GameSetupManager() {
  }

  public LoadingStatus CurrentStatus {
    get {
      return _loadingStatus;
    }
  }

  public SongAssetManager.LoadingStatus SongStatus {
    get {
      return _songStatus;
    }
  }

  /// <summary>
  /// Setup a random song for QuickPlay
  /// </summary>
  /// <param name="callBack">Called when setup is complete</param>
  public void SetupQuickPlay(SetupCompleteCallBack callBack) {
    _isQuickPlay = true;
    _callBack = callBack;
    _attemptedSongs = 0;
    // The attempt count is reset before the first load so that earlier quick-play runs don't use
    // up the retries.
    LoadARandomSong();
  }

  public bool IsQuickPlay {
    get {
      return _isQuickPlay;
    }

    set {
      _isQuickPlay = value;
    }
  }

  private void LoadARandomSong() {
    // The count is raised before the song is picked, so it includes the attempt now starting.
    _attemptedSongs++;
    SongLibraryController songLibraryController;
    songLibraryController = (SongLibraryController)ControllerManager.Singleton.GetController(typeof(SongLibraryController));
    Song song = songLibraryController.RandomSong;
    if (song != null) {
      _loadingStatus = LoadingStatus.GotSong;
      SongAssetManager songAssetsManager = new SongAssetManager();
      // The asset manager is not kept here; it comes back as the callback's result.
      songAssetsManager.LoadAssets(song, RandomSongAssetsLoadedCallBack);
    }
    else {
      _loadingStatus = LoadingStatus.NoSongFound;
      if (_callBack != null) {
        // An empty library ends setup at once with no retry, unlike a failed asset load.
        _callBack(false, this);
      }
    }
  }

  private void RandomSongAssetsLoadedCallBack(bool success, object result) {
    SongAssetManager songAssetsManager = result as SongAssetManager;
    if (success) {
      _loadingStatus = LoadingStatus.LoadedSongAssets;
      // Quick play always uses band mode, with the difficulty taken from the quick-play setting.
      Difficulty difficulty = GameDataFile.GetDifficulty(Setting.QuickPlayDifficulty);
      SongAssets songAssets;
      songAssets = songAssetsManager.GetSongAssets(Mode.Band, difficulty);
      SetupGameDataScript(songAssets);
      _loadingStatus = LoadingStatus.Ready;
      // The status is set to Ready before the callback so the caller sees the final state.
      _callBack(true, this);
    } else if (_attemptedSongs < MAX_ATTEMPTS) {
      // Nothing here excludes songs that were already tried.
      LoadARandomSong();
    } else {
      _loadingStatus = LoadingStatus.InvalidSong;
      // Only the last failed song's asset status is recorded.
      _songStatus = songAssetsManager.CurrentStatus;
      _callBack(false, this);
    }
  }

  /// <summary>
  /// Load the assets of the given song
  /// </summary>
  /// <param name="song">Song to load</param>
  /// <param name="callBack">Called when the assets are loaded</param>
  public void SetupSong(Song song, SetupCompleteCallBack callBack) {
    // _isQuickPlay is left as it was, so the value copied into GameDataScript is whatever
    // IsQuickPlay was last set to.
    _callBack = callBack;
    _loadingStatus = LoadingStatus.GotSong;
    SongAssetManager songAssetsManager = new SongAssetManager();
    songAssetsManager.LoadAssets(song, SongAssetsLoadedCallBack);
  }

  private void SongAssetsLoadedCallBack(bool success, object result) {
    if (success) {
      // Kept for CompleteSong, which therefore needs a successful SetupSong before it is called.
      _songAssetManager = result as SongAssetManager;
      _loadingStatus = LoadingStatus.LoadedSongAssets;
    } else {
      _loadingStatus = LoadingStatus.InvalidSong;
      SongAssetManager songAssetsManager = result as SongAssetManager;
      _songStatus = songAssetsManager.CurrentStatus;
    }
    if (_callBack != null) {
      _callBack(success, this);
    }
    // Cleared so a later completion cannot call the same callback a second time.
    _callBack = null;
  }

  /// <summary>
  /// Unlike the quick-play path, this sets Ready without calling any callback.
  /// </summary>
  public void CompleteSong(Mode mode, Difficulty difficulty) {
    SongAssets songAssets;
    songAssets = _songAssetManager.GetSongAssets(mode, difficulty);
    SetupGameDataScript(songAssets);
    _loadingStatus = LoadingStatus.Ready;
  }

  private void SetupGameDataScript(SongAssets songAssets) {
    // Needs a GameDataScript in the scene, because the fields below are written to it directly.
    GameDataScript gameDataScript = (GameDataScript)UnityEngine.Object.FindObjectOfType(typeof(GameDataScript));
    gameDataScript.IsQuickPlay = IsQuickPlay;
    gameDataScript.songAssets = songAssets;

    // Stores the Difficulty enum's integer value, alongside its string form.
    gameDataScript.difficultyLevel = (int)songAssets.Difficulty;
    gameDataScript.difficulty = songAssets.DifficultyString;
    gameDataScript.songTitle = (string)songAssets.TargetSong[Song.TITLE];
    gameDataScript.artistName = (string)songAssets.TargetSong[Song.ARTIST];
    gameDataScript.albumName = (string)songAssets.TargetSong["album"];
    gameDataScript.isFeatureSong = songAssets.TargetSong.Featured;

    gameDataScript.songDataFileName = songAssets.GameDataFilePath;
    gameDataScript.oggFileName = songAssets.OggFilePath;
    gameDataScript.lowCurveFileName = songAssets.LowCurveFilePath;
    gameDataScript.highCurveFileName = songAssets.HighCurveFilePath;
    gameDataScript.volumeCurveFileName = songAssets.VolumeCurveFilePath;
    // Featured songs always count as long enough; other songs depend on PlatformController.
    gameDataScript.SongLongerThanThreshold = songAssets.TargetSong.Featured || PlatformController.SongAllowsExperience(songAssets.TargetSong);

    gameDataScript.TextMessages = Setting.TextMessages;
    gameDataScript.SoundEffects = Setting.SoundEffects;
    gameDataScript.FailureWarning = Setting.FailureWarning;
    gameDataScript.QuickPlayNoFail = Setting.QuickPlayNoFail;
    gameDataScript.SongDucking = Setting.SongDucking;

  }

  /// <summary>
  /// Both scores are reset to NO_SCORE_FOUND before the asynchronous lookups, so they keep that
  /// value unless a callback finds a score.
  /// </summary>
  public static void SetPreGameStats() {
    GameDataScript dataScript = (GameDataScript) UnityEngine.Object.FindObjectOfType(typeof(GameDataScript));
    dataScript.StartingExperiencePoints = PlatformController.CurrentExperience;
    dataScript.UserHighScore = GameDataScript.NO_SCORE_FOUND;
    dataScript.GlobalHighScore = GameDataScript.NO_SCORE_FOUND;
    if (dataScript.songAssets != null) {
      SongAssets songAssets = dataScript.songAssets;
      // The network lookup uses the song's network record id and the difficulty string.
      Networkgame.TopScore(songAssets.TargetSong.NetworkRecordId,
                           songAssets.DifficultyString,
                           Networkgame_TopScoreCallBack);
    } else {
      Util.Assert(true, "Song Assets should not be null when this method is called");
    }
  }

  /// <summary>
  /// In every row with an id, a row whose account_guid matches the current user sets UserHighScore,
  /// and GlobalHighScore keeps the largest score seen. If the user has several matching rows, the
  /// last one wins.
  /// </summary>
  public static void Networkgame_TopScoreCallBack(bool success, object result) {
    GameDataScript dataScript = (GameDataScript) UnityEngine.Object.FindObjectOfType(typeof(GameDataScript));

    if (success && result is ArrayList) {
      ArrayList topScoresList = result as ArrayList;

      foreach (Networkgame scoreRow in topScoresList) {
        if (scoreRow.HasId) {
          int score = System.Convert.ToInt32(scoreRow["score"]);
          if (User.CurrentUser.NetworkRecordId.Equals(scoreRow["account_guid"])) {
            dataScript.UserHighScore = score;
          }

          if (score > dataScript.GlobalHighScore) {
            dataScript.GlobalHighScore = score;
          }
        }
      }
    }

    // The local lookup also runs when the network call failed or returned something other than a
    // list.
    if (dataScript.UserHighScore == GameDataScript.NO_SCORE_FOUND) {
      Util.Debug_Log("Check for local user high score");
      SongAssets songAssets = dataScript.songAssets;
      Game.TopScore(songAssets.TargetGameDataFile.Id, Game_TopScoreCallBack);
    }
  }

  /// <summary>
  /// Only UserHighScore is updated here, from rows whose User_id matches the current user, with the
  /// last match winning. GlobalHighScore is left unchanged.
  /// </summary>
  public static void Game_TopScoreCallBack(bool success, object result) {
    if (success && result is ArrayList) {
      ArrayList topScoresList = result as ArrayList;
      GameDataScript dataScript = (GameDataScript) UnityEngine.Object.FindObjectOfType(typeof(GameDataScript));

      foreach (Game game in topScoresList) {
        int score = System.Convert.ToInt32(game["score"]);
        if (User.CurrentUser.Id.Equals(game["User_id"])) {
          dataScript.UserHighScore = score;
        }
      }
    }
  }
}
