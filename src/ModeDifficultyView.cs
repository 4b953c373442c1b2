/*
 * Shows a two-step chooser over a song banner: first a play mode, then a difficulty. SetState
 * picks the three mode styles or the four difficulty styles and the matching title. It must run
 * before DrawContents, since CurrentButtons is unset until then. DrawContents lays out a centred
 * box, the scrolling song title and artist, an evenly spaced row of buttons and a back button. A
 * click stores the button's index, cast to Mode or Difficulty, and fires the matching callback.
 */
using UnityEngine;

public class ModeDifficultyView : View {
	private const float LEFT_SHIFT = 32.5f;
	private const float TEXT_BOX_WIDTH = 275;
		
	public enum STATE : byte {
		MODE,
		DIFFICULTY
	}
	 
	public enum ROUTE {
		DIFFICULTY_ONLY,
		MODE_AND_DIFFICULTY
	}
	
	public ActionCallBack CancelButtonPressed;
	public ActionCallBack DifficultyButtonPressed;
	public ActionCallBack ModeButtonPressed;
	
	private GUIStyle SongInfoStyle;
	private GUIStyle SongInfoTextStyle;
	
	public  STATE state;
	public  ROUTE route;
	
	public string ModeTitle  = "";
	public string DifficultyTitle = "";
	
	public string SongArtist = "";
	public string SongTitle	 = "";
	
	
	
	public bool[] currentlyAvailable;
	
	public Mode 		selectedMode;
	public Difficulty 	selectedDifficulty;

	private GUIStyle[] ModeButtons;
	private GUIStyle[] DifficultyButtons;
	private GUIStyle[] CurrentButtons;
	
	public Difficulty[] difficulties;
	
	
	private void Awake()
	{
		windowWidth = 950;
		windowHeight = 650;
		GUISkin menuSkin = MenuGUIAssets.Singleton.menuSkin;
		SongInfoStyle = menuSkin.FindStyle( "MDSongInfoStyle" );
		SongInfoTextStyle = menuSkin.FindStyle( "MDSongInfoTextStyle" );
		// Styles are stored at their enum value, so every Mode value must fall in 0..2 and every
		// Difficulty value in 0..3.
		ModeButtons 		= new GUIStyle[3];
		DifficultyButtons 	= new GUIStyle[4];
		
		ModeButtons[(int)Mode.Band] = menuSkin.FindStyle("BandModeButton");
		ModeButtons[(int)Mode.Drum] = menuSkin.FindStyle("DrumModeButton");
		ModeButtons[(int)Mode.Melody] = menuSkin.FindStyle("MelodyModeButton");
		
		DifficultyButtons[(int)Difficulty.Easy] = menuSkin.FindStyle("EasyDifficultyButton");
		DifficultyButtons[(int)Difficulty.Medium] = menuSkin.FindStyle("MediumDifficultyButton");
		DifficultyButtons[(int)Difficulty.Hard] = menuSkin.FindStyle("HardDifficultyButton");
		DifficultyButtons[(int)Difficulty.Expert] = menuSkin.FindStyle("ExpertDifficultyButton");
	}
	
	public override void DrawContents()
	{

		GUI.skin = MenuGUIAssets.Singleton.menuSkin;
		

		// The first button's background sets the width and height used for every button in the
		// row.
		GUIStyle exampleStyle = CurrentButtons[0];
		

		
		float windowRectWidth  = 850;
		float windowRectHeight = 450;
		
		Texture2D playSongTexture = SongInfoStyle.normal.background;
		
		// An 850 by 450 box centred in the 950 by 650 window, so it starts 50 pixels in from the
		// left and 100 down from the top.
		Rect selectWindowRect = new Rect( WindowRect.x + (WindowRect.width - windowRectWidth)/2, 
			WindowRect.y + (WindowRect.height - windowRectHeight)/2, windowRectWidth, windowRectHeight );
		
		float buttonWidth = exampleStyle.normal.background.width;
		
		// Splits the spare width into equal gaps around the buttons; with three 200 pixel buttons
		// this is (850 - 600) / 4 = 62.5.
		float gapWidth = (selectWindowRect.width - (buttonWidth * CurrentButtons.Length))/(CurrentButtons.Length + 1);

		
		GUI.Box( selectWindowRect, "" );
		
		// The banner is centred horizontally but nudged right by LEFT_SHIFT, and its middle sits 5
		// pixels above the box's top edge.
		Rect playSongRect = new Rect( LEFT_SHIFT + WindowRect.x + (WindowRect.width - playSongTexture.width) / 2, selectWindowRect.y - playSongTexture.height/2 - 5,
									  playSongTexture.width, playSongTexture.height);
		
		GUI.DrawTexture( playSongRect, playSongTexture, ScaleMode.ScaleToFit );

		
		
		// Title and artist share a 275 pixel box centred in the select box, 90 and 126 pixels
		// below the banner's top.
		Rect songTextRect = new Rect(selectWindowRect.x + (selectWindowRect.width - TEXT_BOX_WIDTH)/2, playSongRect.y + 90f, TEXT_BOX_WIDTH, 40);
		MenuGUI.ScrollingLabel( songTextRect, SongTitle, SongInfoTextStyle );
		
		Rect artistTextRect = new Rect(selectWindowRect.x + (selectWindowRect.width - TEXT_BOX_WIDTH)/2, playSongRect.y + 126f, TEXT_BOX_WIDTH, 40);
		MenuGUI.ScrollingLabel( artistTextRect, SongArtist, SongInfoTextStyle );
		
		
		Rect buttonRect = new Rect(0, selectWindowRect.y + exampleStyle.normal.background.height + 30f, buttonWidth, exampleStyle.normal.background.height );
		for( int i = 0; i < CurrentButtons.Length; i ++ ){
			
			// Continuing the example, buttons start at offsets 62.5, 325 and 587.5 from the box's
			// left edge.
			buttonRect.x = selectWindowRect.x + gapWidth + (buttonWidth + gapWidth) * i;
			
			exampleStyle = CurrentButtons[i];
						
			// In mode state, while GUI is disabled (for instance under a pop-up), each button is
			// drawn as its onNormal texture. In difficulty state the button is always drawn.
			if( GUI.enabled || state == STATE.DIFFICULTY){
				if( GUI.Button( buttonRect, "", exampleStyle )){
					if( state == STATE.MODE ){
						// The button's index is the enum value, which matches the order the styles
						// were filled in Awake.
						selectedMode = (Mode)i;
						if( ModeButtonPressed != null ){
							ModeButtonPressed();
						}
					}else if( state == STATE.DIFFICULTY ){
						selectedDifficulty = (Difficulty)i;
						if( DifficultyButtonPressed != null ){
							DifficultyButtonPressed();
						}
					}
				}
			}else{
				GUI.DrawTexture(buttonRect, exampleStyle.onNormal.background );
			}
		}
		
		Texture2D backBtnImage = GUI.skin.button.normal.background; 

		// Centres the back button vertically in the strip between the box's bottom and the
		// window's bottom; with the sizes above and a 50 pixel button, y = 550 + (650 - 550 - 50)
		// / 2 = 575.
		float centerY = selectWindowRect.y + selectWindowRect.height + 
			(WindowRect.y + WindowRect.height - selectWindowRect.y - selectWindowRect.height - backBtnImage.height)/2;
		Rect backButtonRect = new Rect( selectWindowRect.x + (selectWindowRect.width - backBtnImage.width)/2, centerY , 
			backBtnImage.width, backBtnImage.height );
		
		if( GUI.Button( backButtonRect, BackButtonLabel ) ){
			if( CancelButtonPressed != null ){
				CancelButtonPressed();
			}
		}
	}
	
	
	public void SetState( STATE newState ){
		state = newState;
		if( state == STATE.DIFFICULTY ){
			CurrentButtons 	= DifficultyButtons;
			title 			= DifficultyTitle;
		}else if( state == STATE.MODE ){
			CurrentButtons 	= ModeButtons;
			title 			= ModeTitle;
		}
	}
}
