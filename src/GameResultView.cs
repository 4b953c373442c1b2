/*
 * Draws an end-of-song results screen from a GameDataScript. It shows a header with title, artist
 * and difficulty icon, a box of note counts, a score line, a performance box and three callback
 * buttons. AssignAssets must run first to load icons and styles, and UpdateLayout sets insideRec,
 * which DrawResult splits into equal columns. DrawResult fills two columns and returns the rect of
 * the next one, leaving it to a subclass to draw there. Every value row goes through LabelValue.
 */
using System;
using UnityEngine;
public class GameResultView : View 
{
	public const float LABEL_GAP = 10f;
	private const float TEXT_BOX_WIDTH = 275;
	private const float TEXT_BOX_OFFSET = 280f;
	public string NoteCountLabel;
	public string HitLabel;
	public string MissedLabel;
	public string TotalLabel;
	public string ScoreLabel;
	public string DidNotFinishLabel;
	public string GradeLabel;
	public string LongestStreakLabel;
	public string PerformanceBonusLabel;
	public string ExperienceGainedLabel;
	public string ExperienceLabel = "{0}/{1}";
	
	
	
	protected Texture2D subHeaderImage;
	protected Texture2D btnImage;
	protected GUIStyle headerTextStyle;
	protected GUIStyle detailHeaderStyle;
	protected GUIStyle detailLabelStyle;
	protected GUIStyle detailValueStyle;
	
	protected GUIStyle scoreLabelStyle;
	protected GUIStyle scoreValueStyle;
	
	/// <summary>
	/// Holds one icon per difficulty, in Easy, Medium, Hard, Expert order; DifficultyLevel is an
	/// index into this array.
	/// </summary>
	protected Texture2D[] difficultyIcon;
	
	protected Rect insideRec;
	
	private GameDataScript gameDataScript;
	
	public int CurrentExperiencePoints = 4000;
	
	public int NeededExperiencePoints = 3000;
	public bool drawSuccess = true;
	
	public ActionCallBack RightButtonPressed;
	public ActionCallBack CenterButtonPressed;
	public ActionCallBack LeftButtonPressed;
	
	public string RightButtonLabel = "";
	public string CenterButtonLabel = "";
	public string LeftButtonLabel = "";
	
	
	public GameDataScript GameDataScript
	{
		get
		{
			return gameDataScript;
		}
		set
		{
			gameDataScript = value;
		}
	}
	
	
	/// <summary>
	/// The getter finds the current texture's position in difficultyIcon and gives -1 when no level
	/// has been set. The setter indexes the array, so it needs AssignAssets to have run and a value
	/// from 0 to 3, or it throws.
	/// </summary>
	public int DifficultyLevel
	{
		get
		{
			return Array.IndexOf(difficultyIcon, difficultyTexture);
		}
		set
		{
			difficultyTexture = difficultyIcon[(int)value];
		}
	}
	
	protected Texture2D difficultyTexture;
	
	protected void AssignAssets()
	{
		difficultyIcon = new Texture2D[4];
			
		difficultyIcon[0] = MenuGUIAssets.Singleton.menuSkin.FindStyle("EasyDifficultyButton").active.background;
		difficultyIcon[1] = MenuGUIAssets.Singleton.menuSkin.FindStyle("MediumDifficultyButton").active.background;
		difficultyIcon[2] = MenuGUIAssets.Singleton.menuSkin.FindStyle("HardDifficultyButton").active.background;
		difficultyIcon[3] = MenuGUIAssets.Singleton.menuSkin.FindStyle("ExpertDifficultyButton").active.background;
		
		subHeaderImage = MenuGUIAssets.Singleton.menuSkin.FindStyle("MDSongInfoStyle").normal.background;
		btnImage = MenuGUIAssets.Singleton.buttonImage;
		
		
		headerTextStyle = MenuGUIAssets.Singleton.menuSkin.FindStyle("MDSongInfoTextStyle");
		// This changes the skin's own style in place. The detail and score styles below are
		// copies, so their alignment changes stay local.
		headerTextStyle.alignment = TextAnchor.MiddleCenter;
		
		detailLabelStyle = new GUIStyle(MenuGUIAssets.Singleton.windowSkin.FindStyle("BoldLabel"));
		detailLabelStyle.alignment = TextAnchor.MiddleLeft;
		detailValueStyle = new GUIStyle(MenuGUIAssets.Singleton.windowSkin.FindStyle("BoldLabel"));
		detailValueStyle.alignment = TextAnchor.MiddleRight;
		detailHeaderStyle = new GUIStyle(MenuGUIAssets.Singleton.windowSkin.FindStyle("BoldLabel"));
		detailHeaderStyle.alignment = TextAnchor.MiddleCenter;

		scoreLabelStyle = new GUIStyle(MenuGUIAssets.Singleton.windowSkin.FindStyle("LargeBoldLabel"));
		scoreLabelStyle.alignment = TextAnchor.MiddleLeft;
		scoreValueStyle = new GUIStyle(MenuGUIAssets.Singleton.windowSkin.FindStyle("LargeBoldLabel"));
		scoreValueStyle.alignment = TextAnchor.MiddleRight;
		
	}
	
	protected void DrawScore(Rect position)
	{
		string scoreText;
		// A run that did not finish shows DidNotFinishLabel where the score would be.
		if (drawSuccess)
		{
			scoreText = StringAssets.CommaFormatNumber(gameDataScript.score);
		}
		else
		{
			scoreText = DidNotFinishLabel;
		}
		LabelValue(position, ScoreLabel, scoreText, scoreLabelStyle, scoreValueStyle);
	}
	
	protected void DrawNoteBox(Rect noteBox)
	{
		GUI.Box(noteBox, "");
		
		// Splits the box height less LABEL_GAP into four rows: header, hit, missed and total. For
		// example, a 210-high box gives rows 50 pixels high, each inset 10 on the left and 20
		// narrower than the box.
		float width = noteBox.width - 20;
		float height = noteBox.height - LABEL_GAP;
		float offset = height/4;
		
		Rect row = new Rect(noteBox.x+LABEL_GAP, noteBox.y, width, offset);
		
		GUI.Label(row, NoteCountLabel, detailHeaderStyle);
		
		row.y += offset;
		LabelValue(row, HitLabel, StringAssets.CommaFormatNumber(gameDataScript.hitNote), detailLabelStyle, detailValueStyle);
		row.y += offset;
		LabelValue(row, MissedLabel, StringAssets.CommaFormatNumber(gameDataScript.missedNote), detailLabelStyle, detailValueStyle);
		
		row.y += offset;
		LabelValue(row, TotalLabel, StringAssets.CommaFormatNumber(gameDataScript.totalNote), detailLabelStyle, detailValueStyle);
		
	}
	
	protected void DrawScoreBox(Rect scoreRec, bool showExperienceGained)
	{
		GUI.Box(scoreRec, "");
		
		float width = scoreRec.width - 20;
		float height = scoreRec.height - LABEL_GAP;
		float offset = 0;
		// Adding the experience row makes five rows instead of four, so each row gets a fifth of
		// the height rather than a quarter.
		if (showExperienceGained)
		{
			offset = height/5;
		}
		else
		{
			offset = height/4;
		}
		
		Rect row = new Rect(scoreRec.x + LABEL_GAP, scoreRec.y, width, offset);
		
		GUI.Label(row, "PERFORMANCE", detailHeaderStyle);
		
		row.y += offset;
		LabelValue(row, GradeLabel, gameDataScript.accuracy.ToString()+"%", detailLabelStyle, detailValueStyle);
		
		row.y += offset;
		LabelValue(row, LongestStreakLabel, StringAssets.CommaFormatNumber(gameDataScript.logestStreak), detailLabelStyle, detailValueStyle);
		
		row.y += offset;
		LabelValue(row, PerformanceBonusLabel, StringAssets.CommaFormatNumber(gameDataScript.performanceBonus), detailLabelStyle, detailValueStyle);
		
		if (showExperienceGained)
		{
			row.y += offset;
			LabelValue(row, ExperienceGainedLabel, StringAssets.CommaFormatNumber(gameDataScript.experienceGain), detailLabelStyle, detailValueStyle);
		}
	}
	
	public override void UpdateLayout()
	{
		base.UpdateLayout();
		insideRec = ContentRect;
	}
	
	protected Rect DrawResult(int columns, bool showExperienceGained)
	{
		GUI.skin = MenuGUIAssets.Singleton.windowSkin;
		// The header is TEXT_BOX_OFFSET plus TEXT_BOX_WIDTH wide (555 pixels) and 170 high. The
		// difficulty icon fills its left part, to the left of the text that SubHeader places.
		Rect header = new Rect(insideRec.x, insideRec.y, TEXT_BOX_OFFSET + TEXT_BOX_WIDTH, 170);
		SubHeader(header, subHeaderImage, gameDataScript.songTitle, gameDataScript.artistName, headerTextStyle);
		GUI.DrawTexture(new Rect(header.x + LABEL_GAP, header.y + 40, TEXT_BOX_OFFSET - 2 * LABEL_GAP, 90), difficultyTexture, ScaleMode.ScaleToFit);
		
		// Shares the inner width among the columns after the gaps. For example, 760 wide with 3
		// columns gives (760 - 20) / 3, about 246.7 each.
		float width = (insideRec.width - (columns - 1) * LABEL_GAP) / columns;
		Rect column = new Rect(insideRec.x, header.y + header.height + LABEL_GAP, width, insideRec.height - header.height - LABEL_GAP);
		// The note box stops 50 pixels short of the column bottom, where the 40-high score row is
		// drawn.
		DrawNoteBox(new Rect(column.x, column.y, width, column.height - 50));
		DrawScore(new Rect(column.x, column.y + column.height - 40, width, 40));
		column.x += width + LABEL_GAP;
		DrawScoreBox(column, showExperienceGained);
		// Moves to the third column, whose rect is returned so a caller can fill it.
		column.x += width + LABEL_GAP;
		
		// Inside the group, coordinates are relative to the button bar, so the centre and right
		// buttons are placed from its width alone.
		GUI.BeginGroup(ButtonBarRect);
		Rect button = new Rect(ButtonRect);
		MenuGUI.CallbackButton(button, LeftButtonLabel, buttonStyle, LeftButtonPressed);
		button.x = (ButtonBarRect.width - button.width) / 2;
		MenuGUI.CallbackButton(button, CenterButtonLabel, buttonStyle, CenterButtonPressed);
		button.x = ButtonBarRect.width - button.width;
		MenuGUI.CallbackButton(button, RightButtonLabel, buttonStyle, RightButtonPressed);
		GUI.EndGroup();
		return column;
	}
	
	public void SubHeader(
		Rect position, Texture2D subHeaderImage, string title, 
		string artist, GUIStyle labelStyle)
	{
		GUI.DrawTexture(position, subHeaderImage, ScaleMode.ScaleToFit);
		
		// Title and artist are drawn over the header image, TEXT_BOX_OFFSET from its left edge, at
		// fixed heights of 90 and 126.
		Rect titleRect = new Rect(position.x + TEXT_BOX_OFFSET, position.y + 90, TEXT_BOX_WIDTH, 40);
		MenuGUI.ScrollingLabel(titleRect, 
							   title, 
			                   labelStyle);
		
		Rect artistRect = new Rect(position.x + TEXT_BOX_OFFSET, position.y + 126, TEXT_BOX_WIDTH, 40);
		MenuGUI.ScrollingLabel(artistRect, 
							   artist, 
			                   labelStyle);
	}
	
	public static void LabelValue(
		Rect position, string label, string value,
		GUIStyle labelStyle, GUIStyle valueStyle)
	{
		// Both labels share one rect; the caller's styles align the label left and the value
		// right, so the two sit at opposite ends.
		GUI.Label(position, label, labelStyle);
		
		GUI.Label(position, value, valueStyle);
	}
}
