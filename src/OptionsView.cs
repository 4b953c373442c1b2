/*
 * Draws a three-tab options window for gameplay toggles with a difficulty drop-down, a video
 * quality list, and key rebinding, above a bar with OK, Reset and Cancel buttons that raise the
 * caller's callbacks. Awake builds the drop-down and list definitions. DrawContents then runs on
 * every GUI pass, drawing the tabs, the button bar and whichever tab curTab selects. The Settings
 * array is shared with the caller: entries 0–5 are edited in place by the gameplay toggles, and
 * entry 6 is converted to and from the drop-down index. Settings must be assigned before the
 * gameplay tab is drawn, and KeyCodes must be assigned for the controls tab to show anything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OptionsView : View
{
	
	/// <summary>
	/// Indices 0–5 pair with the six toggle rows and settings[0..5]; DisplayGeneral also reads
	/// index 6 for the difficulty heading.
	/// </summary>
	public string[] GameplayOptionTitles = new string[6];
	public string[] GameplayOptionTexts = new string[6];
	
	public string CancelButtonLabel = "";
	public string OkButtonLabel = "";
	public string ResetButtonLabel = "";
	public string ControlsMessage = "";
	public string SettingButtonLabel = "";
	public string HitAnyKeyMessage = "";

	public string QualitySettingsTitle = "";
	/// <summary>
	/// One label per tab button, indexed by the TABS value of that tab.
	/// </summary>
	public string[] TabStrings = new string[] {
		"",
		"",
		""
	};

	/// <summary>
	/// The enum order sets the left-to-right order of the tab buttons, and NUM_TABS is the count
	/// the tab loop runs to.
	/// </summary>
	public enum TABS{
		GAMEPLAY=0,
		VIDEO=1,
		CONTROLS=2,
		NUM_TABS
	}
	public TABS curTab;
	
	public View.ActionCallBack ResetButtonPressed;
	
	public View.ActionCallBack CancelButtonPressed;
	
	public View.ActionCallBack OkButtonPressed;
	
	public Texture2D[] noteImages;
	
	public GUISkin optionsSkin;
	public GUIStyle labelStyle;
	public GUIStyle descLabelStyle;
	public GUIStyle keypadLabelStyle;
	/// <summary>
	/// Index into KeyCodes of the slot waiting for a new key, or -1 when no slot is being rebound.
	/// </summary>
	private int ActiveIndex = -1;
	
	
	/// <summary>
	/// Slots 0–3 belong to the top row of the first four columns, 4–7 to their bottom row, and 8 to
	/// the single button in the fifth column; KeyCode.None marks a slot left unbound.
	/// </summary>
	public KeyCode[] KeyCodes;
	
	public string[] ResolutionStrings;
	
	/// <summary>
	/// The same array object passed to the Settings setter; entries 0–5 hold Setting.TrueString or
	/// Setting.FalseString and entry 6 holds the difficulty name.
	/// </summary>
	private string[] settings;
	
	//Gameplay
	MenuGUI.DropDownDefinition difficultyDDDefinition;
	
	//Video
	LeaderboardView.StyleListItemRenderer styleRenderer;
	StringListItemRenderer stringRenderer;
	MenuGUI.ListDefinition qualityListDefinition;
	MenuGUI.ListDefinition resolutionListDefinition;
	
	/// <summary>
	/// Position of the difficulty drop-down as an offset from the top-left corner of the content
	/// rect.
	/// </summary>
	public Rect qpdDropDownRect;
	
	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			// Hiding the view also closes the difficulty drop-down, so the list is not still open
			// when the view is shown again.
			if(value == false)
			{
				difficultyDDDefinition.closed = true;
			}
			base.Visible = value;
		}
	}
	
	public string[] QualityStrings
	{
		set
		{
			// The strings are wrapped in a new ArrayList that the quality list draws from; the
			// getter copies them back into a string array.
			qualityListDefinition.DataProvider = new ArrayList(value);
		}
		get
		{
			return (string[]) qualityListDefinition.DataProvider.ToArray(typeof(string));
		}	
	}
	
	public int QualityLevel
	{
		set
		{
			// This index is the row highlighted in the quality list, and clicks in DrawVideoOption
			// change it.
			qualityListDefinition.currentIndex = value;
		}
		
		get
		{
			return qualityListDefinition.currentIndex;
		}
	}
	
	public int Resolution
	{
		set
		{
			// Index into the resolution list that Awake fills from ResolutionStrings.
			resolutionListDefinition.currentIndex = value;
		}
		
		get
		{
			return resolutionListDefinition.currentIndex;
		}
	}
	
	public string[] Settings
	{
		set
		{
			// Keeps a reference to the caller's array rather than a copy, then maps entry 6 to a
			// drop-down index: easy 0, medium 1, hard 2, expert 3; any other string leaves the
			// default of 1.
			settings = value;
			difficultyDDDefinition.currentIndex = 1;
			if(settings[6].Equals("easy"))
			{
				difficultyDDDefinition.currentIndex = 0;
			}
			if(settings[6].Equals("medium"))
			{
				difficultyDDDefinition.currentIndex = 1;
			}
			if(settings[6].Equals("hard"))
			{
				difficultyDDDefinition.currentIndex = 2;
			}
			if(settings[6].Equals("expert"))
			{
				difficultyDDDefinition.currentIndex = 3;
			}
		}
		get
		{
			// Writes the current drop-down choice back into entry 6 and returns the same array, so
			// an index of 2 gives "hard". An index outside 0–3 leaves entry 6 as it was.
			switch(difficultyDDDefinition.currentIndex)
			{
			case 0:
				settings[6] = "easy";
				break;
			case 1:
				settings[6] = "medium";
				break;
			case 2:
				settings[6] = "hard";
				break;
			case 3:
				settings[6] = "expert";
				break;
			}
			return settings;
		}
	}
	
	void Awake()
	{
		
		// The definitions are created first because the Visible and Settings setters and every
		// draw method dereference them.
		difficultyDDDefinition = new MenuGUI.DropDownDefinition();
		qualityListDefinition = new MenuGUI.ListDefinition();
		resolutionListDefinition = new MenuGUI.ListDefinition();
		
		
		UseGUIGroup = false;
		
		windowWidth = 800;
		windowHeight = 600;
		
		styleRenderer = new LeaderboardView.StyleListItemRenderer();
		styleRenderer.boxStyle = MenuGUIAssets.Singleton.menuSkin.FindStyle("DropDownBoxStyle");
		styleRenderer.itemStyle = MenuGUIAssets.Singleton.menuSkin.FindStyle("DropDownItemStyle");
		
		styleRenderer.labelStyle = MenuGUIAssets.Singleton.leaderboardSkin.FindStyle("StrokeLabel");
		
		if (difficultyDDDefinition == null)
			difficultyDDDefinition = new MenuGUI.DropDownDefinition();
		
		
		difficultyDDDefinition.arrowToggleStyle = MenuGUIAssets.Singleton.arrowToggleStyle;
		
		// The order of these four styles has to match the easy/medium/hard/expert index mapping in
		// Settings.
		difficultyDDDefinition.DataProvider = new ArrayList();
		difficultyDDDefinition.DataProvider.Add(MenuGUIAssets.Singleton.leaderboardSkin.FindStyle("EasyDifficultyButton"));
		difficultyDDDefinition.DataProvider.Add(MenuGUIAssets.Singleton.leaderboardSkin.FindStyle("MediumDifficultyButton"));
		difficultyDDDefinition.DataProvider.Add(MenuGUIAssets.Singleton.leaderboardSkin.FindStyle("HardDifficultyButton"));
		difficultyDDDefinition.DataProvider.Add(MenuGUIAssets.Singleton.leaderboardSkin.FindStyle("ExpertDifficultyButton"));
		difficultyDDDefinition.maxItemCount = 4;
		
		// ArrayList copies ResolutionStrings as it is at Awake, so later changes to that field do
		// not reach the list.
		resolutionListDefinition.DataProvider = new ArrayList(ResolutionStrings);
		
		stringRenderer = new StringListItemRenderer();
		stringRenderer.boxStyle = MenuGUIAssets.Singleton.menuSkin.box;
		// The shared list styles are copied so that centering the text below does not change them
		// for other lists.
		stringRenderer.itemStyle = new GUIStyle(MenuGUIAssets.Singleton.listItemStyle);
		stringRenderer.currentItemStyle = new GUIStyle(MenuGUIAssets.Singleton.currentListItemStyle);
		stringRenderer.itemStyle.alignment = TextAnchor.MiddleCenter;
		stringRenderer.currentItemStyle.alignment = TextAnchor.MiddleCenter;
	}
	
	public override void DrawContents ()
	{
		GUIStyle tabStyle = MenuGUIAssets.Singleton.menuSkin.FindStyle("TabToggleButton");
		GUI.skin = MenuGUIAssets.Singleton.windowSkin;
		GUI.Box(ContentRect, "");
		
		//tab buttons
		int tabWidth =(int)( tabStyle.normal.background.width*.62f);
		int tabHeight = (int)(tabStyle.normal.background.height*.62f);
		int padding = 10;
		
		// Centers the row of three tabs plus two gaps. With x 0, width 800 and tabWidth 124:
		// (800-372)/2 - 10 = 204, which equals (800 - (3*124 + 2*10))/2.
		int left = (int)ContentRect.x + ((int)ContentRect.width - (tabWidth * 3))/2 -((padding*2)/2);
		
		// The tabs sit directly above the content rect.
		Rect buttonPosition = new Rect(0, ContentRect.y - tabHeight, tabWidth, tabHeight);
		int i;
		for(i = 0; i < (int)TABS.NUM_TABS; i++)
		{
			buttonPosition.x = left + (padding+tabWidth)*i;
			bool selected = curTab == (TABS) i;
			// Toggle returns true for the tab that is already selected on every pass, so only a
			// click on another tab switches curTab. That click also closes the drop-down so it
			// does not stay over the new tab.
			if(GUI.Toggle(buttonPosition, selected, TabStrings[i], tabStyle))
			{ 
				if(!selected)
				{
					difficultyDDDefinition.closed = true;
					curTab = (TABS) i;
				}
			}
		}
		
		//CUSTOM BUTTON-BAR
		
		GUI.BeginGroup(ButtonBarRect);
		
		// Inside the group, OK stays at ButtonRect's x, Reset is centered and Cancel is
		// right-aligned.
		Rect buttonRect = new Rect(ButtonRect);
		
		// Ok Button
		MenuGUI.CallbackButton(buttonRect, OkButtonLabel, OkButtonPressed);
		
		// Reset Button
		buttonRect.x = (ButtonBarRect.width-buttonRect.width)/2;
		MenuGUI.CallbackButton(buttonRect, ResetButtonLabel, ResetButtonPressed);
		
		//Cancel button
		
		buttonRect.x = (ButtonBarRect.width-buttonRect.width);
		MenuGUI.CallbackButton(buttonRect, CancelButtonLabel, CancelButtonPressed);
		
		
		GUI.EndGroup();
		
		switch(curTab)
		{
		
		case TABS.GAMEPLAY:
			DisplayGeneral(ContentRect);
			break;
		
		case TABS.VIDEO:
			DrawVideoOption(ContentRect);
			break;
		
		case TABS.CONTROLS:
			DrawControls(ContentRect);
			break;
		
		}
		
	}
	
	/// <summary>
	/// Lays out five columns, each holding a note image, a key button with its label, and a second
	/// button below for the first four columns. Clicking a button selects a slot, and a later key
	/// press fills it.
	/// </summary>
	private void DrawControls(Rect insideRect)
	{
		if(KeyCodes == null)
			return;
		
		int windowPadding = 90;
		Rect labelRect = new Rect(insideRect.x, insideRect.y+15, insideRect.width, 30);
		
		GUI.Label(labelRect, ControlsMessage, keypadLabelStyle);
		
		int topPadding = windowPadding;
		
		GUIStyle keyButtonStyle = optionsSkin.FindStyle("KeyButton");
		GUIStyle keyLabelStyle = optionsSkin.FindStyle("KeyLabel");
		
		Texture bgImage = keyButtonStyle.normal.background;
		float listHorizontalSpacing = (insideRect.width/5) - 1;
		float imageSize = 90;
		Rect topImageRect = new Rect(0,insideRect.y+topPadding,imageSize,imageSize);
		Rect TopRect = new Rect( 0, topImageRect.y+topImageRect.height+ 5, bgImage.width*.75f, bgImage.height*.75f);
		Rect TopLabelRect = new Rect (0, TopRect.y+TopRect.height + 2, 100, 20);
		Rect BottomRect = new Rect(0, TopLabelRect.y + TopLabelRect.height + 20, TopRect.width, TopRect.height);
		Rect BottomLabelRect = new Rect(0, BottomRect.y+BottomRect.height+2, TopLabelRect.width, TopLabelRect.height);
		
		// While a slot is being rebound, every button is drawn disabled except the active one,
		// which DrawKeyButtonLabel enables again.
		if(ActiveIndex == -1)
			GUI.enabled = Enabled;
		else
			GUI.enabled = false;
		for(int i = 0; i < 5; i++)
		{
			// Column centers are spaced width/5 - 1 apart. With width 800 the spacing is 159, so
			// column 0 is centered at x+79.5 and column 4 at x+715.5.
			float x = insideRect.x + (i*listHorizontalSpacing) + listHorizontalSpacing/2;
			topImageRect.x = x - topImageRect.width/2;
			TopRect.x = BottomRect.x = x - TopRect.width/2;
			TopLabelRect.x = BottomLabelRect.x = x - TopLabelRect.width/2;
			
			// noteImages needs at least five entries, one per column.
			GUI.DrawTexture(topImageRect, noteImages[i], ScaleMode.ScaleToFit);
			
			if(i != 4)
			{
				DrawKeyButtonLabel(TopRect, TopLabelRect, keyButtonStyle, keyLabelStyle, i);
				DrawKeyButtonLabel(BottomRect, BottomLabelRect, keyButtonStyle, keyLabelStyle, i+4);
			}
			else{
				DrawKeyButtonLabel(TopRect, TopLabelRect, keyButtonStyle, keyLabelStyle, 8);
			}
		}
		
		GUI.enabled = Enabled;
		
		// Only keys listed in Setting.KeyCodes count; if several are pressed on the same pass, the
		// last one in that list wins. Any other key leaves the slot waiting.
		if(ActiveIndex != -1 && Input.anyKeyDown)
		{
			KeyCode keyCode = KeyCode.None;
			KeyCode[] codes = Setting.KeyCodes;
			foreach(KeyCode code in codes)
			{
				if(Input.GetKeyDown(code))
					keyCode = code;
			}
			Debug.Log(0);
			if(keyCode != KeyCode.None)
			{
				// Clears every slot already holding this key so that no key is bound twice. If
				// slot 2 holds A and A is pressed for slot 5, slot 2 becomes None and slot 5
				// becomes A.
				while(System.Array.IndexOf<KeyCode>(KeyCodes, keyCode) != -1)
				{
					KeyCodes[System.Array.IndexOf<KeyCode>(KeyCodes, keyCode)] = KeyCode.None;
				}
				
				KeyCodes[ActiveIndex] = keyCode;
				
				ActiveIndex = -1;
			}
		}
	}
	
	/// <summary>
	/// The label shows the bound key's name, or HitAnyKeyMessage while this slot waits. Clicking
	/// the toggle makes this slot active, and afterwards GUI.enabled is set from ActiveIndex alone,
	/// so buttons drawn later are disabled once a slot is active.
	/// </summary>
	private void DrawKeyButtonLabel(Rect keyButtonRect, Rect keyLabelRect, GUIStyle keyButtonStyle, GUIStyle keyLabelStyle, int index)
	{
		string text = Setting.GetStringFromCode(KeyCodes[index]);
		if(ActiveIndex == index)
		{
			GUI.enabled = Enabled;
			text = HitAnyKeyMessage;
		}
		if(GUI.Toggle(keyButtonRect, ActiveIndex == index, "", keyButtonStyle))
			ActiveIndex = index;
		
		GUI.Label(keyLabelRect, text, keyLabelStyle);
		GUI.enabled = ActiveIndex == -1;
	}
	
	/// <summary>
	/// Draws six toggle rows that write straight back into settings[0..5], then the difficulty
	/// heading. The drop-down is placed outside the layout area in absolute coordinates.
	/// </summary>
	private void DisplayGeneral(Rect insideRect)
	{
		
		// Changes the shared labelStyle on each call; DrawVideoOption works on a copy of it
		// instead.
		labelStyle.alignment = TextAnchor.UpperLeft;	
		
		int padding = 20;
		Rect windowRect = new Rect(insideRect.x + padding, insideRect.y + padding, insideRect.width-padding*(2), insideRect.height-padding*(2));
		

		GUILayout.BeginArea(windowRect);
			
		GUILayout.BeginVertical();
		
		settings[0]= FeedBackOption(GameplayOptionTitles[0], GameplayOptionTexts[0], settings[0]);
			
		settings[1] = FeedBackOption(GameplayOptionTitles[1], GameplayOptionTexts[1], settings[1]);
		
		settings[2] = FeedBackOption(GameplayOptionTitles[2], GameplayOptionTexts[2], settings[2]);
		
		settings[3] = FeedBackOption(GameplayOptionTitles[3], GameplayOptionTexts[3], settings[3]);
		
		settings[4] = FeedBackOption(GameplayOptionTitles[4], GameplayOptionTexts[4], settings[4]);
		
		settings[5] = FeedBackOption(GameplayOptionTitles[5], GameplayOptionTexts[5], settings[5]);
		
		GUILayout.Space(10);
		
		
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
			
		// Only the heading and description go here; the drop-down itself is positioned by
		// qpdDropDownRect below.
		GUILayout.Label(GameplayOptionTitles[6], labelStyle);
		GUILayout.Label(GameplayOptionTexts[6], descLabelStyle);
		
		GUILayout.EndVertical();
		GUILayout.Space(20);
		GUILayout.EndHorizontal();
		GUILayout.Space(5);
		
		GUILayout.EndVertical();
		
		GUILayout.EndArea();
		
		// Copies qpdDropDownRect and offsets it by the content origin, so content at (0,50) with
		// an offset of (400,300) draws at (400,350).
		MenuGUI.DropDown(new Rect(qpdDropDownRect){x = insideRect.x + qpdDropDownRect.x, y = insideRect.y + qpdDropDownRect.y}, difficultyDDDefinition, styleRenderer);
		// Once the renderer reports a new pick, the list is closed and the flag cleared so the
		// next pick can be detected.
		if(styleRenderer.selectedNew)
		{
			difficultyDDDefinition.closed = true;
			styleRenderer.selectedNew = false;
		}
	}
	
	/// <summary>
	/// The toggle is checked only when setting equals Setting.TrueString, and the method returns
	/// TrueString or FalseString. Any other incoming string becomes FalseString on the first draw.
	/// </summary>
	string FeedBackOption(string name, string desc, string setting)
	{
		GUILayout.Space(10);
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
			
		GUILayout.Label(name, labelStyle);
		GUILayout.Label(desc, descLabelStyle);
		
		GUILayout.EndVertical();
		GUILayout.Space(20);
		if(GUILayout.Toggle(setting.Equals(Setting.TrueString), SettingButtonLabel))
		{
			setting = Setting.TrueString;
		}
		else
		{
			setting = Setting.FalseString;
		}
		GUILayout.EndHorizontal();
		GUILayout.Space(5);
		
		return setting;
	}
	
	/// <summary>
	/// The list fills the middle half of the width and starts 2*padding below the top, with its
	/// title in the band above it. With width 800 the list is drawn at x+200 and is 400 wide.
	/// </summary>
	private void DrawVideoOption(Rect insideRect)
	{
		
		int padding = 20;
		
		Rect listRect = new Rect(insideRect.x +insideRect.width/4f, insideRect.y+padding*2, insideRect.width/2f, insideRect.height-3*padding);
		
		// A copy, so that centering here leaves the shared labelStyle used by DisplayGeneral
		// unchanged.
		GUIStyle customLabelStyle = new GUIStyle( labelStyle );
		customLabelStyle.alignment = TextAnchor.MiddleCenter;
		Rect qualityLabelRect = new Rect(listRect.x, insideRect.y +padding, listRect.width, padding);
		
		GUI.Label(qualityLabelRect, QualitySettingsTitle, customLabelStyle);
		
		MenuGUI.List(listRect, qualityListDefinition, stringRenderer);
	}
	
	void Update ()
	{
	
	}
}
