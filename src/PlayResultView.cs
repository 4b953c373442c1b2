/*
 * Extends the shared song result screen. The column rect returned by DrawResult is filled with a
 * friends leaderboard box, a global leaderboard box and a button, and a level graphic with
 * experience text is drawn in the top-right corner. The caller sets the entry arrays. A null array
 * shows "Loading...", and any length other than three shows "Data Not Available". Setting
 * LeaderboardAvailable to false forces both boxes into the "Data Not Available" state.
 */
using UnityEngine;

public class PlayResultView : GameResultView 
{	
	/// <summary>
	/// Row sizes for LeaderboardBox; the middle row uses USER_HEIGHT.
	/// </summary>
	const float RANK_COLUMN_WIDTH = 40f;
	
	const float OPPONENT_ROW_HEIGHT = 44f;
	
	const float USER_HEIGHT = 60f;
	
	public View.ActionCallBack LeaderboardButtonCallBack;
	
	public string LeaderboardButtonLabel = "VIEW LEADERBOARDS";
	
	public string FriendsLeaderboardTitleLabel = "FRIENDS LEADERBOARDS";
	public string GlobalLeaderboardTitleLabel = "GLOBAL LEADERBOARDS";
	public string PreviousBestLabel = "PREVIOUS BEST:";
	
	//Leveling BarInformation
	
	Rect _levelBGRect;
	Leveling.LevelGraphicDefinition _levelDefinition;
	GUIStyle _experienceTextStyle;
	
	GUIStyle _rowLabelStyle;
	GUIStyle _currentRowStyle;
	GUIStyle _rowStyle;
	
	
	//Data sources
	private DataGrid.RowEntry[] _friendsEntries;
	private DataGrid.RowEntry[] _globalEntries;
	
	/// <summary>
	/// When false, both boxes get an empty array and show "Data Not Available".
	/// </summary>
	public bool LeaderboardAvailable = true;
	
	public DataGrid.RowEntry[] FriendsEntries
	{
		get{return _friendsEntries;}
		set{  _friendsEntries = value; 
		}
		
	}
	
	public DataGrid.RowEntry[] GlobalEntries
	{
		get{ return _globalEntries;}
		set{_globalEntries = value; }
		
	}
	
	void Awake()
	{
		windowWidth = 900;
		windowHeight = 600;
		
		_levelDefinition = new Leveling.LevelGraphicDefinition();
		AssignAssets();
		_rowLabelStyle = MenuGUIAssets.Singleton.labelStyle;
		_currentRowStyle = MenuGUIAssets.Singleton.currentRowStyle;
		_rowStyle = MenuGUIAssets.Singleton.rowStyle;
		// Copied so that centering the experience text does not change the shared SmallLabel
		// style.
		_experienceTextStyle = new GUIStyle(MenuGUIAssets.Singleton.windowSkin.FindStyle("SmallLabel"));
		_experienceTextStyle.alignment = TextAnchor.UpperCenter;
	}

	public override void DrawContents()
	{
		Rect column = DrawResult(3, true);
		// The bottom 40 pixels hold the button, and the two boxes split the rest minus two gaps. A
		// height of 400 with LABEL_GAP 10 gives (400-40-20)/2 = 170.
		float boxHeight = (column.height - 40 - 2 * LABEL_GAP) / 2;
		DataGrid.RowEntry[] noEntries = new DataGrid.RowEntry[0];
		LeaderboardBox(new Rect(column.x, column.y, column.width, boxHeight), FriendsLeaderboardTitleLabel, LeaderboardAvailable ? _friendsEntries : noEntries);
		LeaderboardBox(new Rect(column.x, column.y + boxHeight + LABEL_GAP, column.width, boxHeight), GlobalLeaderboardTitleLabel, LeaderboardAvailable ? _globalEntries : noEntries);
		MenuGUI.CallbackButton(new Rect(column.x, column.y + column.height - 40, column.width, 40), LeaderboardButtonLabel, buttonStyle, LeaderboardButtonCallBack);
		
		// A 120-pixel square at the top-right of insideRec; the experience label below it extends
		// 100 pixels further left.
		_levelBGRect = new Rect(insideRec.x + insideRec.width - 120, insideRec.y, 120, 120);
		_levelDefinition.Position = _levelBGRect;
		// Level and progress are read from GameDataScript's state after the song finished.
		_levelDefinition.Level = GameDataScript.currentLevelAfterCompletingSong;
		_levelDefinition.NextLevelPercentage = GameDataScript.currentLevelPercentAfterCompletingSong;
		Leveling.LevelGraphic(_levelDefinition);
		GUI.Label(new Rect(_levelBGRect.x - 100, _levelBGRect.y + _levelBGRect.height, _levelBGRect.width + 100, 40), string.Format(ExperienceLabel, CurrentExperiencePoints, NeededExperiencePoints), _experienceTextStyle);
	}
	
	void LeaderboardBox(Rect position, string label, DataGrid.RowEntry[] items)
	{
		
		GUI.Box(position, "");
		float width = position.width - 20;
		float height = 22;
		Rect labelRect = new Rect(position.x + 10, position.y, width, height);
		GUI.Label(labelRect, label, detailHeaderStyle);
		
		if(items == null)
		{
			GUI.Label(position, "Loading...", detailHeaderStyle);
		}
		else if(items.Length != 3)
		{
			GUI.Label(position, "Data Not Available", detailHeaderStyle);
		}
		else
		{
			// The three rows total 44+60+44 = 148 and are centered in the space below the header
			// minus 10. A box 250 high puts the first row at y + 22 + 35 = y + 57.
			float y = position.y + height + (position.height - height - 10 - (OPPONENT_ROW_HEIGHT*2) - USER_HEIGHT)/2;
			Rect rowRect = new Rect(position.x + 10, y, position.width - 20, OPPONENT_ROW_HEIGHT);
			DataGrid.RankPlayerRow(rowRect, items[0], RANK_COLUMN_WIDTH, _rowStyle, _rowLabelStyle);
			rowRect.y += OPPONENT_ROW_HEIGHT;
			rowRect.height = USER_HEIGHT;
			DataGrid.RankPlayerRow(rowRect, items[1], RANK_COLUMN_WIDTH, _currentRowStyle, _rowLabelStyle);
			rowRect.y += USER_HEIGHT;
			rowRect.height = OPPONENT_ROW_HEIGHT;
			DataGrid.RankPlayerRow(rowRect, items[2], RANK_COLUMN_WIDTH, _rowStyle, _rowLabelStyle);
		}
	}
}
