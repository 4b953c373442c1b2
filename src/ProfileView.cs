/*
 * Shows a player profile with a back button bar, the user image and name, four stat lines, and a
 * level graphic with experience text at the top right. The stats are strings appended to their
 * labels. ExperienceLabel is a format string filled with the current and needed points. Level and
 * NextLevelPercentage pass straight through to the level graphic definition, which Awake creates.
 */
using UnityEngine;

public class ProfileView : View
{
	public View.ActionCallBack BackButtonPressedCallBack;

	public string SongsInLibraryLabel = "";
	public string SongsCompletedLabel = "";
	public string HighestNoteStreakLabel = "";
	public string TotalPointsEarnedLabel = "";
	public string ExperienceLabel = "";
	
	Leveling.LevelGraphicDefinition levelDefinition;
	
	GUIStyle usernameStyle;
	GUIStyle labelStyle;
	
	public string SongsInLibrary = "0";
	public string SongsCompleted = "0";
	public string HighestNoteStreak = "0";
	public string TotalPointsEarned = "0";
	
	public int CurrentExperiencePoints = 0;
	public int NeededExperiencePoints = 0;
	
	public string UserName = "";
	
	public Texture2D UserImage;
    
	public string Message = "";
	
	void Awake()
	{
		windowWidth = 800;
		windowHeight = 600;
		
		// The styles are copies, so the alignment change below stays local to this view.
		usernameStyle = new GUIStyle(MenuGUIAssets.Singleton.menuSkin.FindStyle("UserNameLabel"));
		labelStyle = new GUIStyle(MenuGUIAssets.Singleton.menuSkin.label);
		
		labelStyle.alignment = TextAnchor.LowerLeft;
		
		levelDefinition = new Leveling.LevelGraphicDefinition();
	}
	
	/// <summary>
	/// Usable only after Awake, because levelDefinition is created there.
	/// </summary>
	public float NextLevelPercentage
	{
		set
		{
			levelDefinition.NextLevelPercentage = value;
		}
		get
		{
			return levelDefinition.NextLevelPercentage;
		}
	}
	
	public int Level
	{
		set
		{
			levelDefinition.Level = value;
		}
		get
		{
			return levelDefinition.Level;
		}
	}
	
	public override void DrawContents ()
	{
		GUI.BeginGroup(ButtonBarRect);
		// back Button
		MenuGUI.CallbackButton(ButtonRect, BackButtonLabel, buttonStyle, BackButtonPressedCallBack);
		GUI.EndGroup();
		
		
		GUI.skin = MenuGUIAssets.Singleton.windowSkin;
		
		int padding = 50;
		
		GUI.Box(ContentRect, "");
		
		// Coordinates inside the group are relative to ContentRect, so the image is drawn at
		// (30,50) within it.
		GUI.BeginGroup(ContentRect);
		
		Rect imageRect = new Rect(30, padding, 100, 100);
		// The name spans from just right of the image to the horizontal middle of the content.
		Rect nameRect = new Rect(5 + imageRect.x + imageRect.width, imageRect.y, 0, imageRect.height);
		nameRect.width = ContentRect.width/2 - nameRect.x;
		GUI.Label(nameRect, UserName, usernameStyle);
		if(UserImage != null)
			GUI.DrawTexture(imageRect, UserImage);
		
		GUI.skin = MenuGUIAssets.Singleton.menuSkin;
		
		// imageRect is reused for the stat lines: the first starts 50 below the image at y 200,
		// then every 50 pixels (30 high plus a 20 gap) at 250, 300 and 350.
		imageRect.y = imageRect.y + imageRect.height + 50;
		imageRect.height = 30;
		imageRect.width = 400;
		GUI.Label(imageRect, SongsInLibraryLabel + SongsInLibrary.ToString(), labelStyle);
		
		imageRect.y = imageRect.y + imageRect.height + 20;
		GUI.Label(imageRect, SongsCompletedLabel + SongsCompleted.ToString(), labelStyle);
		
		imageRect.y = imageRect.y + imageRect.height + 20;
		GUI.Label(imageRect, HighestNoteStreakLabel + HighestNoteStreak.ToString(), labelStyle);
		
		imageRect.y = imageRect.y + imageRect.height + 20;
		GUI.Label(imageRect, TotalPointsEarnedLabel + TotalPointsEarned.ToString(), labelStyle);
		
		Rect levelRect = new Rect(MenuGUIAssets.Singleton.ProfileLevelBGRect);
		// The level graphic is right-aligned at the top of the content, with its size taken from
		// ProfileLevelBGRect.
		levelRect.x = ContentRect.width - levelRect.width; 
		levelRect.y = 0;
		levelDefinition.Position = levelRect;
		levelDefinition.angle = 0;
		

		Leveling.LevelGraphic(levelDefinition);
        // The experience text goes in the right half, just below the level graphic.
        Rect xpRect = new Rect(ContentRect.width / 2f + 20, levelRect.height, ContentRect.width / 2f - 40, 75);
        GUI.Label(xpRect, string.Format(ExperienceLabel, CurrentExperiencePoints, NeededExperiencePoints));
		GUI.EndGroup();
	}
	
}
