/*
 * Drives a heads-up display of two chip rows, their meters and gleam sprites, plus a score box,
 * high score and message line. Sprites animate by moving texture offsets on the materials of
 * existing renderers. The score box and text are drawn with immediate-mode GUI. OnGUI reads
 * ScoreSystemScript each frame, draws from it, and starts a gleam-and-drain sequence when a flag
 * or counter trips. Update then counts that sequence down: it advances gleam frames, drains the
 * meter, tops up mix power and spawns particles when a hub gleam ends. SetMessage switches the
 * message line, and a STREAK message falls back after two seconds.
 */
using UnityEngine;

public class HUDDrawScript : MonoBehaviour {
 
    /// <summary>
    /// OnGUI's switch handles only DEFAULT and STREAK, so MIXPOWER shows the string that was
    /// assigned to currentMessage just before the switch.
    /// </summary>
    public enum MESSAGE_TYPE
    {
        DEFAULT,
        MIXPOWER,
        STREAK,
    }

    //===================[MULTIPLIYER CHIP]=============================
    public Renderer[] multiplayerChips;
    /// <summary>
    /// Index 10 is the hub position used by CreateMultiHUDParticle, so at least 11 transforms are
    /// needed.
    /// </summary>
    public Transform[] multiChipsPos;
    public Renderer multiplayerNumber;
    public Renderer mulitBaseGleam;
    public Renderer mulitBaseMeter;
    public Renderer mulitHubGleam;
    public GameObject multiChipEmitter;
    public GameObject multiHudEmitter;

    /// <summary>
    /// True while the meter follows the streak. While false, the meter shows dropMultiMeterValue
    /// and the multiplier number shows one frame lower.
    /// </summary>
    private bool fillMultiMeter=true;
    /// <summary>
    /// OnGUI sets this to 10 when a gleam starts. Update lowers it by one after each
    /// dropAnimInterval, so the drain lasts roughly 10 × 0.5 = 5 seconds.
    /// </summary>
    private int dropMultiMeterValue;    
    private float startMulitDropTime;
    /// <summary>
    /// Both the multiplier meter and the mix-power meter drain at this interval.
    /// </summary>
    private float dropAnimInterval = 0.5f;

    private int curMultiplyValue;

    
    //Base Gleam Animation ------ draw sprite sheet.
    private int curNumMultiBaseGleam;
    /// <summary>
    /// The sheet is drawn as 2×2, so frames 0–3 show and the gleam is hidden once the counter
    /// reaches 4.
    /// </summary>
    private int maxNumMultiBaseGleam = 4;   // in the sprite sheet.
    
    
        //Hub Gleam Animation
    private int curNumMultiHubGleam;
    private int maxNumMultiHubGleam = 4;   // in the sprite sheet.
    
    //=================================================================
    
    
    //===================[MIX POWER HEALTH CHIP]=======================
    public Renderer[] HealthChips;
    public Transform[] HealthChipsPos;
    public GameObject mixPowerChipEmitter;
    public GameObject mixPowerHubEmitter;

    public Renderer HealthPieChart; //pie chart bg, timer 
    public Renderer HealthMeter;    // mixpower meter
    public Texture2D[] helthPieImages; //pieBG , 
    public Texture2D[] userScoreBoxBGImages; // BG for score , BG for hi score
    public Texture2D[] scoreStateImages; // overed, soon
    public Renderer healthBaseGleam;
    public Renderer healthHubGleam;

    
    /// <summary>
    /// This starting value is overwritten with Time.time whenever a health gleam starts.
    /// </summary>
    public float startHealthBaseAnimTime = 2.0f;



    private int dropHealthMeterValue;    
    private float startHealthDropTime;
    private bool fillHealthMeter = true;
    /// <summary>
    /// Frame timer for the health hub gleam. Update resets it when the drain ends, so the hub gleam
    /// starts a full interval from then.
    /// </summary>
    private float startHealthAnimTime;
    /// <summary>
    /// Both multiplier gleams read and reset this one timer, so in a frame where both run only the
    /// first check that passes advances its frame.
    /// </summary>
    private float startAnimTime;
    /// <summary>
    /// A frame advances only after more than 0.04 s, so four frames take a little over 0.16 s and
    /// depend on frame rate.
    /// </summary>
    private float intervalAnimation = 0.04f;
    
    public int curNumHealthBaseGleam ;   
    private int maxNumHealthBaseGleam = 4;//in the sprite sheet.
    
    private int curNumHealthHubGleam;    
    private int maxNumHealthHubGleam = 4;   // in the sprite sheet.
    

    
    /// <summary>
    /// Alpha that DrawChip gives to unlit chips.
    /// </summary>
    private float alphaValueForTurnOff = 0.2f;

    /// <summary>
    /// Not assigned in this class, so it keeps the default Color (all components zero). DrawChip
    /// uses it as the emission of unlit chips.
    /// </summary>
    Color offColor;
    /// <summary>
    /// Captured in Start from chip 0 before any DrawChip call, so it holds the lit emission colour
    /// from the material.
    /// </summary>
    Color multiChipColor;
    Color mixPowerChipColor;

    public Camera TrackCamera;
    private ScoreSystemScript scoreSystemScript;   
    private GameManageScript gameManageScript;

    /// <summary>
    /// Virtual screen height the GUI is laid out in. OnGUI scales by Screen.height / this value: a
    /// 720-pixel screen gives 720/1080 ≈ 0.667. Once set to 1050 it stays 1050.
    /// </summary>
    private float nativeVerticalResolution = 1080;  //in the landscape


    public GUIStyle scoreNumberStyle;
    public GUIStyle userNameStyle;
    public GUIStyle messageStyle;

    private Color userScoreColor = Color.white;
    private Color opponentScoreColor = Color.gray;

  
    /// <summary>
    /// Grid size passed to DrawSpriteTexture for the pie chart, so it must match the pie texture's
    /// frame layout.
    /// </summary>
    public int pieAnimRowNum; 
    public int pieAnimColumeNum;
    
    public int timerAnimRowNum;
    public int timerAnimColumeNum;
    
    /// <summary>
    /// Messages longer than this many characters make Update advance curIndexString.
    /// </summary>
    private int maxTextInMessageBox=28;
    private string currentMessage;
    private float curIndexString;
    /// <summary>
    /// Characters per second. For a 30-character message the reset point is 30 − 28 + 3 = 5, so the
    /// index wraps to zero after about half a second.
    /// </summary>
    private float scrollspeed = 10;
    
    private float startShowMessageTime;

    private int streakNumber;
    private string userName;
    public Texture2D userIcon;

    /// <summary>
    /// Update and OnGUI compare this against STREAK and switch on it. SetMessage is the only place
    /// that sets it from outside.
    /// </summary>
    private MESSAGE_TYPE messageType;
    private MESSAGE_TYPE preMessageType;

    GameDataScript gameDataScript;

    /// <summary>
    /// Any value other than 1 makes OnGUI rewrite GUI.color's alpha, which fades every GUI element
    /// drawn afterwards.
    /// </summary>
    public float alpha=1.0f;   //For match-to-track min

    AudioControl audioControl;
    PlatformController pc;
    
           
    /// <summary>
    /// Unity's Renderer.material gives each renderer its own material instance, and such instances
    /// must be destroyed explicitly. This releases every instance the HUD touched.
    /// </summary>
    void OnApplicationQuit()
    {

        for(int i=0; i<multiplayerChips.Length; i++)
        {
            if (multiplayerChips [i].material)
                Destroy (multiplayerChips [i].material);
        }

        if (multiplayerNumber.material)
            Destroy (multiplayerNumber.material);

        if (mulitBaseGleam.material)      
            Destroy (mulitBaseGleam.material);

        if (mulitBaseMeter.material)        
            Destroy (mulitBaseMeter.material);

        if (mulitHubGleam.material)        
            Destroy (mulitHubGleam.material);
        
        for(int i=0; i<HealthChips.Length; i++)
        {
            if (HealthChips [i].material)
                Destroy (HealthChips [i].material);
        }

        if (HealthPieChart.material)
            Destroy (HealthPieChart.material);

        if (HealthMeter.material)
            Destroy (HealthMeter.material);

        if (healthBaseGleam.material)
            Destroy (healthBaseGleam.material);

        if (healthHubGleam.material)
            Destroy (healthHubGleam.material);
    }
    
    
    
    // Use this for initialization
    void Start () {
    
        // Update and OnGUI dereference these results without null checks, so each component must
        // exist in the scene.
        scoreSystemScript = (ScoreSystemScript)GameObject.FindObjectOfType(typeof(ScoreSystemScript));
        gameManageScript = (GameManageScript)GameObject.FindObjectOfType(typeof(GameManageScript));
        audioControl = (AudioControl)GameObject.FindObjectOfType(typeof(AudioControl));
       
        // The enabled flag of each gleam renderer also serves as its "animation running" state,
        // read by Update and OnGUI.
        mulitBaseGleam.enabled = false;
        mulitHubGleam.enabled = false;
        healthBaseGleam.enabled = false;
        healthHubGleam.enabled = false;
        
        multiChipColor = multiplayerChips[0].material.GetColor("_Emission");
        mixPowerChipColor = HealthChips[0].material.GetColor("_Emission");
        
        
        // Creates a GameDataScript when none exists, so OnGUI always has one to read.
        gameDataScript = (GameDataScript)GameObject.FindObjectOfType(typeof(GameDataScript));
        if(!gameDataScript) {
            GameObject globalObject = new GameObject("GlobalObject");
            gameDataScript = (GameDataScript)globalObject.AddComponent(typeof(GameDataScript));
        }
        
        // The user name is read once here. The icon is read from the controller on every OnGUI.
        pc = (PlatformController)ControllerManager.Singleton.GetController(typeof(PlatformController));
        
        userName = pc.PlatformUserName;
    }
    
    // Update is called once per frame
    void Update () {




        // Moves the base gleam one frame per interval and hides it after its last frame. Drawing
        // happens in OnGUI at curNumMultiBaseGleam.
        if (mulitBaseGleam.enabled)
        {
            if ((Time.time - startAnimTime) > intervalAnimation)
            {
                startAnimTime = Time.time;
                curNumMultiBaseGleam++;
            }
            if (curNumMultiBaseGleam >= maxNumMultiBaseGleam)
            {
                mulitBaseGleam.enabled = false;
                
            }
        }
        if (mulitHubGleam.enabled)
        {
            if ((Time.time - startAnimTime) > intervalAnimation)
            {
                startAnimTime = Time.time;
                curNumMultiHubGleam++;
            }
            // When the hub gleam finishes, a particle is spawned at the hub position.
            if (curNumMultiHubGleam >= maxNumMultiHubGleam)
            {
                mulitHubGleam.enabled = false;
                CreateMultiHUDParticle();
                
            }
        }
        
        //meter action
        if (fillMultiMeter == false)
        {
            if ((Time.time - startMulitDropTime) > dropAnimInterval)
            {
                startMulitDropTime = Time.time;
                dropMultiMeterValue--;
                if (dropMultiMeterValue <= 0)
                {
                    fillMultiMeter = true;
                    mulitHubGleam.enabled =true;
                }
            }
        }
        
        
        // Uses its own timer, unlike the multiplier gleams, which share startAnimTime.
        if (healthBaseGleam.enabled)
        {
            if ((Time.time - startHealthBaseAnimTime) > intervalAnimation)         
            {
                startHealthBaseAnimTime = Time.time;
                curNumHealthBaseGleam++;
            }
            if (curNumHealthBaseGleam >= maxNumHealthBaseGleam)         
            {
                healthBaseGleam.enabled = false;

            }
        }

        if (fillHealthMeter == false)
        {
            if ((Time.time - startHealthDropTime) > dropAnimInterval)
            {
                startHealthDropTime = Time.time;
                dropHealthMeterValue--;
                
                // When the drain ends, one decreaseMixPowerUnit is added, up to four units. For
                // example, with unit 25, a value of 50 becomes 75 and plays a sound; a value of
                // 100 is set to 100 with no sound.
                if (dropHealthMeterValue <= 0)
                {
                    fillHealthMeter = true;
                    healthHubGleam.enabled = true;
                    
                    if( scoreSystemScript.curMixPowerUnit < scoreSystemScript.decreaseMixPowerUnit*4)
                    {
                        scoreSystemScript.curMixPowerUnit += scoreSystemScript.decreaseMixPowerUnit;
                        audioControl.playSound( (int)AudioControl.SOUNDS.SOUND_ONEPIE);
                    }
                    else
                    {
                        scoreSystemScript.curMixPowerUnit = scoreSystemScript.decreaseMixPowerUnit*4;
                    }

                    // Restarts the hub gleam from frame 0 with a fresh timer.
                    startHealthAnimTime = Time.time;
                    curNumHealthHubGleam = 0;
                    
                }
            }
        }
        
        if (healthHubGleam.enabled)
        {
            if ((Time.time - startHealthAnimTime) > intervalAnimation)
            {
                startHealthAnimTime = Time.time;
                curNumHealthHubGleam++;
            }
            if (curNumHealthHubGleam >= maxNumHealthHubGleam)
            {
                healthHubGleam.enabled = false;
                CreateMixHubParticle();
            }
        }
        
        // A STREAK message shows for two seconds and then reverts to the type SetMessage saved
        // before it.
        if(messageType == MESSAGE_TYPE.STREAK && (Time.time -startShowMessageTime) > 2.0f)
        {
            startShowMessageTime = 0.0f;
            messageType = preMessageType;
        }

        // Only the scroll index moves here. OnGUI reassigns currentMessage every frame.
        if(currentMessage != null && currentMessage.Length > maxTextInMessageBox)
        {
            curIndexString += Time.deltaTime * scrollspeed;

            if ((currentMessage.Length - maxTextInMessageBox + 3) < curIndexString)
                curIndexString = 0.0f;
        }
    }
    
    /// <summary>
    /// Draws nothing during song info, transitions, countdown or pause. Because the gleam triggers
    /// below are inside OnGUI, those flags are not consumed during those states.
    /// </summary>
    void OnGUI()
    {
        // A lower GUI.depth draws on top of GUI scripts that have a higher depth.
        GUI.depth = -100;
        if(alpha != 1.0f)
            GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);

        if (gameManageScript.gameState == GameManageScript.GAME_STATE.SONG_INFO
             || gameManageScript.gameState == GameManageScript.GAME_STATE.GAME_OVER_TRANSITION
            || gameManageScript.gameState == GameManageScript.GAME_STATE.TRANSITION
            || gameManageScript.gameState == GameManageScript.GAME_STATE.COUNTDOWN)
            return;


        if (gameManageScript.isPause == true)
            return;

        if(gameDataScript.canTrackSway == false)
        {
            nativeVerticalResolution = 1050;
        }

        Vector3 screen_offset = new Vector3 (0, 0, 0);
        Quaternion screen_rotate = Quaternion.identity;
        // Uniform scale that maps the 1080-high virtual layout onto the real screen height.
        Vector3 scale = new Vector3 (Screen.height /nativeVerticalResolution, Screen.height /nativeVerticalResolution, 1.0f);
        GUI.matrix = Matrix4x4.TRS (screen_offset, screen_rotate, scale);   
        
        
        // Width of the screen in virtual units: 1280×1024 gives (1080/1024)·1280 = 1350.
        int virtualwidthScreen = (int)((nativeVerticalResolution/Screen.height) * Screen.width);
        
        
        //=========== Display streak number

        curMultiplyValue = scoreSystemScript.GetCurMutiplyer();
        // Frame index is multiplier − 1, so multiplier 3 shows frame 2. During a drain it shows
        // frame 1.
        if (fillMultiMeter == true)
            DrawSpriteTexture (multiplayerNumber.material, 4, 4, curMultiplyValue - 1);     
        else
            DrawSpriteTexture (multiplayerNumber.material, 4, 4, curMultiplyValue-2);     
        
        //============================== MULTIPLIYER CHIP ======================

        DrawMultiPlyerChip();
        
        // The flag is cleared as soon as it is read, so each set starts exactly one
        // gleam-and-drain sequence.
        if(scoreSystemScript.makeMultiGream == true)
        {
            scoreSystemScript.makeMultiGream = false; 
            mulitBaseGleam.enabled = true;
            fillMultiMeter = false;
            
            dropMultiMeterValue = 10;
            startAnimTime =  Time.time;
            curNumMultiBaseGleam = 0;
            curNumMultiHubGleam = 0;
            startMulitDropTime = Time.time;
            
        }
        
        //Base Gleam Animation ------ draw sprite sheet.
        if (mulitBaseGleam.enabled)
        {
            // The frame counter is advanced in Update. This call only points the material at the
            // current 2×2 cell.
            DrawSpriteTexture (mulitBaseGleam.material, 2, 2, curNumMultiBaseGleam);

        }
        //Hub Gleam Animation
        if (mulitHubGleam.enabled)
        {
            DrawSpriteTexture(mulitHubGleam.material,2,2,curNumMultiHubGleam);
            
        }
        
        //============================== HEALTH CHIP ======================
        
        DrawMixPowerChip();
        
        // Reading .material returns the renderer's own instance, so changing its texture affects
        // only this renderer.
        Material mat = HealthPieChart.material;
        
        // Zero units shows the empty pie image. Otherwise it shows pie frame units − 1, so the
        // unit count must stay within the sheet's frame count.
        if (scoreSystemScript.curMixPowerUnit == 0)
        {    
            mat.SetTexture("_MainTex", helthPieImages[0]);
        }
        else
        {
            mat.SetTexture("_MainTex", helthPieImages[1]);
            DrawSpriteTexture (mat, pieAnimRowNum , pieAnimColumeNum , scoreSystemScript.curMixPowerUnit -1);     
        }
        
        // DrawMixPowerChip has already drawn this frame with the old count. Crossing 10 resets the
        // count and starts the health gleam and drain.
        if (scoreSystemScript.curMixPowerCollect > 10)
        {
            scoreSystemScript.curMixPowerCollect = 0;
            //generate gleam ;
            healthBaseGleam.enabled = true;
            healthHubGleam.enabled = false;
            
            fillHealthMeter = false;
            dropHealthMeterValue =10;
            startHealthAnimTime = Time.time;
            curNumHealthBaseGleam = 0;
            curNumHealthHubGleam = 0;
            startHealthDropTime = Time.time;
            startHealthBaseAnimTime = Time.time;
        }
        
        //Base Gleam Animation
        if (healthBaseGleam.enabled)
        {
            DrawSpriteTexture(healthBaseGleam.material,2,2,curNumHealthBaseGleam);
            
        }
        //Hub Gleam Animation
        if (healthHubGleam.enabled)
        {
            DrawSpriteTexture(healthHubGleam.material,2,2,curNumHealthHubGleam);

        }
       
       
       //================ Back Ground. ==================
        
        
        int scorebg_width = userScoreBoxBGImages[0].width;
        int scorebg_height = userScoreBoxBGImages[0].height;
        
        // Centres the background horizontally and sits it on the bottom edge: a 1920-wide view and
        // a 1200-wide image give x = 360.
        int scorebg_offset_x = (virtualwidthScreen - scorebg_width) / 2;
        int scorebg_offset_y = (int)(nativeVerticalResolution - scorebg_height);
        
        // Uses the platform avatar when one is available, otherwise the inspector icon.
        if(pc.PlatformUserIcon != null)
        {
            Rect userIconRect = new Rect(scorebg_offset_x + 16,scorebg_offset_y + 16,64,64);   
            GUI.DrawTexture(userIconRect, pc.PlatformUserIcon);
        }
        else
        {
            Rect userIconRect = new Rect(scorebg_offset_x + 16,scorebg_offset_y + 16,64,64);   
            GUI.DrawTexture(userIconRect, userIcon);
        }


        int scoreText_width = 180;
        int scoreText_height = 34;
        
        
        
        Rect scoreBox = new Rect(scorebg_offset_x + 96, scorebg_offset_y + 46, scoreText_width, scoreText_height);
        Rect userNameBox = new Rect(scorebg_offset_x + 96, scorebg_offset_y + 4, scoreText_width, scoreText_height);
        
        // The "0,0" pattern groups thousands and pads to two digits: 1234567 becomes "1,234,567"
        // and 5 becomes "05".
        string score = string.Format("{0:0,0}", scoreSystemScript.totalScore);
        
        
        // With no stored high score, only the plain background is drawn and no high-score column
        // appears.
        if(gameDataScript.UserHighScore == GameDataScript.NO_SCORE_FOUND)
        {
            Rect scorebg_rect0 = new Rect(scorebg_offset_x, scorebg_offset_y, scorebg_width, scorebg_height);
            GUI.DrawTexture(scorebg_rect0, userScoreBoxBGImages[0]);
        }
        else
        {
            Rect highScoreBox = new Rect(scorebg_offset_x + 750, scorebg_offset_y + 46, scoreText_width, scoreText_height);
            Rect highestHighScoreBox = new Rect(scorebg_offset_x + 750, scorebg_offset_y + 4, scoreText_width, scoreText_height);

            //check if the user score is topping the channel
            if(scoreSystemScript.totalScore > gameDataScript.UserHighScore)
            {
                Rect scorestate_rect = new Rect(scorebg_offset_x+945,scorebg_offset_y+16, 64, 64);
                GUI.DrawTexture(scorestate_rect, scoreStateImages[0]);
    
                //back ground image with hi score box
                Rect scorebg_rect = new Rect(scorebg_offset_x,scorebg_offset_y, scorebg_width,scorebg_height);
                GUI.DrawTexture(scorebg_rect, userScoreBoxBGImages[1]);
                
                GUI.Label(highScoreBox, score, scoreNumberStyle);
            }
            else
            {
                Rect scorestate_rect = new Rect(scorebg_offset_x+945,scorebg_offset_y+16, 64, 64);
                GUI.DrawTexture(scorestate_rect, scoreStateImages[1]);
                
                //back ground image with hi score box
                Rect scorebg_rect = new Rect(scorebg_offset_x,scorebg_offset_y, scorebg_width,scorebg_height);
                GUI.DrawTexture(scorebg_rect, userScoreBoxBGImages[1]);
                
                // GUIStyles keep their settings between frames, so these grey colours are set back
                // to white below, before the user's own score and name are drawn.
                scoreNumberStyle.normal.textColor = opponentScoreColor;
                userNameStyle.normal.textColor = opponentScoreColor;
                string highScore =string.Format("{0:0,0}", gameDataScript.UserHighScore);
                GUI.Label(highScoreBox, highScore , scoreNumberStyle);
            }
            
            // In the lower-score branch this label is still grey, because the colour reset happens
            // after it.
            GUI.Label(highestHighScoreBox, "Your High Score", userNameStyle );
        }
        
        scoreNumberStyle.normal.textColor = userScoreColor;
        GUI.Label( scoreBox, score, scoreNumberStyle);
        
        userNameStyle.normal.textColor = userScoreColor;
        GUI.Label(userNameBox, userName, userNameStyle);

        
        //====================== Show Messages...
        if(gameDataScript.TextMessages)
        {
            int messageBoxWidth = 340;
            int messageBoxHeight = userScoreBoxBGImages[0].height-20;
            
            Rect messageControlBox = new Rect(scorebg_offset_x + (userScoreBoxBGImages[0].width- messageBoxWidth)/2,scorebg_offset_y+10,messageBoxWidth,messageBoxHeight);
            
            // Reassigned on every draw. Only DEFAULT and STREAK overwrite it.
            currentMessage = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            
            switch(messageType)
            {
                case MESSAGE_TYPE.DEFAULT:
                // Active mix power shows "on". Less than one unit shows nothing. Otherwise it
                // shows "ready".
                if(scoreSystemScript.mixPowerIsOn == true)
                {
                    currentMessage="Focus Power On!";
                } 
                else if(scoreSystemScript.curMixPowerUnit < scoreSystemScript.decreaseMixPowerUnit)
                {
                    currentMessage="";
                }
                else
                {
                    currentMessage="Focus Power Ready!";
                }
                break;

                case MESSAGE_TYPE.STREAK:
                currentMessage = streakNumber + " Note Streak!";
                break;
                }
            
            messageStyle.alignment = TextAnchor.MiddleCenter;          
            GUI.Label(messageControlBox, currentMessage, messageStyle);
        }
        
        
    }

    /// <summary>
    /// Restarts the two-second STREAK timer. The streak count is shown only in the STREAK message.
    /// </summary>
    public void SetMessage(MESSAGE_TYPE type, int streak)
    {
        startShowMessageTime = Time.time;
        streakNumber = streak;
        // Stores the type to restore when a STREAK message times out; a repeat of the shown type
        // keeps the one stored before it.
        if (messageType != type)
            preMessageType = messageType;
        messageType = type;
    }

    public void ResetHUD()
    {
    
    }

    public void DidPause(bool pause)
    {
    }

    /// <summary>
    /// Draws digits right-aligned, ones digit first, by subtracting the accumulated width from the
    /// total width. For 305 with 20-pixel digits, 5 goes at x+40, 0 at x+20 and 3 at x. It expects
    /// a positive score, since the digit count comes from Log10, and digits of equal width.
    /// </summary>
    public void DrawNumber(ref Texture2D[] numberImages, int score, Rect scoreBox)
    {
    
        int tempScore = score;
        int scoreCount = (int)Mathf.Log10(score) + 1;
        int totalWidth = scoreCount * numberImages[0].width;
        
        int offsetX =0;
        
        int offsetY = 0;

        Debug.Log("offsetX " + offsetX);

        Debug.Log("offsetY " + offsetY);


        int drawnWidth = 0;
        for(int i=0; i<scoreCount; i++)
        {
            // Shifts the wanted digit into the ones place: 305 / 10 = 30, and 30 % 10 = 0.
            tempScore = score / ((int)Mathf.Pow(10, i));
            int numberValue = tempScore % 10;
            
            drawnWidth += numberImages[numberValue].width;
            
            Rect numberRect = new Rect(scoreBox.x + offsetX + totalWidth - drawnWidth,scoreBox.y + offsetY, numberImages[numberValue].width,numberImages[numberValue].height);
            GUI.DrawTexture(numberRect, numberImages[numberValue]);
            
        }
    
    }


    /// <summary>
    /// Lights curStreak % 11 chips while the streak is under 55. For streak 23 that is 1 chip. From
    /// 55 on, all ten chips and meter frame 10 show.
    /// </summary>
    public void DrawMultiPlyerChip()
    {
        
        int chipNumber = scoreSystemScript.curStreak % 11; 
        if (scoreSystemScript.curStreak < 55)   
        {
            DrawChip(multiplayerChips, chipNumber, true);
            if (fillMultiMeter)       
                DrawSpriteTexture (mulitBaseMeter.material, 4, 4, chipNumber);       
            else
                DrawSpriteTexture (mulitBaseMeter.material, 4, 4, dropMultiMeterValue);     
        }
        else
        {
            DrawChip(multiplayerChips, 10, true);
            DrawSpriteTexture (mulitBaseMeter.material, 4, 4, 10);               
        }
        
        
    }
    
    /// <summary>
    /// Same layout as the multiplier chips, keyed on collected mix power. At four units or more,
    /// everything shows as full.
    /// </summary>
    public void DrawMixPowerChip()
    {
        int chipNumber = scoreSystemScript.curMixPowerCollect % 11;
        if( scoreSystemScript.curMixPowerUnit  < scoreSystemScript.decreaseMixPowerUnit*4)
        {
            if (fillHealthMeter)       
                DrawSpriteTexture (HealthMeter.material, 4, 4, chipNumber);       
            else 
                DrawSpriteTexture (HealthMeter.material, 4, 4, dropHealthMeterValue);       
            
            DrawChip(HealthChips, chipNumber, false);
        }
        else
        {
            //Mixer HUB animation.
            DrawSpriteTexture (HealthMeter.material, 4, 4, 10);    
            DrawChip(HealthChips, 10, false);
        }
    }
    public void CreateMultiChipParticle(int num)
    {    
        // Spawned on layer 13. num indexes the chip positions, so it must be within multiChipsPos.
        GameObject clone = (GameObject)Instantiate(multiChipEmitter, multiChipsPos[num].position, multiChipsPos[num].rotation);
        clone.layer = 13;            
    }
    
    public void CreateMultiHUDParticle()
    {
        GameObject clone = (GameObject)Instantiate(multiHudEmitter, multiChipsPos[10].position, multiChipsPos[10].rotation);
        clone.layer = 13;        
    }
    
    public void CreateMixChipParticle(int num)
    {
        GameObject clone = (GameObject)Instantiate(mixPowerChipEmitter, HealthChipsPos[num].position, HealthChipsPos[num].rotation);
        clone.layer = 13;  
    }
    
    public void CreateMixHubParticle()
    {
        GameObject clone = (GameObject)Instantiate(mixPowerHubEmitter, HealthChipsPos[10].position, HealthChipsPos[10].rotation);
        clone.layer = 13;
    }
    
    /// <summary>
    /// Chips with an index below number get full alpha and the lit emission. The rest get alpha 0.2
    /// and offColor. A number of 0 turns all chips off, and 10 lights the first ten.
    /// </summary>
    public void DrawChip(Renderer[] renders, int number, bool isMulti)
    {
        Color mixChipColor;
        if (isMulti)
            mixChipColor = multiChipColor;
        else
            mixChipColor = mixPowerChipColor;
        
        
        for (int i = 0; i < renders.Length; i ++)
        {
            // Changing the instance here keeps other renderers that share the original material
            // unaffected.
            Material mat = renders [i].material; 
            if (i < number)
            {
                mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, 1.0f);
                mat.SetColor("_Emission", mixChipColor);
            }
            else
            {
                mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, alphaValueForTurnOff);
                mat.SetColor("_Emission", offColor);
            }    
        }
    }
    
    
    /// <summary>
    /// Moves both texture layers to one cell of a grid. For row 4, column 4 and index 6: x = (6 %
    /// 4)/4 = 0.5 and y = 1 − (6/4)/4 = 0.75. Only the offset is written, so the size of the
    /// visible cell depends on the texture scale already set on the material.
    /// </summary>
    public void DrawSpriteTexture(Material mat, int row, int column, int index)
    {
        float index_x = (float)(index % row) / row;
        float index_y = 1f - ((float)(index / row)/column);
        
        mat.SetTextureOffset("_MainTex", new Vector2(index_x, index_y));
        mat.SetTextureOffset("_SecondTex", new Vector2(index_x, index_y));       
        
        
    }
    
    
}
