/*
 * Runs the in-game pause menu and the countdown that follows it. Escape, or the menu's Play button
 * through isPressResume, toggles isPause in Update. Pausing calls SetPause, which sends DidPause
 * to every GameObject, freezes Time.timeScale and shows the mask. Resuming only restarts time and
 * starts a countdown: OnGUI draws one countdown image per second and calls SetPause(false) after
 * the last one, so other objects are told to unpause only then. The menu's exit path sets an abort
 * result and loads the menu level.
 */
using UnityEngine;

public class GamePauseScript : MonoBehaviour {
	
    int curIndex;
    public Texture2D[]	startNumImgs;
    GameManageScript	gameManageScript;
    GameDataScript		gameDataScript;
    bool				isPressExit;
    bool				isPressResume;
    bool				isError;
    public bool			isPause;
    public GameObject	maskObject;
    public GUISkin		guiSkin;
    /// <summary>
    /// -1 means no countdown is running. While the game is unpaused and this is -1, OnGUI draws
    /// nothing.
    /// </summary>
    float				startCountTime = -1;
    Rect				WindowRec;
    int					windowWidth = 500;
    int					windowHeight = 300;
    /// <summary>
    /// The virtual screen height that all GUI layout uses; OnGUI scales it to the real screen
    /// height.
    /// </summary>
    float				nativeVerticalResolution = 800.0f;
    public Texture2D	bgImage;
    public Texture2D	buttonImage;
    public Texture2D	headerImage;
    AudioControl		audioControl;
    int					scaledResolutionWidth;
    ScoreSystemScript	scoreSystemScript;
	
    void Start () {
        gameManageScript = (GameManageScript)FindObjectOfType(typeof(GameManageScript));
        gameDataScript = (GameDataScript)FindObjectOfType(typeof(GameDataScript));
        audioControl = (AudioControl)FindObjectOfType(typeof(AudioControl));
        scoreSystemScript = (ScoreSystemScript)FindObjectOfType(typeof(ScoreSystemScript));
        isPressExit = false;
    }
	
    void Update () {
        if(isError)
            return;
        // Pause input is handled only while a song is showing its info, counting down or playing.
        if( gameManageScript.gameState != GameManageScript.GAME_STATE.PLAY_GAME &&
            gameManageScript.gameState != GameManageScript.GAME_STATE.COUNTDOWN &&
            gameManageScript.gameState != GameManageScript.GAME_STATE.SONG_INFO )
            return;
		
        // In full screen the cursor is visible only while the game is paused.
        if( Screen.fullScreen)
            Screen.showCursor = isPause;
		
        // ESC key down
        if( Input.GetKeyDown(KeyCode.Escape) || isPressResume ) {
            isPressExit = false;
            isPressResume = false;
            isPause = !isPause;
            // Pausing during the COUNTDOWN state switches the state to PLAY_GAME.
            if( isPause && gameManageScript.gameState == GameManageScript.GAME_STATE.COUNTDOWN )
                gameManageScript.gameState = GameManageScript.GAME_STATE.PLAY_GAME;
            audioControl.PlayPauseSound();
            // On unpausing, time runs again at once, but DidPause(false) is sent only when OnGUI
            // finishes the countdown, so listeners stay paused through it.
            if( false == isPause) {
                startCountTime = Time.time;
                curIndex = 0;
                Time.timeScale = 1;
                if( gameManageScript.gameState != GameManageScript.GAME_STATE.SONG_INFO )
                    maskObject.SetActiveRecursively(false);
            }
            else {
                SetPause(isPause);
            }
        }
    }
	
    /// <summary>
    /// Restores normal time if the application quits while paused.
    /// </summary>
    void OnApplicationQuit () {
        Time.timeScale = 1;
    }
	
    void SetPause(bool pause) {
        // Every GameObject receives DidPause, so any component with that method, such as
        // KeyPressScript and LEDScript, sees the new state. Objects without the method are
        // skipped.
        GameObject[] objects = (GameObject[])FindObjectsOfType (typeof(GameObject));
        foreach(GameObject obj in objects)
        	obj.SendMessage("DidPause", pause, SendMessageOptions.DontRequireReceiver);
			
        if( pause) {
            // Clears any countdown still running, so OnGUI shows the menu instead.
            startCountTime = -1;
            Time.timeScale = 0;
            if( gameManageScript.gameState != GameManageScript.GAME_STATE.SONG_INFO )
                maskObject.SetActiveRecursively(true);
        }
        else {
            if( gameManageScript.gameState != GameManageScript.GAME_STATE.SONG_INFO)
                maskObject.SetActiveRecursively(false);
            Time.timeScale = 1;
        }
    }
	
    void ErrorOccured(string msg) {
        // Once set, isError is not cleared in this class, so Update ignores pause input from then
        // on.
        isError = true;
    }
	
    void OnApplicationPause(bool pause) {
        // When the application resumes during play, the game is forced into the pause menu.
        if( gameManageScript.gameState != GameManageScript.GAME_STATE.PLAY_GAME ) { return; }
			
        if (false == pause) {
            isPause = true;
            SetPause(true);
        }
    }
	
    void OnGUI () {
        if( !isPause && startCountTime == -1 )
            return;
        GUI.skin = guiSkin;
        GUI.depth = -200;
        // Example: a 1024×600 screen gives a scale of 0.75 and a virtual width of 1365, so layout
        // works in 1365×800 units.
        float scale = Screen.height / nativeVerticalResolution;
        scaledResolutionWidth = (int)(Screen.width / scale);
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1));
        if( !isPause ) {
            // Whole seconds since unpausing pick the image. With three images, the first shows
            // from 0 to 1 s, and at 3 s the index reaches Length and the game unpauses.
            curIndex = (int)(Time.time - startCountTime);
            if( curIndex >= startNumImgs.Length ) {
                startCountTime = -1;
                SetPause(false);
                return;
            }
            Texture2D img = startNumImgs[curIndex];
            GUI.DrawTexture(new Rect((scaledResolutionWidth - img.width) / 2, (nativeVerticalResolution - img.height) / 2, img.width, img.height), img);
            return;
        }
        WindowRec = new Rect((scaledResolutionWidth - windowWidth) / 2, (nativeVerticalResolution - windowHeight) / 2, windowWidth, windowHeight);
        GUI.DrawTexture(WindowRec, bgImage);
        // The buttons are centred at one quarter and three quarters of the window width, two
        // button heights above its bottom edge. With a width of 500 their centres sit 125 and 375
        // units from the window's left.
        Rect left = new Rect(WindowRec.x + windowWidth / 4 - buttonImage.width / 2, WindowRec.yMax - buttonImage.height * 2, buttonImage.width, buttonImage.height);
        Rect right = new Rect(left.x + windowWidth / 2, left.y, left.width, left.height);
        if( isPressExit ) {
            DrawTitle(StringAssets.GetString(StringAssets.STRING.CONFIRM_EXIT));
            if( GUI.Button(left, StringAssets.GetString(StringAssets.STRING.YES)) ) {
                // Time.timeScale is global, so it is set back to 1 before the menu level loads.
                Time.timeScale = 1;
                audioControl.stopAllSounds();
                gameDataScript.gameResultState = GameDataScript.GAME_RESULT_STATE.ABORT;
                Application.LoadLevel(ConstValue.MENU_LEVEL);
            }
            if( GUI.Button(right, StringAssets.GetString(StringAssets.STRING.NO)) )
                isPressExit = false;
        }
        else {
            if( GUI.Button(left, StringAssets.GetString(StringAssets.STRING.PLAY)) )
                isPressResume = true;
            if( GUI.Button(right, StringAssets.GetString(StringAssets.STRING.MAIN_MENU)) )
                isPressExit = true;
        }
    }
	
    void DrawTitle(string title) {
        int titleHeight = ConstValue.titleHeight;
        int titleOffsetY = ConstValue.titleOffsetY;
		
        // The 800-wide header is centred horizontally and placed so its bottom overlaps the
        // window's top by 30 units.
        Rect headerRect = new Rect( (scaledResolutionWidth - 800) / 2 , WindowRec.y - headerImage.height + 30, 800, headerImage.height);
        GUI.DrawTexture(headerRect, headerImage, ScaleMode.ScaleAndCrop);
		
        Rect titleRect = new Rect(headerRect.x, headerRect.y + titleOffsetY, headerRect.width, titleHeight);
        GUI.Label(titleRect,title);
    }
}
