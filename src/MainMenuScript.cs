using UnityEngine;


public class MainMenuScript : View {
	public enum SUB_MENU {
		MAIN_MENU = 0,
		PLAY = 4,
		RANK = 8,
		EXTRA = 12
	}
	
	
	public ActionCallBack ButtonPressed;	
	private int buttonPressedIndex = 0;
	
	
	
	private SUB_MENU curSubMenu = SUB_MENU.MAIN_MENU;

	public Renderer logoMesh;
	public Texture2D[] shadowImage;
	public Texture2D[] btnImages;	
	public GUIStyle btnStyle;
	
	
	private AudioManagerScript audioManagerScript;
	
	// Sizes are based on a 768 pixel vertical resolution
	private float nativeVerticalResolution = 768;

	private int mouseOverIndex = -1;
	
	// Check to see if the PlatForms Data has been loaded
	public bool PlatformDataAvailable = true;
	
	public SUB_MENU CurrentSubMenu
	{
		get{ return curSubMenu; }
		set{ curSubMenu = value;}
	}
	
	public int ButtonPressedIndex
	{
		get{ return buttonPressedIndex;}
	}
	
	void Start(){
		audioManagerScript = (AudioManagerScript)FindObjectOfType(typeof(AudioManagerScript));
	}
	
	public override bool Visible{
		get{ return this.enabled; }
		set{
			this.enabled = value;	
			if( logoMesh ){
				logoMesh.enabled = value;
			}
		}
	}
	
	void OnGUI(){
		GUI.depth = 10;
		GUI.enabled = !PopUpViewController.HasPopUp;

		Vector3 offSet = new Vector3(0, 0 , 0);
			
		// Uniform scale maps a 768-unit-high layout onto the real screen height; x uses the same
		// factor so buttons keep their aspect.
		Vector3 scale = new Vector3( Screen.height / nativeVerticalResolution,
								    Screen.height / nativeVerticalResolution, 1);
		GUI.matrix = Matrix4x4.TRS(offSet, Quaternion.identity, scale);
		// Screen width expressed in layout units, used to right-align the button column.
		int screenWidth = (int)((nativeVerticalResolution/Screen.height) * Screen.width);
	

		
		float scaleX = .8f;
		float scaleY = .85f;	
		int x = (int)(screenWidth - (btnImages[0].width * scaleX) - (btnImages[0].width * scaleX)/ 5);
		int y = 200;

		
		int buttonSpacing = 91;
		
		// The submenu enum value is the first button index, so each submenu shows buttons
		// startIndex..startIndex+3 and btnImages holds three textures per button.
		int startIndex = (int)curSubMenu;
		int count = 4;
		
		Rect shadowRect = new Rect(x, y, 
								btnImages[0].width * scaleY, btnImages[0].height * scaleY * 4.1f );
		GUI.DrawTexture(shadowRect,  shadowImage[0]);

		//------------------------------
		// This is a hack. There is a flicker when multiple buttons are pressed
		count = 4;
		int currentlyDownID = -1;
		// Only on Repaint: replays fake mouse-down events through copies of the buttons to find
		// which one the mouse is held on, without acting on them.
		if( Event.current.type == EventType.Repaint ){
			int controlID 	= GUIUtility.hotControl;
			// Keep the current event so it can be restored.
			Event _event 		= new Event(Event.current);
			Event _downEvent 	= new Event(Event.current);
			_downEvent.type 	= EventType.MouseDown;			
			Event _upEvent 		= new Event(Event.current); 
			_upEvent.type		= EventType.MouseUp;
			// Clearing hotControl lets the probe buttons claim the fake press.
			GUIUtility.hotControl = 0;

			// Set the Current event to a mouse down		
			Event.current 		= _downEvent;
			
			// Now we scan to determine if a mouse is down on one of the 
			// buttons...
			y = 200;
			for(int i = startIndex; i < count + startIndex; i ++ ){
			
				Rect buttonRect = new Rect(x, y, 
										btnImages[i * 3].width * scaleX, 
										btnImages[i * 3].height * scaleX);
				// Button 1 is probed disabled, as it is drawn, while platform data is unavailable.
				if(i == 1 && !PlatformDataAvailable){
					GUI.enabled = false;
				}
				// Button 6 is only drawn as a texture and never acts as a button.
				if( i == 6){
					GUI.DrawTexture( buttonRect, btnStyle.normal.background );	
				}else if( GUI.Button( buttonRect, "", btnStyle )){
				}
				y += buttonSpacing;
					
				// Basically when we process the event againts the buttons 
				// controlID will change. 
				if( GUIUtility.hotControl != 0 ){
					
					// Set the up event. 
					Event.current = _upEvent;
					
					// Increment the hotControl so we don't get this event again when we
					// scan for more events.
					GUIUtility.hotControl ++;

					// Redraw the button in the Down set
					if( i == 6){
						Rect tmpRect = new Rect(x, y - buttonSpacing, 
								btnImages[i * 3].width * scaleX, 
								btnImages[i * 3].height * scaleX);	
						GUI.DrawTexture( tmpRect, btnStyle.normal.background );
					}else {
						Rect tmpRect = new Rect(x, y - buttonSpacing, 
												btnImages[i * 3].width * scaleX, 
												btnImages[i * 3].height * scaleX);		
						if( GUI.Button( tmpRect, "", btnStyle )){
							currentlyDownID = i;
						}
					}
				}
				GUI.enabled = !PopUpViewController.HasPopUp;
			}

			// With nothing held down, reset the hover index so the next press plays the sound
			// again.
			if( currentlyDownID == -1 ){
				mouseOverIndex = currentlyDownID;
			}
			
			// Set to our original events...
			Event.current = _event;
			GUIUtility.hotControl = controlID;
		}

		
		y = 200;
		for(int i = startIndex; i < count + startIndex; i ++ ){
				
			// btnStyle is shared, so its textures are reassigned per button before drawing.
			btnStyle.normal.background = btnImages[i * 3];
			btnStyle.hover.background = btnImages[i * 3 + 1];
			btnStyle.active.background = btnImages[i * 3 + 2];
			
			// Button 1 is disabled while platform data is unavailable; GUI.enabled is restored
			// after each button.
			if(i == 1 && !PlatformDataAvailable){
				GUI.enabled = false;	
			}
			
			if( i == 6){
				Rect buttonRect = new Rect(x, y, 
										btnImages[i * 3].width * scaleX, 
										btnImages[i * 3].height * scaleX);

				GUI.DrawTexture( buttonRect, btnStyle.normal.background );	
			}else if( GUI.Button( new Rect(x, y, btnImages[i * 3].width * scaleX, btnImages[i * 3].height * scaleX),  "", btnStyle )){
				buttonPressedIndex = i;
				if( ButtonPressed != null ){
					ButtonPressed();
				}
				audioManagerScript.PlayAudio(2, false);
			}
			GUI.enabled = !PopUpViewController.HasPopUp;
			y += buttonSpacing;
		}
		
		// If we have a mouse Down Event (it's on one of the buttons)
		// and the audioManager is not playing the mouse select sound
		// and the current mouse over event has changed
		if( currentlyDownID != -1 && 
			!audioManagerScript.IsPlaying(1) && 
			mouseOverIndex != currentlyDownID){
			audioManagerScript.PlayAudio(1,false);
			mouseOverIndex = currentlyDownID;
		}
	}
}
