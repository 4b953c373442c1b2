/*
 * Runs the main menu scene as a state machine over MENU_STATE. Awake makes sure the global object
 * with shared scripts and controllers exists and fills two tables indexed by state: which view
 * controller to show and which background to move to. SetState hides every view, then either
 * starts random quick play setup, leaves for the game scene, or starts a background transition;
 * Update waits interval seconds after the transition began before EnableScript shows the state's
 * view. Update also turns the first frame after controller startup into a platform check and
 * toggles a quit dialog on Escape.
 */
using System;
using UnityEngine;

public class MainMenuManager:MonoBehaviour{
    //*************************************

    public enum MENU_STATE{NONE=0, MAIN_MENU, QUICK_PLAY, PLAY, MYSTATS, MYACHIEVEMENTS, OPTIONS, HELP, MYSONGLIST, MYPROFILE, EXIT,  CHALLENGE, GAME_RESULT, CREDITS, NUM};	
    
    /// <summary>
    /// Indexed by (int)MENU_STATE; states not assigned, such as NONE and EXIT, keep 0, and PLAY and
    /// CHALLENGE hold BACKGROUND_ERROR_INDEX.
    /// </summary>
    private int[] BackgroundIndexTable;
	private Type[] ViewControllerTypeTable;
	
    /// <summary>
    /// BackgroundIndexTable entries index into this array, and the value found is what
    /// MenuBGControlScript.TransitionTo receives.
    /// </summary>
    public int[] backgoundIndex;
	
    /// <summary>
    /// Passed to the next view shown by ShowViewController, then cleared so it is delivered only
    /// once.
    /// </summary>
    private object stateMessage;
    private MENU_STATE curState;
	
	private GameDataScript gameDataScript;
    private MenuBGControlScript menuBGControlScript;
	private AudioManagerScript audioManagerScript;

    const int BACKGROUND_ERROR_INDEX=-1;
	
	private enum StartUpStatus{NONE, READY, COMPLETE};
	
	/// <summary>
	/// Static, so it keeps its value across scene loads: once COMPLETE, later menu loads skip the
	/// platform check.
	/// </summary>
	private static StartUpStatus startupStatus;
	
	private static bool exitAppDialogIsOpen;
	private float escapeKeyDownTime;

	private float interval=1f;
	/// <summary>
	/// -1 means no transition is pending; otherwise the Time.time at which the current background
	/// transition began.
	/// </summary>
	private float startTransitionTime=-1f;
	
    //*************************************
	public static string GLOBAL_OBJECT(){
		return "GlobalObject";
	}
	
    //*************************************
	
    public static void createGlobalObject(){
		createGlobalObject(new ViewController.ResultCallBack(ControllerManager_Added));
    }
	
	public static void createGlobalObject(ViewController.ResultCallBack callBack){
		// The ControllerManager component added here sets ControllerManager.Singleton, which the
		// last line of this method needs.
		GameObject globalObject = new GameObject(GLOBAL_OBJECT());
		
		globalObject.AddComponent("GameDataScript");
		globalObject.AddComponent("ControllerManager");
			
		globalObject.AddComponent("StatUpdateScript");
		
		// These controllers are built through ThreadController; callBack runs from
		// ControllerManager.Update once they are registered.
		Type[] types=new Type[]{typeof(PlatformController),
                                typeof(StartupController),
								typeof(SongLibraryController),
                                typeof(UserController)};
        
        ControllerManager.Singleton.AsynchAddControllers(types, callBack);
	}
		
	private static void ControllerManager_Added(){
		Util.Debug_Log("CallBack recieved");
	}
    //*************************************
	
    public static GameObject MainMenuGameObject{
        get{
            // Searches the loaded scene on every access and throws instead of returning null.
            MainMenuManager m = (MainMenuManager)GameObject.FindObjectOfType(typeof(MainMenuManager));
						
			if(m==null){
				throw new Exception("MainMenuManager not found");
			}
			
			return m.gameObject;
        }
    }
	
    //*************************************
    void Awake(){	
		GameManageScript.TRACK_ONLY=false;
		StringAssets.SetLanguage(StringAssets.LANGUAGE.EN);
		
		gameDataScript = (GameDataScript)GameObject.FindObjectOfType(typeof(GameDataScript));

		// With no GameDataScript yet, the global object is created and startup becomes READY only
		// when its controllers are registered; otherwise READY is set at once.
		if(!gameDataScript){
			createGlobalObject(new ViewController.ResultCallBack(createGlobalObject_ResultCallBack));
		
			// AddComponent runs synchronously, so this lookup finds the script just added.
			gameDataScript = (GameDataScript)GameObject.FindObjectOfType(typeof(GameDataScript));
		
			if(gameDataScript==null){
				throw new Exception("Game Data Script was not instantiated");
			}
		}else{
			createGlobalObject_ResultCallBack();
		}
			
		InitializeStateLookupTables();
    }
	
	private void createGlobalObject_ResultCallBack(){
		// Never steps back from COMPLETE, so the platform check in Update runs at most once.
		if(startupStatus != StartUpStatus.COMPLETE){
				startupStatus = StartUpStatus.READY;
			}
	}
    //*************************************
	
    // Use this for initialization
    void Start (){
        menuBGControlScript = (MenuBGControlScript)FindObjectOfType(typeof(MenuBGControlScript));
		
		audioManagerScript = (AudioManagerScript)GameObject.FindObjectOfType(typeof(AudioManagerScript));
		
		// Returning from an aborted game reopens the song list, a finished game shows its results,
		// and anything else opens the main menu.
		switch(gameDataScript.gameResultState){
			case(GameDataScript.GAME_RESULT_STATE.ABORT):
				this.SetState(MENU_STATE.MYSONGLIST);
				break;
			case(GameDataScript.GAME_RESULT_STATE.SUCCESS):
			case(GameDataScript.GAME_RESULT_STATE.FAIL):
				this.SetState(MENU_STATE.GAME_RESULT);
				break;
			default:
				this.SetState(MENU_STATE.MAIN_MENU);
				break;
		}		
    }
    
    //*************************************
	public static void ShowExitAppDialog(){
		// The static flag stops repeated calls from stacking a second dialog.
		if(!ExitAppDialogIsOpen){
			string popUpMessage=StringAssets.GetString(StringAssets.STRING.CONFIRM_EXIT);
			
			PopUpViewController.ShowDialog("",popUpMessage,DialogView.DIALOG_BUTTON.YES|DialogView.DIALOG_BUTTON.NO,new DialogView.DialogButtonPressCallBackDelegate(ExitAppCallBack),500,200);
			
			exitAppDialogIsOpen=true;
		}
	}
	
	public static bool ExitAppDialogIsOpen{
		get{
			return exitAppDialogIsOpen;
		}
	}
	
	public static void ExitAppCallBack(DialogView.DIALOG_BUTTON button){
		if(button==DialogView.DIALOG_BUTTON.YES){
			Application.Quit();
		}
		
		// Reset for either button, so both YES and NO close the dialog.
		exitAppDialogIsOpen=false;
		PopUpViewController.RemoveCurrentPopUp();
	}
    
	void Update(){
		if(Screen.fullScreen){
			Screen.showCursor=true;
		}
		
		// startup app complete go to ready state
		if(startupStatus == StartUpStatus.READY){
			startupStatus = StartUpStatus.COMPLETE;
			
			// check for a platform error
			if(!PlatformController.Singleton.PlatformDataAvailable){
				PopUpViewController.ShowMessage("",StringAssets.GetString(StringAssets.STRING.PLATFORM_UNAVAILABLE));
			}
	
		}

		// Acts on the frame Escape goes down, so a held key toggles the dialog once; presses less
		// than 0.25 s apart count once.
		if((Time.time-escapeKeyDownTime>.25) && Input.GetKeyDown("escape")){
			escapeKeyDownTime=Time.time;
			if(exitAppDialogIsOpen){
                exitAppDialogIsOpen = false;
            
                PopUpViewController.RemoveCurrentPopUp();
            }else{
                ShowExitAppDialog();
            }
		}
		
		// With interval 1, a transition started at t=10.0 shows its view on the first frame after
		// t=11.0.
		if(startTransitionTime !=-1 && (Time.time-startTransitionTime>interval)){
			startTransitionTime=-1f;
			EnableScript();
		}
	}
	
	bool CanSwayTrack(){
		// 1920x1080 gives about 1.78 and allows sway; 1280x1024 gives 1.25 and does not.
		float aspectRatio = (float)Screen.width/(float)Screen.height;
		return  aspectRatio>1.5f;
	}
	
	private void InitializeStateLookupTables(){
		// Sized by NUM so every state has a slot; unset slots stay null and show no view.
		ViewControllerTypeTable = new Type[(int)MENU_STATE.NUM];
		
		// set menu state script lookup
		ViewControllerTypeTable[(int)MENU_STATE.MAIN_MENU]=typeof(MainMenuViewController);
		ViewControllerTypeTable[(int)MENU_STATE.MYSTATS]=typeof(LeaderboardViewController);
		ViewControllerTypeTable[(int)MENU_STATE.MYACHIEVEMENTS]=typeof(AchievementsViewController);
		ViewControllerTypeTable[(int)MENU_STATE.OPTIONS]=typeof(OptionsViewController);
		ViewControllerTypeTable[(int)MENU_STATE.HELP]=typeof(HelpViewController);
		ViewControllerTypeTable[(int)MENU_STATE.CREDITS]=typeof(CreditsViewController);
		
		ViewControllerTypeTable[(int)MENU_STATE.MYSONGLIST]=typeof(PlayViewController);
		ViewControllerTypeTable[(int)MENU_STATE.QUICK_PLAY]=typeof(QuickPlayViewController);
		ViewControllerTypeTable[(int)MENU_STATE.MYPROFILE]=typeof(ProfileViewController);
		ViewControllerTypeTable[(int)MENU_STATE.GAME_RESULT]=typeof(GameResultViewController);
		ViewControllerTypeTable[(int)MENU_STATE.PLAY]=null;
		ViewControllerTypeTable[(int)MENU_STATE.CHALLENGE]=null;
		
		// set state to background index lookup
        BackgroundIndexTable = new int[(int)MENU_STATE.NUM];
        BackgroundIndexTable[(int)MENU_STATE.MAIN_MENU] = 0;
		BackgroundIndexTable[(int)MENU_STATE.MYSTATS] = 3;
		BackgroundIndexTable[(int)MENU_STATE.OPTIONS] = 5;
        BackgroundIndexTable[(int)MENU_STATE.HELP] = 6;
		BackgroundIndexTable[(int)MENU_STATE.CREDITS] = 6;
        BackgroundIndexTable[(int)MENU_STATE.MYSONGLIST] = 2;
		BackgroundIndexTable[(int)MENU_STATE.QUICK_PLAY] = 2;
		BackgroundIndexTable[(int)MENU_STATE.MYACHIEVEMENTS] = 4;
		BackgroundIndexTable[(int)MENU_STATE.MYPROFILE] = 3;
		BackgroundIndexTable[(int)MENU_STATE.GAME_RESULT] = 0;
		BackgroundIndexTable[(int)MENU_STATE.PLAY] = BACKGROUND_ERROR_INDEX;
		BackgroundIndexTable[(int)MENU_STATE.CHALLENGE] = BACKGROUND_ERROR_INDEX;
    }
    
    //*************************************
    
    public void SetState(MENU_STATE state){
        SetState(state, null);
    }
    
    public void SetState(MENU_STATE state, object message){
        stateMessage = message;
        ViewController.CurrentView=null;
		
        curState = state;
        
		Util.Debug_Log(curState.ToString());
        // Hides the previous state's view right away; the new one appears only after the
        // transition delay in Update.
        DisableAllScripts();
        
        // Random quick play skips the background and view here; the setup callback then moves to
        // PLAY or, after a dialog, to the song list.
        if (curState == MENU_STATE.QUICK_PLAY && Setting.QuickPlayRandom){
            GameSetupManager gameSetupManager= new GameSetupManager();
            gameSetupManager.SetupQuickPlay(new GameSetupManager.SetupCompleteCallBack(GameSetup_CompleteCallBack));
        }else if (curState == MENU_STATE.PLAY){
            LoadGame();
		} else if (BackgroundIndexTable[(int)curState] != BACKGROUND_ERROR_INDEX){
            TransitionBackground(BackgroundIndexTable[(int)curState]);
        } else {
            Util.Always_Log("Invalid state for Main Menu : " + curState.ToString());
        }
    }

    //*************************************
    
    private void LoadGame(){
        Util.Always_Log("***Loading pre game information, and transition level***");
		
        GameSetupManager.SetPreGameStats();

        // Written to gameDataScript before the level change so the game scenes can read it.
        gameDataScript.canTrackSway = CanSwayTrack();
	
        Application.LoadLevel(ConstValue.TRANSIT_LEVEL);
    }
    
    //*************************************
    
    private void TransitionBackground(int backgroundIndexIndex){
        // When the transition cannot start, startTransitionTime stays -1 and no view is shown for
        // this state.
        if (menuBGControlScript != null 
            && backgoundIndex !=null
            && backgroundIndexIndex >= 0 
            && backgroundIndexIndex < backgoundIndex.Length){
			startTransitionTime=Time.time;
            menuBGControlScript.TransitionTo(backgoundIndex[backgroundIndexIndex]);
        }
    }
    
    //*************************************
	private void EnableScript(){
		Util.Debug_Log(curState.ToString());
        // Hides again in case a view was shown between SetState and the end of the transition
        // delay.
        DisableAllScripts();
		
		// Result music is chosen here, after the transition, so it starts together with the
		// results view.
		if(curState == MENU_STATE.GAME_RESULT){
			if(gameDataScript.gameResultState==GameDataScript.GAME_RESULT_STATE.SUCCESS){
				audioManagerScript.PlayAudio(AudioManagerScript.SUCCESS_SONG, false);
			}else{
				audioManagerScript.PlayAudio(AudioManagerScript.FAILURE_SONG, false);
			}
		}
		
		// Null entries, such as PLAY, CHALLENGE, NONE and EXIT, show nothing.
		if(ViewControllerTypeTable!=null && ViewControllerTypeTable[(int)curState]!=null){
			ShowViewController(ViewControllerTypeTable[(int)curState]);		
		}
	}
    //*************************************
    
    private void DisableAllScripts(){
        if(ViewControllerTypeTable!=null){
            foreach (Type t in ViewControllerTypeTable) {
                if(t!=null){
                    HideViewController(t);
                }
            }
        }
    }

    //*************************************
	
	private void GameSetup_CompleteCallBack(bool success, object result){
		if(success){
			SetState(MENU_STATE.PLAY);
		}else{
			PopUpViewController.ShowDialog("",StringAssets.GetString(StringAssets.STRING.NEED_ONE_SONG), new DialogView.DialogButtonPressCallBackDelegate(QuickPlayUnavailableCallBack));
		}
	}
	
	private void QuickPlayUnavailableCallBack(DialogView.DIALOG_BUTTON button){
		PopUpViewController.RemoveCurrentPopUp();
		SetState(MENU_STATE.MYSONGLIST);
	}
    //*************************************
    
    public void BackPreState(){
        // From the main menu this does nothing, so the main view is not hidden and shown again.
        if (curState != MENU_STATE.MAIN_MENU){
            SetState(MENU_STATE.MAIN_MENU);
        }
    }
    
    //*************************************
    
	public static ViewController GetViewController(Type type){
		// IsSubclassOf is false for ViewController itself, so only derived types pass.
		if(!type.IsSubclassOf(typeof(ViewController))){
			throw new Exception("type is not a subclass of View Controller");
		}
		
		ViewController viewController=(ViewController)GameObject.FindObjectOfType(type);
		
		if(viewController==null){
			// A missing view is added to the MainMenuManager's object, and later lookups find and
			// reuse it.
			viewController=MainMenuGameObject.AddComponent(type) as ViewController;
		}

		return viewController;
	}
	
	
	private void HideViewController(Type type){
		if(!type.IsSubclassOf(typeof(ViewController))){
			throw new Exception("type is not a subclass of View Controller");
		}
		
		// Never creates a view; a type not yet in the scene is skipped.
		ViewController viewController=(ViewController)GameObject.FindObjectOfType(type);
		
		if(viewController!=null){
			viewController.Hide();
		}
	}
	
	private void ShowViewController(Type type){
		ViewController viewController=GetViewController(type);
		
		if(viewController!=null){
			// The message is set before Show so the view can use it as it appears, then cleared so
			// the next state starts with none.
			viewController.SetMessage(stateMessage);
			viewController.Show();
			stateMessage=null;
		}
	}


}
