/*
 * Drives the startup screen: Awake starts the shared controller setup, Start plays the movie on
 * this object's renderer, and OnGUI draws a loading animation or an Enter prompt above a warning
 * text. Status moves from LoadingApp to AppLoaded when the controller callback fires, to Ready
 * once MinimumScreenTime has also passed since Start, and to LoadingScene when Enter is held,
 * which begins loading nextScene asynchronously.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class StartupManager:MonoBehaviour{
    public GUIStyle warningStyle;
    public Texture2D pressEnterTexture;
    
    public MovieTexture loadMovie;
    
    public Texture2D[] LoadingPills;
    public bool isPlayingMovie=true;
    /// <summary>
    /// Seconds the screen stays up even if startup finishes earlier; a slower startup extends it.
    /// </summary>
    float MinimumScreenTime=5f;
    public string nextScene=ConstValue.MENU_LEVEL;
    private string SeizureWarning="";
    
    enum StartupStatus{None,LoadingApp,AppLoaded,Ready,LoadingScene};
    
    float StartTime;
    StartupStatus currentStatus;
    AsyncOperation operation;
    
    void Awake(){
        currentStatus=StartupStatus.LoadingApp;
        SeizureWarning = StringAssets.GetString(StringAssets.STRING.SEIZURE_WARNING);
        
        MainMenuManager.createGlobalObject(new ViewController.ResultCallBack(StartupComplete));
    }

    void Start(){
        StartTime=Time.time;
        renderer.material.SetTexture("_MainTex",loadMovie);
        
        PlayMovie();
    }
    
    void Update(){
            // Both conditions are needed: startup has finished and five seconds have passed since
            // Start.
            if(currentStatus==StartupStatus.AppLoaded && Time.time-StartTime>MinimumScreenTime){
                currentStatus=StartupStatus.Ready;
            }
            
            if(currentStatus==StartupStatus.Ready){
                 // GetKey stays true while the key is held; the status change keeps a second load
                 // from starting on the next frame.
                 if(Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter)){
                    operation = Application.LoadLevelAsync(nextScene);
                    currentStatus=StartupStatus.LoadingScene;
                 }
            }
    }
    
    public void PlayMovie(){
        isPlayingMovie=true;
        this.renderer.enabled=true;
        loadMovie.loop=false;
        // Stop rewinds the movie, so each call plays it from the beginning.
        loadMovie.Stop();
        loadMovie.Play();
    }

    void OnGUI(){
        switch(currentStatus){
            case(StartupStatus.None):
            case(StartupStatus.LoadingApp):
            case(StartupStatus.AppLoaded):
                DrawPills();
                break;
            case(StartupStatus.Ready):
                DrawReadyMessage();
                break;
        }        
        
        Rect textPosition=new Rect(0,Screen.height*.82f,Screen.width,Screen.height*.18f);
        GUI.Label(textPosition, SeizureWarning, warningStyle);
    }
    
    void DrawReadyMessage(){
        
        // Keeps the texture's aspect at half the screen height: a 400x200 texture on a 720-high
        // screen is drawn 720 wide.
        float pressEnterWidth = (pressEnterTexture.width*(Screen.height/2))/pressEnterTexture.height;
        
        Rect pressEnterPosition=new Rect((Screen.width-pressEnterWidth)/2,(Screen.height/2),pressEnterWidth,Screen.height/2);
        
        GUI.DrawTexture(pressEnterPosition,pressEnterTexture);        
    }
    
    void DrawPills(){
        // For a 20x40 pill on a 1280x720 screen: scale 36/40 = 0.9, spacing 3.6, step 21.6, so
        // floor(1280/21.6) = 59 pills.
        float pillScale=(Screen.height*.05f)/LoadingPills[0].height;
        float pillSpacing=pillScale*LoadingPills[0].width*.2f;
        float pillWidth = LoadingPills[0].width*pillScale+pillSpacing;
        int numberOfPills= (int)Mathf.Floor(Screen.width/pillWidth);
        float animationInterval=3.0f;
        // Centers the row: the total width of all steps minus one trailing gap is taken from the
        // screen width and halved.
        float pillStartX=(Screen.width-numberOfPills*pillWidth+pillSpacing)/2;
        
        Rect pillPosition=new Rect(0,Screen.height-LoadingPills[0].height*pillScale*1.5f,LoadingPills[0].width*pillScale,LoadingPills[0].height*pillScale);
        
        // Sweeps across all pills every 3 seconds: at t=4.5 with 59 pills, 59*1.5/3 = 29.5 gives
        // pill 29.
        int currentPill = (int)Mathf.Floor(numberOfPills*(Time.time%animationInterval)/animationInterval);
        
        // Wraps to the last pill so the three-pill trail continues past index 0.
        int lastPill = currentPill!=0 ? currentPill-1 : numberOfPills-1;
        int deadPill = lastPill!=0 ? lastPill-1 : numberOfPills-1;
        
        
        for(int i=0;i<numberOfPills;i++){
            // Current, previous and the one before get textures 3, 2 and 1, so LoadingPills needs
            // at least four entries.
            int textureIndex = currentPill==i ? 3 : lastPill==i ? 2 : deadPill==i ? 1 : 0;

            pillPosition.x=pillStartX+i*(pillSpacing+LoadingPills[0].width*pillScale);
            
            GUI.DrawTexture(pillPosition, LoadingPills[textureIndex]);
        }
    }
    
    void StartupComplete(){
            currentStatus=StartupStatus.AppLoaded;
    }
}
