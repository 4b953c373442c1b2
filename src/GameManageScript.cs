/*
 * Runs one play of a four-lane rhythm track as a state machine driven from Update. It loads note
 * events and loudness curves from files, shows song info, moves the track cameras, counts down,
 * then spawns note and sustain objects as a smoothed song clock passes each event time. The
 * parallel event arrays filled by loadGameData are read by Update, CreateLED and CreateSustain at
 * the index curNote. getSongPlaybackPosition both advances that clock and refreshes the curve
 * values through UpdateCurveData. Static per-color lists of live LEDs and sustains are refreshed
 * by tag and tell Update when play is over, after which a broadcast GameOver message records the
 * run's results in the shared game data object.
 */
using UnityEngine;
using System;
using System.IO;
using System.Threading;
using System.Xml;


/// <summary>
/// Awake and Start must run before the first useful Update: gameState stays NONE, which Update
/// ignores, until Start sets LOAD_GAMEDATA, and by then every looked-up script reference is set.
/// </summary>
public class GameManageScript : MonoBehaviour {

	private StatUpdateScript statUpdateScript;
	private AudioControl audioControl;

	/// <summary>
	/// Number of samples in each loudness curve. All three curve arrays take this length from the
	/// volume curve file.
	/// </summary>
	private int numCurve;
	/// <summary>
	/// Index of the curve sample last applied by UpdateCurveData. The next call compares against it
	/// to find samples skipped between frames.
	/// </summary>
	private int curIndexCurve;
	private float[] volumeCurveArray;
	private float[] highPowerArray;
	private float[] lowPowerArray;
	
	/// <summary>
	/// Current curve values, already scaled by the loudness normalization factor. They change only
	/// while the song audio is playing and getSongPlaybackPosition is called.
	/// </summary>
	public float curVolumeCurve;
	public float curLowPower;
	public float curHighPower;
	/// <summary>
	/// When true, Update returns at once and every state freezes, but OnGUI keeps drawing.
	/// </summary>
	public bool isPause;
	
	/// <summary>
	/// Every camera in this array is moved between the start and end transforms during TRANSITION
	/// and, in reverse, during GAME_OVER_TRANSITION.
	/// </summary>
	public Camera[] trackCamera;
	public Transform trackCameraStartPosition;
	public Transform trackCameraEndPosition;
	

	public GAME_STATE gameState = GAME_STATE.NONE;

	/// <summary>
	/// These fixed names are used only in the editor with TRACK_ONLY set, when LoadGameData copies
	/// them into the game data object.
	/// </summary>
	private string songAudioFile = "song.ogg";
	private string songGameData = "songData.xml";
	private string volumeCurveData = "volume.curve";
	private string lowPowerData = "low.curve";
	private string highPowerData = "high.curve";

	/// <summary>
	/// Times, bins, sustains and power flags are parallel arrays indexed by event. Their length
	/// comes from the eventTimes list, and the loop that fills them reads the same index from each
	/// of the other lists.
	/// </summary>
	private float[] eventTimesArray;
	private byte[] eventBinsArray;
	private float[] eventSustainsArray;
	private float[] eventPowerArray;
	private float[] eventBeatsArray;
	private float[] eventSongSectionsArray;
	/// <summary>
	/// Seconds covered by one curve sample. For example, a playback position of 1.237 s gives
	/// sample index floor(123.7) = 123.
	/// </summary>
	public float curveInterval = 0.01f;

	/// <summary>
	/// Any non-empty text makes OnGUI show the error window instead of every other screen. Load
	/// failures append to it, so several failures stack up.
	/// </summary>
	private string errorMessage = "";

	//track configuration
	private byte[] BitMask = new byte[] {(byte)1, (byte)2, (byte)4, (byte)8, (byte)16, (byte)32, (byte)64, (byte)128};
	public float curDistance;
	
	/// <summary>
	/// Divides trackTraversalDistance to give the travel time, and sets the playback speed of
	/// spawned line animations.
	/// </summary>
	private float TRACK_SPEED = 2.5f;
	private float REQUIRED_ACCURACY_TO_SCORE = 0.95f;
	/// <summary>
	/// Static so it survives scene reloads. In the editor, true means the fixed file names are used
	/// and finishing reloads the game level instead of the menu.
	/// </summary>
	public static bool TRACK_ONLY = true;
	
	private float trackLoudness; //peak track loudness
	
	/// <summary>
	/// One entry per note object, meaning per lit lane, not per event. Entries are indexed by
	/// curObjectIndex and hold NOTE_OBJECT_STATUS values as ints.
	/// </summary>
	public int[] spawnedNoteObjectStatus;
	
	/// <summary>
	/// One entry per note object. Each holds an EVENT_SCORE_STATUS value as an int and starts at
	/// PRE_TRIGGER when data loads.
	/// </summary>
	public int[] eventScoreStatusArray;
	
	/// <summary>
	/// Values are stored as ints in eventScoreStatusArray, so their declaration order fixes the
	/// stored numbers.
	/// </summary>
	public enum EVENT_SCORE_STATUS
	{
		PRE_TRIGGER,
		TRIGGER_MISSED_MAIN,
		TRIGGER_HIT_MAIN,
		TRIGGER_INACTIVE,
	}
	
	/// <summary>
	/// Per event, the count of lanes set among the four low bits of its bin, from 0 to 4. A count
	/// above 1 makes CreateLED add a chord line.
	/// </summary>
	public int[] chordStatusArray;

	
	public Material[] sustainParticle_normal;
	public Material[] sustainParticle_hit;
	
	//time
	private float appTrackedSongTime = 0.0F;
	/// <summary>
	/// The last position getSongPlaybackPosition returned while the song played. It keeps later
	/// results from moving backwards.
	/// </summary>
	private float lastQueriedSongPlaybackPosition;
	
	//Countdown
	private float countDownTimeStart;
	private int curCount;
	public Texture2D[] CountDownImage;
	
	//LED setups
	public GameObject[] LEDs_LowPoly;
	public GameObject[] LEDs_MedPoly;
	public GameObject[] LEDs;
	public GameObject[] LEDStartPositions;
	public GameObject[] LEDEndPositions;
	/// <summary>
	/// Track length the LEDs cover. Divided by TRACK_SPEED it gives the travel time; for example,
	/// 10 / 2.5 = 4 seconds.
	/// </summary>
	public float trackTraversalDistance;
	
	public GameObject[] Sustains;
	public GameObject[] SustainStartPositions;
	
	
	
	/// <summary>
	/// Static lists of live objects per color, rebuilt by tag search. They are refreshed after each
	/// spawn of that color and by the reload methods, which also clear the needToReload flags.
	/// </summary>
	public static GameObject[] activeRED_LEDs;
	public static GameObject[] activeBLUE_LEDs;
	public static GameObject[] activeGREEN_LEDs;
	public static GameObject[] activeYELLOW_LEDs;
	
	public static GameObject[] activeRED_Sustains;
	public static GameObject[] activeBLUE_Sustains;
	public static GameObject[] activeGREEN_Sustains;
	public static GameObject[] activeYELLOW_Sustains;
	
	public static string LED_RED_TAG = "LED_RED";
	public static string LED_BLUE_TAG = "LED_BLUE";
	public static string LED_GREEN_TAG = "LED_GREEN";
	public static string LED_YELLOW_TAG = "LED_YELLOW";
	
	public static string SUSTAIN_RED_TAG = "SUSTAIN_RED";
	public static string SUSTAIN_BLUE_TAG = "SUSTAIN_BLUE";
	public static string SUSTAIN_GREEN_TAG = "SUSTAIN_GREEN";
	public static string SUSTAIN_YELLOW_TAG = "SUSTAIN_YELLOW";
	
	public static bool needToReloadActiveLEDs = false;
	public static bool needToReloadActiveSustains = false;
	
	//Line
	public GameObject lineObj;
	
	//Animation
	private int currentBeat;
	private int currentSongSection;
	public VisTilingAnimScript[] tilingAnimationScript;
	
	
	
	
	/// <summary>
	/// Number of events, taken from the count of entries in the eventTimes list. Update spawns
	/// events until curNote reaches it.
	/// </summary>
	private int numOfNote; //will be set dynamically by game file reading
	public int curNote;	
	public int NumOfNote
	{
		get { return this.numOfNote; }
	}
	/// <summary>
	/// Total lit lanes across all events. For example, events with bins 1, 3 and 15 give 1 + 2 + 4
	/// = 7 note objects, and the per-object arrays and score arrays are sized by this count.
	/// </summary>
	private int numOfNoteObject;
	public int NumOfNoteObject
	{
		get{ return numOfNoteObject;}
	}
	/// <summary>
	/// Next free slot in the per-object arrays. It advances once per lane spawned, so the members
	/// of a chord take consecutive slots.
	/// </summary>
	private int curObjectIndex;
	
	/// <summary>
	/// Set in Start to the travel time. Because getSongPlaybackPosition adds it to the audio
	/// position, an event spawns when the audio reaches its time minus this value.
	/// </summary>
	public float timeForLEDtoTravelDownTrack; //will be set dynamically
	/// <summary>
	/// Counts down during PLAY_GAME before the song audio starts. While it is positive, the song
	/// clock runs from 0 up to the travel time.
	/// </summary>
	private float gameLeadInTime = 0;
	private float averageBits;
	
	private ScoreSystemScript scoreSystemScript;
	
	
	/// <summary>
	/// The GUI is laid out in a virtual space 800 units high and scaled to the real screen height.
	/// </summary>
	private float nativeVerticalResolution = 800;
	
	//game data
	private GameDataScript gameDataScript;
	
	//visualizer
	private VisualizerMasterScript visualizerMasterScript;
	
	//track movemenet
	private float startTrackMoveTime;
	
	//game data
	private bool isSuccessLoadGameData = false;
	/// <summary>
	/// Aborted in OnDisable if it is still running.
	/// </summary>
	private Thread loadDataThread;
	
	//GameOver
	private float GameOverInterval = 2.0f;
	/// <summary>
	/// Set to Time.time when play ends. It stays at -1 before then.
	/// </summary>
	private float startGameOverTime = -1.0f;
	
	public GameObject maskObject;
	
	
	public float distanceRate = 1f;
	
	//GUI for game over
	public GUISkin guiSkin;
	private Rect WindowRec;
	public Texture2D bgImage;
	public Texture2D buttonImage;
	public GUIStyle bigFontStyles;
	public GUIStyle smallFontStyles;
	
	public Mesh[] explodeMesh;
	public Mesh mixPowerMesh;
	public int numMixPowerNote = 0;

	private DesaturateScript desaturateScript;
	
	//hardware setting
	private int windowWidth = 800;
	private int windowHeight = 600;
	
	private QualitySettingScript qualitySettingScript;
	
	//test
	public bool logAllMaterialNames = true;
	
	//game control image
	public Texture2D[] noteTexture;
	public Texture2D controlWindow;
	public Texture2D songInfoWindow;
	public GUIStyle controlBigStyle;
	public GUIStyle controlSmallStyle;
	
	public bool isPlayingSong = false;
	
	/// <summary>
	/// Start points all six fields at one shared array from MixPowerControlScript. Each is indexed
	/// by the score system's mix power level, so the level must be inside that array's range.
	/// </summary>
	private Color[] mixMainColor;
	private Color[] mixSpecColor;
	private Color[] mixEmisColor;
	
	private Color[] mixLowMainColor;
	private Color[] mixLowSpecColor;
	private Color[] mixLowEmisColor;
	
	//camera position
	public Transform[] camerasPosition;
	
	/// <summary>
	/// Looks up the shared scripts once. If no GameDataScript exists yet, a global one is created
	/// and the search repeated, so the scene can also start on its own.
	/// </summary>
	private void Awake()
	{
		gameDataScript = (GameDataScript)FindObjectOfType(typeof(GameDataScript));
		
		if (!gameDataScript) {
			MainMenuManager.createGlobalObject();
			gameDataScript = (GameDataScript)FindObjectOfType (typeof(GameDataScript));
		}
		
		scoreSystemScript = (ScoreSystemScript)this.GetComponent(typeof(ScoreSystemScript));
		visualizerMasterScript = (VisualizerMasterScript)FindObjectOfType(typeof(VisualizerMasterScript));
		statUpdateScript = (StatUpdateScript)FindObjectOfType(typeof(StatUpdateScript));
		
		qualitySettingScript = (QualitySettingScript)FindObjectOfType(typeof(QualitySettingScript));
		
		if(Screen.fullScreen){
			Screen.showCursor = false;
		}
	}
	
	/// <summary>
	/// Runs after every Awake, so the scripts found here and in Awake are ready before the first
	/// Update acts on LOAD_GAMEDATA.
	/// </summary>
	void Start()
	{
		audioControl = (AudioControl)FindObjectOfType(typeof(AudioControl));
		desaturateScript = (DesaturateScript)FindObjectOfType(typeof(DesaturateScript));
		// All six color fields reference the same array, so the main, specular, emission and
		// low-poly tints use identical colors.
		mixMainColor = mixSpecColor = mixEmisColor = mixLowMainColor = mixLowSpecColor = mixLowEmisColor = ((MixPowerControlScript)FindObjectOfType(typeof(MixPowerControlScript))).mixPowerColor;
		// Lead-in and travel time both start equal. For example, a distance of 10 at speed 2.5
		// gives 4 seconds, so getSongPlaybackPosition returns 0 when play begins.
		gameLeadInTime = timeForLEDtoTravelDownTrack = trackTraversalDistance / TRACK_SPEED;
		// The actual load happens in the next Update, which also turns the mask on.
		gameState = GAME_STATE.LOAD_GAMEDATA;
	}
	
	/// <summary>
	/// Draws one screen per frame, checked in this order: the error window, then the song info and
	/// controls during SONG_INFO, then the current countdown image.
	/// </summary>
	void OnGUI()
	{
		GUI.skin = guiSkin;
		// Scales the 800-unit layout to the screen. For example, on a 1920x1080 screen the scale
		// is 1.35 and the virtual width is about 1422.2, so the window sits at x ≈ 311.1 and y =
		// 100.
		float scale = Screen.height / nativeVerticalResolution;
		float width = Screen.width / scale;
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1));
		WindowRec = new Rect((width - windowWidth) / 2, (nativeVerticalResolution - windowHeight) / 2, windowWidth, windowHeight);
		if(errorMessage != "")
		{
			GUI.DrawTexture(WindowRec, bgImage);
			GUI.Label(new Rect(WindowRec.x, WindowRec.y, windowWidth, windowHeight - buttonImage.height), errorMessage, bigFontStyles);
			// The only way out of the error screen: it marks the run as aborted before loading the
			// menu level.
			if(GUI.Button(new Rect(WindowRec.x + (windowWidth - buttonImage.width) / 2, WindowRec.yMax - buttonImage.height, buttonImage.width, buttonImage.height), StringAssets.GetString(StringAssets.STRING.MAIN_MENU)))
			{
				gameDataScript.gameResultState = GameDataScript.GAME_RESULT_STATE.ABORT;
				Application.LoadLevel(ConstValue.MENU_LEVEL);
			}
		}
		else if(gameState == GAME_STATE.SONG_INFO)
		{
			Rect infoRect = new Rect((width - songInfoWindow.width) / 2, WindowRec.y, songInfoWindow.width, songInfoWindow.height);
			GUI.DrawTexture(infoRect, songInfoWindow);
			GUI.Label(new Rect(infoRect.x, infoRect.y, infoRect.width, infoRect.height / 2), gameDataScript.songTitle, bigFontStyles);
			GUI.Label(new Rect(infoRect.x, infoRect.center.y, infoRect.width, infoRect.height / 2), gameDataScript.artistName, smallFontStyles);

			Rect controlRect = new Rect((width - controlWindow.width) / 2, infoRect.yMax, controlWindow.width, controlWindow.height);
			GUI.DrawTexture(controlRect, controlWindow);
			// The control panel is split into five equal lanes. The first four show a note image
			// and that lane's two mapped keys, at indexes i and i + 4, and the fifth holds the
			// space key label.
			float laneWidth = controlRect.width / 5;
			for(int i = 0; i < 4; ++i)
			{
				GUI.DrawTexture(new Rect(controlRect.x + laneWidth * i + (laneWidth - noteTexture[i].width) / 2, controlRect.y, noteTexture[i].width, noteTexture[i].height), noteTexture[i]);
				GUI.Label(new Rect(controlRect.x + laneWidth * i, controlRect.center.y, laneWidth, controlRect.height / 2), Setting.GetStringFromCode(Setting.MappedKeyCodes[i]) + " / " + Setting.GetStringFromCode(Setting.MappedKeyCodes[i + 4]), controlSmallStyle);
			}
			// The space hint appears only after a successful load, matching the condition Update
			// checks before leaving SONG_INFO.
			if(isSuccessLoadGameData)
				GUI.Label(new Rect(controlRect.x + laneWidth * 4, controlRect.y, laneWidth, controlRect.height), Setting.GetStringFromCode(KeyCode.Space), controlBigStyle);
		}
		else if(gameState == GAME_STATE.COUNTDOWN && curCount < CountDownImage.Length)
		{
			Texture2D image = CountDownImage[curCount];
			GUI.DrawTexture(new Rect((width - image.width) / 2, (nativeVerticalResolution - image.height) / 2, image.width, image.height), image);
		}
	}
	
	public float get_REQUIRED_ACCURACY_TO_SCORE()
	{
		return REQUIRED_ACCURACY_TO_SCORE;
	}
	
	public float get_TRACK_SPEED()
	{
		return TRACK_SPEED;
	}
	
	/// <summary>
	/// Rebuilds all four sustain lists from their tags and clears the reload flag.
	/// </summary>
	public void reloadActiveSustains()
	{
		activeRED_Sustains = GameObject.FindGameObjectsWithTag(SUSTAIN_RED_TAG);
		activeBLUE_Sustains = GameObject.FindGameObjectsWithTag(SUSTAIN_BLUE_TAG);
		activeGREEN_Sustains = GameObject.FindGameObjectsWithTag(SUSTAIN_GREEN_TAG);
		activeYELLOW_Sustains = GameObject.FindGameObjectsWithTag(SUSTAIN_YELLOW_TAG);
		needToReloadActiveSustains = false;
	}
	
	/// <summary>
	/// Rebuilds all four LED lists from their tags and clears the reload flag.
	/// </summary>
	public void reloadActiveLEDs()
	{
		activeRED_LEDs = GameObject.FindGameObjectsWithTag(LED_RED_TAG);
		activeBLUE_LEDs = GameObject.FindGameObjectsWithTag(LED_BLUE_TAG);
		activeGREEN_LEDs = GameObject.FindGameObjectsWithTag(LED_GREEN_TAG);
		activeYELLOW_LEDs = GameObject.FindGameObjectsWithTag(LED_YELLOW_TAG);
		needToReloadActiveLEDs = false;
	}
	
	//returns false when no note or sustain is left on the track
	private bool CheckAnyNoteSustain()
	{
		if(activeRED_Sustains.Length == 0 && activeBLUE_Sustains.Length == 0 && activeGREEN_Sustains.Length == 0 && activeYELLOW_Sustains.Length == 0
			&& activeRED_LEDs.Length == 0 && activeBLUE_LEDs.Length == 0 && activeGREEN_LEDs.Length == 0 && activeYELLOW_LEDs.Length == 0)
		{
			return false;
		}
		return true;
	}
	

	
	/// <summary>
	/// Returns the spawn clock: audio position plus travel time. During lead-in it is the travel
	/// time minus the remaining lead-in; for example, with a 4 s travel time and 3 s of lead-in
	/// left it returns 1. Once the song plays, the app clock and audio position are averaged and
	/// the travel time is added, and the result is never allowed to fall below the last one
	/// returned.
	/// </summary>
	public float getSongPlaybackPosition() {
		
    	float songPlaybackPosition = 0;
    	
		if (gameLeadInTime > 0) {
			songPlaybackPosition = timeForLEDtoTravelDownTrack - gameLeadInTime;
		  } else {
			  // While the song audio is not playing, the app clock is returned instead, without
			  // the travel offset and without updating the curves or the last returned value.
			  if (!audioControl.soundIsPlaying((int)AudioControl.SOUNDS.SOUND_SONG)) {
				  if (appTrackedSongTime < lastQueriedSongPlaybackPosition) {
					  // we've gone backwards in time, sync up so we read from now
					  appTrackedSongTime = lastQueriedSongPlaybackPosition;
				  }
				  return appTrackedSongTime;
			  }


			  float actualSongPlaybackPosition = audioControl.playbackPosition((int)AudioControl.SOUNDS.SOUND_SONG);
			
			  // The curves follow the raw audio position, so they match what is heard and not the
			  // spawn clock, which runs ahead of it.
			  UpdateCurveData(actualSongPlaybackPosition);
			  
			  // A gap of more than half a second snaps the app clock to the audio, for example
			  // after a stall. Smaller gaps are only averaged.
			  if (Mathf.Abs(appTrackedSongTime - actualSongPlaybackPosition) > .5) {
				  appTrackedSongTime = actualSongPlaybackPosition;
			  }


			  
			  // For example, an app clock of 10.2, audio at 10.0 and a 4 s travel time give 10.1 +
			  // 4 = 14.1.
			  songPlaybackPosition = Mathf.Lerp(appTrackedSongTime, actualSongPlaybackPosition, 0.5f);
			  songPlaybackPosition += timeForLEDtoTravelDownTrack;

			  if (songPlaybackPosition < lastQueriedSongPlaybackPosition) {
				  // don't let the song run backwards
				  songPlaybackPosition = lastQueriedSongPlaybackPosition;
			  }
			  lastQueriedSongPlaybackPosition = songPlaybackPosition;
		  }
		
		return songPlaybackPosition;
	}
	
	
	void OnDisable()
	{
		if (loadDataThread != null && loadDataThread.IsAlive) {
			loadDataThread.Abort();
		}
	}
	
	/// <summary>
	/// Each frame, at most one state handler runs.
	/// </summary>
	void Update () {
		
		if(isPause) {
			return;
		}
		switch(gameState)
		{
		case GAME_STATE.SONG_INFO:

			// Space does nothing after a failed load, so the game stays in SONG_INFO with the
			// error window showing.
			if(Input.GetKeyDown("space") && isSuccessLoadGameData)
			{
				//play intro animation;
				for(int i = 0; i < tilingAnimationScript.Length; ++i) {
					tilingAnimationScript[i].StartAnimation();
				}
				visualizerMasterScript.StartVisualizerChange();
				visualizerMasterScript.StartAnimation();
				maskObject.SetActiveRecursively(false);
				gameState = GAME_STATE.TRANSITION;
				startTrackMoveTime = Time.time;
				desaturateScript.SetBWCamera(true);
			}
			
			break;
			
		// Runs for a single frame. The load is synchronous, and the state moves to SONG_INFO
		// whether it succeeded or not; isSuccessLoadGameData gates everything after that.
		case GAME_STATE.LOAD_GAMEDATA:
            maskObject.SetActiveRecursively(true); // mask on
			qualitySettingScript.QualitySet();
			LoadGameData();
			gameState = GAME_STATE.SONG_INFO;
			break;
			
		case GAME_STATE.TRANSITION:
			// Elapsed seconds are used directly as the blend factor, so the camera move takes one
			// second. Vector3.Lerp clamps the factor at 1, which makes overshooting frames
			// harmless.
			float lerp = Time.time - startTrackMoveTime;
			for(int i = 0; i <  trackCamera.Length; ++i)
				trackCamera[i].transform.position = Vector3.Lerp(trackCameraStartPosition.position, trackCameraEndPosition.position, lerp);

			if(lerp > 1f)
			{				
				gameState = GAME_STATE.COUNTDOWN;
				countDownTimeStart = Time.time;
				curCount = 0;
			}
			break;
			
		case GAME_STATE.COUNTDOWN:
			// For example, 2.7 s after the start shows image 2. With three images the state
			// becomes PLAY_GAME once 3 s have passed.
			curCount = (int)(Time.time - countDownTimeStart);
			if(curCount >= CountDownImage.Length)
				gameState = GAME_STATE.PLAY_GAME;
			break;
			
		case GAME_STATE.GAME_OVER_TRANSITION:
			// The camera move plays in reverse over one second, and then a level is loaded: the
			// game level in the editor with TRACK_ONLY set, otherwise the menu.
			float recoverLerp = Time.time - startTrackMoveTime;
			for(int i = 0; i <  trackCamera.Length; ++i)
				trackCamera[i].transform.position = Vector3.Lerp(trackCameraEndPosition.position, trackCameraStartPosition.position, recoverLerp);

			if(recoverLerp > 1f)
			{
				gameState = GAME_STATE.NONE;
				if(Application.isEditor && TRACK_ONLY)
					FadeLevelScript.FadeAndLoadLevel(ConstValue.GAME_LEVEL, null);
				else
					FadeLevelScript.FadeAndLoadLevel(ConstValue.MENU_LEVEL, null);
			}
			break;
			
			
		case GAME_STATE.PLAY_GAME:
			
			// The app clock advances only after lead-in, and it is set back to 0 in the frame the
			// song starts.
			if(gameLeadInTime <= 0)
				appTrackedSongTime += Time.deltaTime;

			// At most one event is spawned per frame, because curNote advances once at most.
			// Events whose times have already passed are spawned on the following frames.
			if(curNote < numOfNote)
			{
				float curEventTime = eventTimesArray[curNote];
				if(gameLeadInTime > 0)
				{					
					gameLeadInTime -= Time.deltaTime;
					//set it to 0 when it drops below.
					if(gameLeadInTime <= 0) {
						gameLeadInTime = 0;
						isPlayingSong = true;
						audioControl.playSound((int)AudioControl.SOUNDS.SOUND_SONG);
						desaturateScript.SetBWCamera(false);
						appTrackedSongTime = 0;
						lastQueriedSongPlaybackPosition = 0; // so we don't trip the "song is going backwards" check
					}
				}
				
				
				float songPlaybackPosition = getSongPlaybackPosition();
				bool isMixPowerEvent;
	    		// CreateLED reads eventTimesArray and eventSustainsArray at curNote, so curNote
	    		// must not advance until every lane of this event is spawned.
	    		if (songPlaybackPosition >= curEventTime) {
					byte eventBin = eventBinsArray[curNote];
					
					//set wether is power mode or not
					if(eventPowerArray[curNote] == 1)
						isMixPowerEvent = true;
					else
						isMixPowerEvent = false;
					
	     			// Each set lane bit spawns one LED with its own object slot. For example, a
	     			// bin of 6 spawns blue and green at slots k and k + 1, and both get the chord
	     			// count 2.
	     			for (int n = 0; n < 4; n++) {
						if ((eventBin & BitMask[n]) != 0) {
							CreateLED(n, curObjectIndex, true, curObjectIndex, chordStatusArray[curNote], curNote, isMixPowerEvent);
		    				// A sustain is made only for a positive length other than the 10000
		    				// value.
		    				if(eventSustainsArray[curNote] > 0.0f && eventSustainsArray[curNote] != 10000f)
							{
								
								CreateSustain(n, curNote, curObjectIndex, isMixPowerEvent);
							}
							spawnedNoteObjectStatus[curObjectIndex] = (int)NOTE_OBJECT_STATUS.IN_PLAY;
							curObjectIndex++;
						}
					}
					curNote++;
	    		}
				
				//move to next section if time is determined by audio
				if(currentSongSection < eventSongSectionsArray.Length && audioControl.playbackPosition((int)AudioControl.SOUNDS.SOUND_SONG) >= eventSongSectionsArray[currentSongSection]) {
					currentSongSection += 1;
				}
			}
			else if(curNote >= numOfNote)
			{
				reloadActiveSustains();
				reloadActiveLEDs();
				
				if(!CheckAnyNoteSustain() || !audioControl.soundIsPlaying((int)AudioControl.SOUNDS.SOUND_SONG))
				{					
					gameState = GAME_STATE.GAME_OVER;
					
					startGameOverTime = Time.time;
					
				}
			}
			break;
		// Waits until the song stops or 2 seconds have passed. It then stops all audio and sends
		// GameOver(false) to every GameObject; this object's own GameOver moves the state on,
		// which stops the broadcast from repeating.
		case GAME_STATE.GAME_OVER:
			
			if(!audioControl.soundIsPlaying ((int)AudioControl.SOUNDS.SOUND_SONG) || Time.time - startGameOverTime > GameOverInterval)
			{
				audioControl.stopAllSounds();
				GameObject[] gameObjects = (GameObject[]) FindObjectsOfType(typeof(GameObject));
				foreach(GameObject gameObject in gameObjects)
				{
					gameObject.SendMessage("GameOver", false, SendMessageOptions.DontRequireReceiver);
				}
				
			}
			
			break;
		}
	}//Update
	
	
	//return true if no load problem, returns fals if there is some issue in file loading 
	private bool LoadGameData()
	{
		isSuccessLoadGameData = false;

        if(Application.isEditor && TRACK_ONLY)
		{
			Util.Debug_Log("TRACK ONLY");
			gameDataScript.songDataFileName = songGameData;
			gameDataScript.oggFileName = songAudioFile;
			gameDataScript.volumeCurveFileName = volumeCurveData;
			gameDataScript.highCurveFileName = highPowerData;
			gameDataScript.lowCurveFileName = lowPowerData;
		}
		
		if (gameDataScript) {
				if(!loadGameData(gameDataScript.songDataFileName, gameDataScript.oggFileName))
					return false;
				isSuccessLoadGameData = true;
		}
		return true;
	}//LoadGameData
	

	
	/// <summary>
	/// Parses the song XML, builds the per-event and per-object arrays, tells the score system the
	/// counts, loads the audio and then the curves. Each failure appends to errorMessage and
	/// returns false, which stops the later steps.
	/// </summary>
	private bool loadGameData(string gameDataFile, string songFile)
	{
		logAllMaterialNames = true;
		
		XmlDocument xmlDoc = new XmlDocument();
		// With no resolver, external resources referenced by the XML are not fetched while it
		// loads.
		xmlDoc.XmlResolver = null;
		
		//Load Song and game data
		int i = 0;
		int powerNoteCount = 0;
		string dataFile;
		WWW www;
		XmlNodeList eventTimes;
		XmlNodeList eventBins;
		XmlNodeList eventSustains;
		XmlNodeList eventPowers;
		XmlNodeList beats;
		XmlNodeList songSectionTimes;
		XmlNodeList loudness;
		string[] stimes;
		string[] sbins;
		string[] ssustains;
		string[] spowers;
		string[] sbeats;
		string[] ssongsectiontimes;
		System.Globalization.NumberFormatInfo provider;
		try
		{
			dataFile = "file://" + gameDataFile;
			
			www = new WWW(dataFile);
			Util.Always_Log (dataFile);
			xmlDoc.LoadXml(www.data);
			
			
			
			//LOAD GAME DATA	
			eventTimes = xmlDoc.GetElementsByTagName("eventTimes");
			eventBins = xmlDoc.GetElementsByTagName("eventBins");
			eventSustains = xmlDoc.GetElementsByTagName("eventSustains");
			eventPowers = xmlDoc.GetElementsByTagName("eventPowers");
			beats = xmlDoc.GetElementsByTagName("beats");
			songSectionTimes = xmlDoc.GetElementsByTagName("sectionTimes");
			loudness = xmlDoc.GetElementsByTagName("trackLoudness");

			
			
			Util.Always_Log (" eventTimes" + eventTimes.Count );
			Util.Always_Log (" eventBins" + eventBins.Count );
			Util.Always_Log (" eventSustains" + eventSustains.Count );
			
			
			// Only the first element of each tag is used. Entries are split on spaces and commas,
			// so a doubled separator yields an empty entry that fails conversion and takes the
			// error path.
			stimes = eventTimes[0].InnerText.Split( new char[] {' ', ','});
			sbins = eventBins[0].InnerText.Split( new char[] {' ', ','});
			ssustains = eventSustains[0].InnerText.Split( new char[] {' ', ','});
			spowers = eventPowers[0].InnerText.Split( new char[] {' ', ','});
			sbeats = beats[0].InnerText.Split( new char[] {' ', ','});
			ssongsectiontimes = songSectionTimes[0].InnerText.Split( new char[] {' ', ','});
			

			eventTimesArray = new float[ stimes.Length];
			eventBinsArray = new byte[ sbins.Length];
			eventSustainsArray = new float[ ssustains.Length];
			eventPowerArray = new float[ spowers.Length];
			eventBeatsArray = new float[ sbeats.Length];
			eventSongSectionsArray = new float[ ssongsectiontimes.Length];
			


			//this is to keep european commas from breaking everything
			provider = new System.Globalization.NumberFormatInfo();
			provider.NumberDecimalSeparator = ".";

			// trackLoudness must be set before LoadCurveValue runs, because it sets the curve
			// scaling factor.
			trackLoudness = Convert.ToSingle( loudness[0].InnerText, provider );
			
			Util.Always_Log (" eventTimesArray" + eventTimesArray.Length );
			Util.Always_Log (" eventBinsArray" + eventBinsArray.Length );
			Util.Always_Log (" eventSustainsArray" + eventSustainsArray.Length );
			Util.Always_Log (" eventPowerArray" + eventPowerArray.Length);
			Util.Always_Log (" eventBeatsArray" + eventBeatsArray.Length );
			Util.Always_Log (" eventSongSectionsArray" + eventSongSectionsArray.Length );
			// If any of the bin, sustain or power lists is shorter than the times list, the loop
			// below throws and the catch reports a song data failure.
			numOfNote = eventTimesArray.Length;
			chordStatusArray = new int[numOfNote];
			
			for(i = 0; i < numOfNote; ++i)
			{
				eventTimesArray[i] = Convert.ToSingle(stimes[i], provider);
				eventBinsArray[i] = Convert.ToByte(sbins[i], provider);
				
				eventSustainsArray[i] = Convert.ToSingle(ssustains[i], provider);
				eventPowerArray[i] = Convert.ToSingle(spowers[i], provider);
				//get total mix power 
				if(eventPowerArray[i] == 1)
				{
					powerNoteCount++;
				}
				
			}
		}catch(Exception e){
			Debug.Log(e);
			errorMessage += "Failed to load Song Data\n" + gameDataFile;
			return false;
		}
		
		//setting visualizer with the number from the song
		
		int visualizerInfoNumber = 0;


		// Builds a visualizer seed from the sum of character codes of the lowercased title and
		// artist. For example, title "ab" and artist "c" give 97 + 98 + 99 = 294, and an empty
		// field falls back to the text "UNKNOWN".
		string songTitle = "UNKNOWN";
		if(gameDataScript.songTitle != "")
			songTitle = gameDataScript.songTitle.ToLower();
		
		string songArtist = "UNKNOWN";
		if(gameDataScript.artistName != "")
			songArtist = gameDataScript.artistName.ToLower(); 
		
		for(int j = 0; j < songTitle.Length; ++j)
		{
			visualizerInfoNumber += (int) songTitle[j];
		}
		
		for(int j = 0; j < songArtist.Length; ++j)
		{
			visualizerInfoNumber += (int) songArtist[j];
		}
		
		// Passes the last event's time together with the seed.
		visualizerMasterScript.SetVisualizer(eventTimesArray[numOfNote - 1], visualizerInfoNumber);
		
		numOfNoteObject = 0;
		// Only the four low bits count toward note objects and chord size, so higher bits in a bin
		// spawn nothing.
		for(i = 0; i < numOfNote; ++i)
		{
			byte eventBin = eventBinsArray[i];
			
			byte[] chordBit = new byte[] {(byte)1, (byte)2, (byte)4, (byte)8, (byte)16, (byte)32, (byte)64, (byte)128};
			
			int chordCount = 0;
			for(int j = 0; j < 4; ++j)
			{
				if((eventBin & chordBit[j]) != 0) {
					numOfNoteObject++;
					chordCount++;
				}
			}
			
			chordStatusArray[i] = chordCount;
		}

		//arrays telling you how successfully you performed on 'n' note
		eventScoreStatusArray = new int[numOfNoteObject];
		spawnedNoteObjectStatus = new int[numOfNoteObject];
		
		for(i = 0; i < numOfNoteObject; ++i)
		{
			eventScoreStatusArray[i] = (int)EVENT_SCORE_STATUS.PRE_TRIGGER;
			spawnedNoteObjectStatus[i] = (int)NOTE_OBJECT_STATUS.NOT_IN_PLAY_YET;
		}

		scoreSystemScript.SetResultScoreArray(numOfNoteObject);
		//also send number of mix power notes
		scoreSystemScript.SetMixPowerValue (powerNoteCount);
		
		//load audio
		Util.Always_Log ("Audio File" + songFile);
		// Audio is loaded only after the event data parsed successfully.
		if(!audioControl.loadSongAudio(songFile))
		{
			errorMessage += "Failed to load Audio\n" + songFile;
			return false;
		}
		
		if(!LoadCurveValue())
		{
			errorMessage += "Failed to load Curve data";
			return false;
		}
		
		return true;
	}
	
	
	/// <summary>
	/// Converts the gap between the target level and the track's measured loudness from decibels to
	/// an amplitude factor, 10^(dB / 20). For example, a loudness of -16.46 gives a 6 dB gap and a
	/// factor of about 1.995.
	/// </summary>
	private float getCurveDataNormalizationFactor() {
		float targetLoudnessLevel = -10.46f; // full volume gets this, in decibels
		float dbNeededToScale = 	targetLoudnessLevel - trackLoudness;
		float factorToScaleVolumeDataBy = Mathf.Pow(10f, dbNeededToScale/20f);
		
		return factorToScaleVolumeDataBy;
	}
	

	
	/// <summary>
	/// Reads the volume, low and high curve files and multiplies every sample by the normalization
	/// factor. All three arrays take the volume file's length, so a shorter low or high file
	/// throws, and any error returns false. On success the current index and values are reset to
	/// zero.
	/// </summary>
	private bool LoadCurveValue()
	{
		try
		{
			WWW www = new WWW("file://" + gameDataScript.volumeCurveFileName);
			
			string[] tmp_volumeCurveArray = www.data.Split( new char[] {' ', ','});
			
			WWW lowCurveWWW = new WWW("file://" + gameDataScript.lowCurveFileName);
			string[] tmp_lowPowerArray = lowCurveWWW.data.Split( new char[] {' ', ','});
			WWW highCurveWWW = new WWW("file://" + gameDataScript.highCurveFileName);
			string[] tmp_highPowerArray = highCurveWWW.data.Split( new char[] {' ', ','});
			
			numCurve = tmp_volumeCurveArray.Length;
			
			volumeCurveArray = new float[numCurve];
			lowPowerArray = new float[numCurve];
			highPowerArray = new float[numCurve];
			
			float dataFixFactor = getCurveDataNormalizationFactor();
			
			System.Globalization.NumberFormatInfo provider = new System.Globalization.NumberFormatInfo();
			provider.NumberDecimalSeparator = ".";
			
			for(int i = 0; i < numCurve; ++i)
			{
				volumeCurveArray[i] = Convert.ToSingle(tmp_volumeCurveArray[i], provider) * dataFixFactor;
				lowPowerArray[i] = Convert.ToSingle(tmp_lowPowerArray[i], provider) * dataFixFactor;
				highPowerArray[i] = Convert.ToSingle(tmp_highPowerArray[i], provider) * dataFixFactor;
			}
			}catch(Exception e){
				Debug.Log(e);
			
			return false;
		}
		
		
		curIndexCurve = 0;
		curVolumeCurve = 0;
		curLowPower = 0;
		curHighPower = 0;
		
		return true;
	}
	
	/// <summary>
	/// Maps a playback position to a curve sample, clamped to the last sample, and publishes the
	/// three current values. A position that moves backwards or by at most one sample uses that
	/// sample directly.
	/// </summary>
	private void UpdateCurveData(float playbackPosition)
	{
		int index = (int)Mathf.Floor(playbackPosition/curveInterval);
		if (index > numCurve-1) {
		  index = numCurve-1;
		}
		
		// When a frame skips more than one sample, use the peak of the skipped samples so short
		// loud spikes are not lost between frames. The peak covers curIndexCurve+1 up to index.
		if(index > curIndexCurve + 1){
			float peakVolumeCurve = volumeCurveArray[curIndexCurve + 1];
			float peakLowPower = lowPowerArray[curIndexCurve + 1];
			float peakHighPower = highPowerArray[curIndexCurve + 1];
			
			for(int i = curIndexCurve + 2; i <= index; ++i)
	        {
				if(volumeCurveArray[i] > peakVolumeCurve)
					peakVolumeCurve = volumeCurveArray[i];
				
				if(lowPowerArray[i] > peakLowPower)
					peakLowPower = lowPowerArray[i];
				
				if(highPowerArray[i] > peakHighPower)
					peakHighPower = highPowerArray[i];
			}
			
			curVolumeCurve = peakVolumeCurve;
			curLowPower = peakLowPower;
			curHighPower = peakHighPower;
		}
		else{
			curVolumeCurve = volumeCurveArray[index];
			curLowPower = lowPowerArray[index];
			curHighPower = highPowerArray[index];
		}
		
		curIndexCurve = index;
	}
	
	/// <summary>
	/// Spawns a copy of the line template at the template's own pose and plays its idle animation
	/// at track speed.
	/// </summary>
	public void createLine()
	{

		GameObject newLine = (GameObject)Instantiate(lineObj, lineObj.transform.position, lineObj.transform.rotation);

		newLine.animation["idle"].speed = TRACK_SPEED;
		newLine.animation.Play("idle");
		
	}
	
	//create LED
	//colorLED 0 RED, 1 BLUE, 2 GREEN, 3 YELLOW
	public void CreateLED(int colorLED, int index, bool isMainNode, int parentID, int numChord, int chordIndex, bool mixPower)
	{
		GameObject obj;
		
		if(gameDataScript.mashQuality == GameDataScript.POLY.HIGH)
		{
			if(mixPower)
				obj = (GameObject)Instantiate(LEDs[colorLED + 4], LEDStartPositions[colorLED].transform.position, LEDStartPositions[colorLED].transform.rotation);
			else
				obj = (GameObject)Instantiate(LEDs[colorLED], LEDStartPositions[colorLED].transform.position, LEDStartPositions[colorLED].transform.rotation);
		}
		else if(gameDataScript.mashQuality == GameDataScript.POLY.MED)
		{
			if(mixPower)
				obj = (GameObject)Instantiate(LEDs_MedPoly[colorLED + 4], LEDStartPositions[colorLED].transform.position, LEDStartPositions[colorLED].transform.rotation);
			else
				obj = (GameObject)Instantiate(LEDs_MedPoly[colorLED], LEDStartPositions[colorLED].transform.position, LEDStartPositions[colorLED].transform.rotation);
		}
		else
		{
			if(mixPower)
				obj = (GameObject)Instantiate(LEDs_LowPoly[colorLED + 4], LEDStartPositions[colorLED].transform.position, LEDStartPositions[colorLED].transform.rotation);
			else
				obj = (GameObject)Instantiate(LEDs_LowPoly[colorLED], LEDStartPositions[colorLED].transform.position, LEDStartPositions[colorLED].transform.rotation);
		}
		obj.AddComponent(typeof(LEDScript));

		//set its material
		if(scoreSystemScript.mixPowerIsOn) {
			// renderer.material gives this object its own material instance, so tinting it leaves
			// the prefab's shared material unchanged.
			Material mateHigh = obj.transform.GetChild(0).renderer.material;
			mateHigh.SetColor("_Color", mixMainColor[scoreSystemScript.mixPowerLevel]);
			mateHigh.SetColor("_SpecColor", mixSpecColor[scoreSystemScript.mixPowerLevel]);
			mateHigh.SetColor("_Emission", mixEmisColor[scoreSystemScript.mixPowerLevel]);
			
			
			// Low-poly prefabs carry a second child with its own material, which gets the low-poly
			// tint as well.
			if(gameDataScript.mashQuality == GameDataScript.POLY.LOW)
			{
				Material mateLow = obj.transform.GetChild(1).renderer.material;
				mateLow.SetColor("_Color", mixLowMainColor[scoreSystemScript.mixPowerLevel]);
				mateLow.SetColor("_SpecColor", mixLowSpecColor[scoreSystemScript.mixPowerLevel]);
				mateLow.SetColor("_Emission", mixLowEmisColor[scoreSystemScript.mixPowerLevel]);
			}
		}
		
		
		switch(colorLED)
		{
		case 0:
			obj.tag = LED_RED_TAG;
			break;
		case 1:
			obj.tag = LED_BLUE_TAG;
			break;
		case 2:
			obj.tag = LED_GREEN_TAG;
			break;
		case 3:
			obj.tag = LED_YELLOW_TAG;
			break;
		}
		
		LEDScript ledScript = (LEDScript) obj.GetComponent(typeof(LEDScript));
		ledScript.isLive = true;
		
		//array index
		ledScript.index = index; 
		// The sustain length and target time come from the event at curNote, not from the index
		// arguments, so the call must happen while curNote still points at the event being
		// spawned.
		if(curNote < numOfNote)
			ledScript.sustainsTime = eventSustainsArray[curNote];
		else
			ledScript.sustainsTime = 0;

		ledScript.ledColor = colorLED;
		ledScript.startTime = Time.time;
		ledScript.parentObject = obj;
		ledScript.gameManageScript = this;
		ledScript.gameDataScript = gameDataScript;
		
		ledScript.parentID = parentID;
		ledScript.numChord = numChord;
		ledScript.chordIndex = chordIndex;
		ledScript.targetTime = eventTimesArray[curNote];
        ledScript.isMixPowerNote = mixPower;
		ledScript.startPosition = LEDStartPositions[colorLED].transform.position;
		ledScript.targetZonePosition = LEDEndPositions[colorLED].transform.position;
		
		// Low quality gets no explode mesh; medium and high use the first one.
		if(gameDataScript.mashQuality == GameDataScript.POLY.LOW)
		{
			ledScript.explodeMesh = null;
		}
		else
		{
			ledScript.explodeMesh = explodeMesh[0];
		}
		
		// The mesh filter comes from the same child the material tint uses: child 1 for low
		// quality, child 0 otherwise.
		if(gameDataScript.mashQuality == GameDataScript.POLY.LOW)
		{
			ledScript.filter = obj.transform.GetChild(1).GetComponent(typeof(MeshFilter)) as MeshFilter;
		}
		else//med/high
		{
			ledScript.filter = obj.transform.GetChild(0).GetComponent(typeof(MeshFilter)) as MeshFilter;
		}
		ledScript.scoreSystemScript = scoreSystemScript;
		// Every LED in a chord gets its own copy of the line object, so a three-lane chord creates
		// three lines.
		if(numChord > 1)
		{
			GameObject chordLine = (GameObject)Instantiate(lineObj, lineObj.transform.position, lineObj.transform.rotation);
			ledScript.lineObj = chordLine;
		}

		
		// The lists are rebuilt only after the tag is set, so the new LED is included in its
		// color's list.
		switch(colorLED)
		{
		case 0:
			activeRED_LEDs = GameObject.FindGameObjectsWithTag(LED_RED_TAG);
			break;
		case 1:
			activeBLUE_LEDs = GameObject.FindGameObjectsWithTag(LED_BLUE_TAG);
			break;
		case 2:
			activeGREEN_LEDs = GameObject.FindGameObjectsWithTag(LED_GREEN_TAG);
			break;
		case 3:
			activeYELLOW_LEDs = GameObject.FindGameObjectsWithTag(LED_YELLOW_TAG);
			break;
		}
	}
	
	//Sustains
	public void CreateSustain(int colorLED, int dataArrayIndex, int objectArrayIndex, bool isPower)
	{
		GameObject obj = (GameObject)Instantiate(Sustains[colorLED], SustainStartPositions[colorLED].transform.position, Sustains[colorLED].transform.rotation);
		SustainScript sustainScript = (SustainScript)obj.GetComponentInChildren(typeof(SustainScript));
		
		sustainScript.setSustainDuration(eventSustainsArray[dataArrayIndex]);
		// The sustain ends at the event time plus its length, in the same units as the event
		// times.
		sustainScript.setGlobalSongTimeWhereSustainEnds(eventTimesArray[dataArrayIndex] + eventSustainsArray[dataArrayIndex]);
		sustainScript.setDataArrayIndex(dataArrayIndex);
		sustainScript.setGameObjectArrayIndex(objectArrayIndex);
		sustainScript.gameManageScript = this;
		
		sustainScript.parentObject = obj;
		sustainScript.ledColor = colorLED;
		sustainScript.setActive(true);
		sustainScript.scoreSystemScript = scoreSystemScript;
		
		switch(colorLED)
		{
		case 0:
			obj.tag = SUSTAIN_RED_TAG;
			break;
		case 1:
			obj.tag = SUSTAIN_BLUE_TAG;
			break;
		case 2:
			obj.tag = SUSTAIN_GREEN_TAG;
			break;
		case 3:
			obj.tag = SUSTAIN_YELLOW_TAG;
			break;
		}
		
		Vector3 sustainScale = obj.transform.localScale;
		Vector3 sustainPosition = obj.transform.position;
		
		
		float newSustainScaleZ = this.trackTraversalDistance * eventSustainsArray[dataArrayIndex] / this.timeForLEDtoTravelDownTrack;
		
		
		obj.transform.localScale = new Vector3(sustainScale.x, sustainScale.y, newSustainScaleZ);
		//lengthening it from the tail, not from the head
		obj.transform.position = new Vector3(sustainPosition.x, sustainPosition.y, sustainPosition.z + (newSustainScaleZ -  sustainScale.z) / 2);

		
		sustainScript.startPosition = obj.transform.position;
		sustainScript.parentTargetZonePosition = LEDEndPositions[colorLED].transform.position;
		sustainScript.topLayer = obj.transform.GetChild(1).gameObject;
		sustainScript.bottomLayer = obj.transform.GetChild(0).gameObject;
		
		TextureAnimatorScript tmpTexture = (TextureAnimatorScript)sustainScript.topLayer.GetComponentInChildren(typeof(TextureAnimatorScript));
		tmpTexture.numVerticalTiles = newSustainScaleZ/sustainScale.z;
		tmpTexture = (TextureAnimatorScript)sustainScript.bottomLayer.GetComponentInChildren(typeof(TextureAnimatorScript));
		tmpTexture.numVerticalTiles = newSustainScaleZ/sustainScale.z;
		// The top layer starts hidden.
		sustainScript.topLayer.SetActiveRecursively(false);
		
		// The power type is set before the mix power tint, so a power sustain spawned while mix
		// power is on gets both.
		if(isPower){
			sustainScript.SetMixPowerType();
		}
		
		if(scoreSystemScript.mixPowerIsOn){
			sustainScript.TurnOnMixPower(scoreSystemScript.mixPowerLevel);
		}
		
		// The list is rebuilt after tagging so the new sustain is counted.
		switch(colorLED)
		{
		case 0:
			activeRED_Sustains = GameObject.FindGameObjectsWithTag(SUSTAIN_RED_TAG);
			break;
		case 1:
			activeBLUE_Sustains = GameObject.FindGameObjectsWithTag(SUSTAIN_BLUE_TAG);
			break;
		case 2:
			activeGREEN_Sustains = GameObject.FindGameObjectsWithTag(SUSTAIN_GREEN_TAG);
			break;
		case 3:
			activeYELLOW_Sustains = GameObject.FindGameObjectsWithTag(SUSTAIN_YELLOW_TAG);
			break;
		}
		
		logAllMaterialNames = true;
	}//CreateSustain
	
	
	public void HasLastNote()
	{
		
	}
	

	/// <summary>
	/// Reached by the broadcast from the GAME_OVER state, or by any other sender. A failed run
	/// records partial results and stats and loads a level at once. A finished run adds the
	/// accuracy bonus, stats, experience and achievements, and then starts the camera return.
	/// </summary>
	private void GameOver(bool failed) {
		
		for(int i = 0; i < tilingAnimationScript.Length; ++i)
			tilingAnimationScript[i].StopAnimation();
		
		audioControl.stopAllSounds();
		
		if(failed)
		{
			gameDataScript.score = scoreSystemScript.totalScore;
			gameDataScript.accuracy = scoreSystemScript.GetAccuracy();
			gameDataScript.performanceBonus = 0;
			gameDataScript.logestStreak = scoreSystemScript.longestStreak;
			// A failed run counts spawned events, not note objects, as its total.
			gameDataScript.totalNote = this.curNote;
			gameDataScript.hitNote = scoreSystemScript.hitNoteCount;
			gameDataScript.missedNote = scoreSystemScript.numMissingNote;
			gameDataScript.experienceGain = 0;
			gameDataScript.gameResultState = GameDataScript.GAME_RESULT_STATE.FAIL;
			
			statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.TOTAL_SONGS_FAILED, StatUpdateScript.ACTION.INCREMENT, 1, false);
			
			
			float songPlaybackPosition = getSongPlaybackPosition();
			// This uses the same clock as note spawning, not the raw audio position.
			if(songPlaybackPosition <= 25) {
				statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.TIMES_SONG_FAILED_WITHIN_25_SECS, StatUpdateScript.ACTION.INCREMENT, 1, false);
			}
			
			// The fraction of the song reached; for example, 190 s of a 200 s song is 0.95, which
			// counts as failing after 95 percent.
			float songPlaybackPos01 = songPlaybackPosition / audioControl.soundLength((int)AudioControl.SOUNDS.SOUND_SONG);
			if (songPlaybackPos01 >= .95f) {
				if(gameDataScript.difficultyLevel == 0) {
					statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.TIMES_FAILED_AFTER_95_PERCENT_EASY, StatUpdateScript.ACTION.INCREMENT, 1, false);
				} else if(gameDataScript.difficultyLevel == 1){
					statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.TIMES_FAILED_AFTER_95_PERCENT_MEDIUM, StatUpdateScript.ACTION.INCREMENT, 1, false);
				} else if(gameDataScript.difficultyLevel == 2){
					statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.TIMES_FAILED_AFTER_95_PERCENT_HARD, StatUpdateScript.ACTION.INCREMENT, 1, false);
				} else if(gameDataScript.difficultyLevel == 3){
					statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.TIMES_FAILED_AFTER_95_PERCENT_EXPERT, StatUpdateScript.ACTION.INCREMENT, 1, false);
				}	
			}			
			
			
			gameDataScript.experienceGain = 0;
			
			//Loading result view if it was failed!
			if(Application.isEditor && TRACK_ONLY)
				Application.LoadLevel(ConstValue.GAME_LEVEL);
			else {
				gameDataScript.currentLevelAfterCompletingSong = ThirdPartyCommunityDataInterfaceScript.getLevelBasedOnExpPoints(0);
				gameDataScript.currentLevelPercentAfterCompletingSong = ThirdPartyCommunityDataInterfaceScript.getNextLevelPercentage(gameDataScript.currentLevelAfterCompletingSong, 0);
				Application.LoadLevel(ConstValue.MENU_LEVEL);
			}
		}
		else
		{
			gameDataScript.score = scoreSystemScript.totalScore;
			gameDataScript.accuracy = scoreSystemScript.GetAccuracy();	
			//give some bonus
			int performanceBonus = 0;
			
			
			//85, 90, 95
			if(gameDataScript.accuracy >= 85 && gameDataScript.accuracy < 90)
			{
				 performanceBonus = (int)(gameDataScript.score * 0.05f);
			}
			else if(gameDataScript.accuracy >= 90 && gameDataScript.accuracy < 95)
			{
				performanceBonus = (int)(gameDataScript.score * 0.07f);
			}
			else if(gameDataScript.accuracy >= 95)
			{
				performanceBonus = (int)(gameDataScript.score * 0.1f);
			}
			
			gameDataScript.score += performanceBonus;
			
			gameDataScript.performanceBonus = performanceBonus;
			gameDataScript.logestStreak = scoreSystemScript.longestStreak;
			gameDataScript.totalNote = scoreSystemScript.numOfObjectNote; //Hit Note Count + Miss Note Count
			gameDataScript.hitNote = scoreSystemScript.hitNoteCount;
			gameDataScript.missedNote = scoreSystemScript.numOfObjectNote - scoreSystemScript.hitNoteCount;
			gameDataScript.experienceGain = 0;
			
			gameDataScript.gameResultState = GameDataScript.GAME_RESULT_STATE.SUCCESS;
			
			// This increases the points stat by the performance bonus only.
			statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.TOTAL_POINTS_EARNED, StatUpdateScript.ACTION.INCREMENT, gameDataScript.performanceBonus, false);

			// difficultyLevel indexes the experience tables directly, so it must lie within their
			// range. A featured song replaces this value below, and quick play or a short song
			// sets it to 0.
			int baseExperiencePointsEarned = ThirdPartyCommunityDataInterfaceScript.EXPERIENCE_POINTS_FOR_FINISHING_UPLOADED_SONG_IN_DIFFICULTY_LEVEL[gameDataScript.difficultyLevel];
			
			
			statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.TOTAL_SONGS_COMPLETED, StatUpdateScript.ACTION.INCREMENT, 1, false);
			if(gameDataScript.missedNote == 0) {
				statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.TOTAL_SONGS_COMPLETED_100_PERCENT, StatUpdateScript.ACTION.INCREMENT, 1, false);
			}

			if(gameDataScript.difficultyLevel == 0)
			{
				statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.SONGS_COMPLETED_EASY, StatUpdateScript.ACTION.INCREMENT, 1, false);
				if(gameDataScript.missedNote == 0) {
					statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.SONGS_COMPLETED_100_PERCENT_EASY, StatUpdateScript.ACTION.INCREMENT, 1, false);
				}
			}
			else if(gameDataScript.difficultyLevel == 1)
			{
				statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.SONGS_COMPLETED_MEDIUM, StatUpdateScript.ACTION.INCREMENT, 1, false);
				if(gameDataScript.missedNote == 0) {
					statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.SONGS_COMPLETED_100_PERCENT_MEDIUM, StatUpdateScript.ACTION.INCREMENT, 1, false);
				}
			} else if(gameDataScript.difficultyLevel == 2)
			{
				statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.SONGS_COMPLETED_HARD, StatUpdateScript.ACTION.INCREMENT, 1, false);
				if(gameDataScript.missedNote == 0) {
					statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.SONGS_COMPLETED_100_PERCENT_HARD, StatUpdateScript.ACTION.INCREMENT, 1, false);
				}
			} else if(gameDataScript.difficultyLevel == 3)
			{
				statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.SONGS_COMPLETED_EXPERT, StatUpdateScript.ACTION.INCREMENT, 1, false);
				if(gameDataScript.missedNote == 0) {
					statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.SONGS_COMPLETED_100_PERCENT_EXPERT, StatUpdateScript.ACTION.INCREMENT, 1, false);
				}
			}
			if(gameDataScript.isFeatureSong) {
				baseExperiencePointsEarned = ThirdPartyCommunityDataInterfaceScript.EXPERIENCE_POINTS_FOR_FINISHING_FEATURED_SONG_IN_DIFFICULTY_LEVEL[gameDataScript.difficultyLevel];
				   
				statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.TOTAL_FEATURED_SONGS_COMPLETED, StatUpdateScript.ACTION.INCREMENT, 1, false);

				if(gameDataScript.missedNote == 0) {
					if(gameDataScript.difficultyLevel == 0) {
						statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.FEATURED_SONGS_COMPLETED_100_PERCENT_EASY, StatUpdateScript.ACTION.INCREMENT, 1, false);
					} else if(gameDataScript.difficultyLevel == 1){
						statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.FEATURED_SONGS_COMPLETED_100_PERCENT_MEDIUM, StatUpdateScript.ACTION.INCREMENT, 1, false);
					} else if(gameDataScript.difficultyLevel == 2){
						statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.FEATURED_SONGS_COMPLETED_100_PERCENT_HARD, StatUpdateScript.ACTION.INCREMENT, 1, false);
					} else if(gameDataScript.difficultyLevel == 3){
						statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.FEATURED_SONGS_COMPLETED_100_PERCENT_EXPERT, StatUpdateScript.ACTION.INCREMENT, 1, false);
					}
				}
				
			}
			
			if(gameDataScript.IsQuickPlay) {
				statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.QUICKPLAY_SONGS_COMPLETED, StatUpdateScript.ACTION.INCREMENT, 1, false);
				baseExperiencePointsEarned = 0;
			}
			
			if(!gameDataScript.SongLongerThanThreshold) {
				baseExperiencePointsEarned = 0;
			}
				
			Util.Debug_Log ("updating exp points stat: " + baseExperiencePointsEarned);
			
			// This checks TRACK_ONLY without Application.isEditor, so while it is true no
			// experience is applied in any build.
			if(!TRACK_ONLY) {
				gameDataScript.experienceGain = baseExperiencePointsEarned;				
				
				gameDataScript.currentLevelAfterCompletingSong = ThirdPartyCommunityDataInterfaceScript.getLevelBasedOnExpPoints(baseExperiencePointsEarned);
				gameDataScript.currentLevelPercentAfterCompletingSong = ThirdPartyCommunityDataInterfaceScript.getNextLevelPercentage(gameDataScript.currentLevelAfterCompletingSong, baseExperiencePointsEarned);
				
				Util.Debug_Log("gameDataScript.currentLevelAfterCompletingSong: " + gameDataScript.currentLevelAfterCompletingSong);
				Util.Debug_Log("gameDataScript.currentLevelPercentAfterCompletingSong: " + gameDataScript.currentLevelPercentAfterCompletingSong);
				
				if(!gameDataScript.IsQuickPlay) {
					statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.EXPERIENCE_POINTS, StatUpdateScript.ACTION.INCREMENT, baseExperiencePointsEarned, true);
				}
				
			} else {
				Util.Debug_Log("------------- TRACK_ONLY: " + TRACK_ONLY);
			}
			
			// track achievements
			if (scoreSystemScript.achievementCriteriaMet(ThirdPartyCommunityDataInterfaceScript.ACHIEVEMENTS.EXPERT_BADASSERY)) {
				statUpdateScript.UnlockAchievement(ThirdPartyCommunityDataInterfaceScript.ACHIEVEMENTS.EXPERT_BADASSERY);
			}
			if (scoreSystemScript.achievementCriteriaMet(ThirdPartyCommunityDataInterfaceScript.ACHIEVEMENTS.CONTROL_SCHEME)) {
				statUpdateScript.UnlockAchievement(ThirdPartyCommunityDataInterfaceScript.ACHIEVEMENTS.CONTROL_SCHEME);
			}
			
			// For a finished run, the level load happens in Update once the camera return is
			// complete.
			gameState = GAME_STATE.GAME_OVER_TRANSITION;
			startTrackMoveTime = Time.time;
		}
		
	}//GameOver
	
	/// <summary>
	/// Sets the flag that Update checks before anything else.
	/// </summary>
	public void DidPause(bool pause)
	{
		isPause = pause;	
	}
	
	private void OnApplicationQuit()
	{
	}
	
	/// <summary>
	/// Freezes the state machine by setting the pause flag.
	/// </summary>
	private void ErrorOccured(string msg)
	{
		isPause = true;
	}
	
	
	/// <summary>
	/// Stored as plain enum values. Play flows LOAD_GAMEDATA, SONG_INFO, TRANSITION, COUNTDOWN,
	/// PLAY_GAME, GAME_OVER, GAME_OVER_TRANSITION and then NONE, which differs from the declaration
	/// order.
	/// </summary>
	public enum GAME_STATE
	{
		NONE,
		SONG_INFO,
		TRANSITION,
		COUNTDOWN,
		LOAD_GAMEDATA,
		PLAY_GAME,
		GAME_OVER,
		GAME_OVER_TRANSITION,
	};
	
	/// <summary>
	/// Stored as ints in spawnedNoteObjectStatus. Loading sets every slot to NOT_IN_PLAY_YET, and
	/// spawning sets IN_PLAY.
	/// </summary>
	public enum NOTE_OBJECT_STATUS
	{
		MISSED,
		HIT,
		SUSTAIN_CANCELLED,
		IN_PLAY,
		NOT_IN_PLAY_YET
	}
	
}
