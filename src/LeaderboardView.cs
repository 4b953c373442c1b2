/*
 * Draws a leaderboard screen with three tabs over a DataGrid of score rows and a fixed row for the
 * current user beneath it. The left panel is a sortable song list with a difficulty drop-down, or
 * on the song stats tab, a list of stat leaderboard names. The view holds no scores itself: a
 * controller fills Songs, LeaderboardNames, LeaderboardEntries and UserLeaderboardEntry, and reads
 * CurrentTab, CurrentSong, Difficulty and StatLeaderboardIndex. DrawContents raises
 * UpdateLeaderboardInfo when a tab, song, difficulty or stat name is newly chosen, so the
 * controller can refetch. UpdateLayout must run before drawing, since the tab and grid widths come
 * from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class LeaderboardView : View 
{
    /// <summary>
    /// NUM_TABS counts the tabs and drives both the tab loop and each tab's width; TabStrings needs
    /// one label per tab.
    /// </summary>
    public enum TABS
    {
        FRIENDS_SCORE,
        GLOBAL_SCORE,
        SONG_STATS,
        NUM_TABS
    }

    public ActionCallBack BackButtonPressed;
    public ActionCallBack UpdateLeaderboardInfo;
    
    public string[] TabStrings = new string[] { "", "", "" };
    private TABS curTab = TABS.GLOBAL_SCORE;

    private Texture2D btnImage;
    private GUIStyle mainTabStyle;

    private GUISkin leaderboardSkin;

    private MenuGUIAssets guiAssets;

    private DataGrid dataGrid;

    private Rect songListRect;
    private Rect songListHeaderRect;
    private Rect songListHeaderSortButtonRect;
    private bool songListAscending = true;

    private Rect leaderboardRect;

    private MenuGUI.ListDefinition songListDefinition;
    private MenuGUI.DropDownDefinition difficultyDDDefinition;
    private MenuGUI.DropDownDefinition modeDDDefinition;

    private StyleListItemRenderer styleRenderer;

    private StringListItemRenderer statCategoryRenderer;
    private StringListItemRenderer songTitleRenderer;

    private int songlistWidth = 190;
    private int leaderboardWidth = 700;
    private int leaderboardHeight = 450;
    private int headerHeight = 35;
    private int gapHeight = 60;
    private int gapWidth = 50;

    private MenuGUI.ListDefinition statLeaderboardNameListDefinition;

    /// <summary>
    /// ErrorMessage is drawn over the grid while HasError is set; Loading draws a loading box the
    /// same way.
    /// </summary>
    public string ErrorMessage = "";
    public bool HasError = false;
    public bool Loading = false;

    public ArrayList Songs
    {
        get
        {
            return this.songListDefinition.DataProvider;            
        }
        set
        {
            this.songListDefinition.DataProvider = value;
        }
    }
    public Song CurrentSong
    {
        // With nothing selected, selects the first song before reading; an empty song list gives
        // no song.
        get
        {
            if (this.songListDefinition.CurrentItem == null)
            {
                this.songListDefinition.currentIndex = 0;
            }
            SongLibraryController.SongProperty current = (SongLibraryController.SongProperty)this.songListDefinition.CurrentItem;
            return current == null ? null : current.song;
        }
        // Selects the list entry whose song Id matches the given song's Id; with duplicate Ids the
        // last match wins. When nothing matches and the list is not empty, the first song is
        // selected instead. A match that is a different object with the same Id is logged.
        set
        {
            bool found = false;
            foreach (SongLibraryController.SongProperty song in this.songListDefinition.DataProvider)
            {
                if (song.song.Id.Equals(value.Id))
                {
                    found = true;
                    this.songListDefinition.CurrentItem = song;
                    if (!ReferenceEquals(song.song, value))
                    {
                        Debug.Log(song.song);
                        Debug.Log(value);
                    }
                        
                }
            }
            if(!found && 0 < this.songListDefinition.DataProvider.Count)
            {
                Util.Debug_Log("COULDN'T FIND SONG IN VIEW");
                this.songListDefinition.CurrentItem = this.songListDefinition.DataProvider[0];
            }
        }
    }
    /// <summary>
    /// Uses the difficulty drop-down index as the Difficulty value directly, so the enum values are
    /// read as positions in the Easy, Medium, Hard, Expert list built in Awake.
    /// </summary>
    public Difficulty Difficulty
    {
        get
        {
            return (Difficulty)this.difficultyDDDefinition.currentIndex;
        }
        set
        {
            this.difficultyDDDefinition.currentIndex = (int)value;
        }
    }
    /// <summary>
    /// Always reports Mode.Band. Values assigned are not stored, and the mode drop-down built in
    /// Awake is not read.
    /// </summary>
    public Mode Mode
    {
        get
        {
            return Mode.Band;
        }
        set
        {
        }
    }
    
    void Awake()
    {
        songTitleRenderer = new StringListItemRenderer();
        statCategoryRenderer = new StringListItemRenderer();
        statLeaderboardNameListDefinition = new MenuGUI.ListDefinition();
        // Adds a DataGrid component to this object; DrawGrid positions and draws it each frame.
        dataGrid = (DataGrid)gameObject.AddComponent(typeof(DataGrid));

        windowWidth = 800;
        windowHeight = 600;

        // Finds the assets object by scene search rather than through MenuGUIAssets.Singleton; a
        // scene without one leaves guiAssets null for the lines below.
        guiAssets = (MenuGUIAssets)GameObject.FindObjectOfType(typeof(MenuGUIAssets));
        leaderboardSkin = guiAssets.leaderboardSkin;

        btnImage = guiAssets.buttonImage;


        statCategoryRenderer.boxStyle = guiAssets.menuSkin.box;
        statCategoryRenderer.itemStyle = guiAssets.leaderboardSkin.FindStyle("CategoryButton");
        statCategoryRenderer.currentItemStyle = guiAssets.leaderboardSkin.FindStyle("CurrentCategoryButton");

        songTitleRenderer.boxStyle = guiAssets.menuSkin.box;
        songTitleRenderer.itemStyle = guiAssets.listItemStyle;
        songTitleRenderer.currentItemStyle = guiAssets.currentListItemStyle;


        styleRenderer = new StyleListItemRenderer();
        styleRenderer.boxStyle = guiAssets.menuSkin.FindStyle("DropDownBoxStyle");
        styleRenderer.itemStyle = guiAssets.menuSkin.FindStyle("DropDownItemStyle");
        styleRenderer.labelStyle = leaderboardSkin.FindStyle("StrokeLabel");

        songListDefinition = new MenuGUI.ListDefinition();

        modeDDDefinition = new MenuGUI.DropDownDefinition();
        modeDDDefinition.arrowToggleStyle = guiAssets.arrowToggleStyle;
        modeDDDefinition.DataProvider = new ArrayList();
        modeDDDefinition.DataProvider.Add(leaderboardSkin.FindStyle("BandModeButton"));
        modeDDDefinition.DataProvider.Add(leaderboardSkin.FindStyle("DrumModeButton"));
        modeDDDefinition.DataProvider.Add(leaderboardSkin.FindStyle("MelodyModeButton"));
        modeDDDefinition.currentIndex = 0;
        modeDDDefinition.maxItemCount = 4;

        difficultyDDDefinition = new MenuGUI.DropDownDefinition();
        difficultyDDDefinition.arrowToggleStyle = guiAssets.arrowToggleStyle;
        difficultyDDDefinition.DataProvider = new ArrayList();
        difficultyDDDefinition.DataProvider.Add(leaderboardSkin.FindStyle("EasyDifficultyButton"));
        difficultyDDDefinition.DataProvider.Add(leaderboardSkin.FindStyle("MediumDifficultyButton"));
        difficultyDDDefinition.DataProvider.Add(leaderboardSkin.FindStyle("HardDifficultyButton"));
        difficultyDDDefinition.DataProvider.Add(leaderboardSkin.FindStyle("ExpertDifficultyButton"));
        difficultyDDDefinition.maxItemCount = 5;
        // Index 1 is the MediumDifficultyButton style.
        difficultyDDDefinition.currentIndex = 1;
    }

    void Update()
    {

    }

    public override void UpdateLayout()
    {
        base.UpdateLayout();
        mainTabStyle = guiAssets.menuSkin.FindStyle("TabToggleButton");
        // Each layout pass closes the difficulty drop-down.
        difficultyDDDefinition.closed = true;
        // The song list header sits one header height below gapHeight, leaving that slot for the
        // difficulty drop-down drawn at gapHeight in DrawContents. The list below it is the
        // leaderboard height less two header heights: 450 - 70 = 380.
        songListHeaderRect = new Rect(this.gapWidth + this.WindowRect.x, this.gapHeight + this.WindowRect.y + this.headerHeight, this.songlistWidth, this.headerHeight);
        songListRect = new Rect(songListHeaderRect.x, songListHeaderRect.y + this.headerHeight, this.songlistWidth, this.leaderboardHeight - 2 * this.headerHeight);
        leaderboardRect = new Rect(songListRect.x + this.songlistWidth + LayoutPadding, this.gapHeight + this.WindowRect.y, 0, this.leaderboardHeight);
        // Stretches the grid from its left edge to the window's right edge less padding. For
        // example, with a window at x 0, 800 wide, and padding 10, the grid starts at 50 + 190 +
        // 10 = 250 and gets 800 - 10 - 250 = 540.
        this.leaderboardWidth = (int)(this.WindowRect.x + this.WindowRect.width - LayoutPadding - leaderboardRect.x);
        leaderboardRect.width = this.leaderboardWidth;
    }

    public override void DrawContents()
    {
        GUI.skin = guiAssets.windowSkin;
        bool changed = false;
        // Each tab gets an equal share of the grid width, for example 540 / 3 = 180; x is set per
        // tab inside the loop.
        Rect tabRect = new Rect(0, this.WindowRect.y + LayoutPadding, this.leaderboardWidth / (int)TABS.NUM_TABS, this.headerHeight);
        for (int i = 0; i < (int)TABS.NUM_TABS; i++)
        {
            tabRect.x = this.leaderboardRect.x + tabRect.width * i;
            // GUI.Toggle returns true for the active tab too, so the second test keeps only a
            // switch to a different tab. A switch closes the drop-down and marks the frame as
            // changed.
            if (GUI.Toggle(tabRect, this.curTab == (TABS)i, TabStrings[i], this.mainTabStyle) && this.curTab != (TABS)i)
            {
                this.curTab = (TABS)i;
                this.difficultyDDDefinition.closed = true;
                changed = true;
            }
        }
        DrawGrid();
        if (this.Loading)
        {
            // Drawn after the grid, over its border rect, so it covers the rows.
            GUI.Box(dataGrid.borderRect, StringAssets.GetString(StringAssets.STRING.LOADING));
        }
        if (this.curTab == TABS.SONG_STATS)
        {
            DrawSongStatCategories();
        }
        else
        {
            // ListHeader returns the order the header now shows. A flip reverses a copy of the
            // song list, which then becomes the new Songs; nothing is sorted.
            bool order = MenuGUI.ListHeader(songListHeaderRect, songListAscending, StringAssets.GetString(StringAssets.STRING.LEADERBOARD_SONG_LIST_TITLE), guiAssets);
            if (order != songListAscending)
            {
                songListAscending = order;
                ArrayList songs = new ArrayList(Songs);
                songs.Reverse();
                Songs = songs;
            }
            MenuGUI.List(songListRect, this.songListDefinition, this.songTitleRenderer);
            MenuGUI.DropDown(new Rect(songListRect.x, this.gapHeight + this.WindowRect.y, this.songlistWidth, this.headerHeight), this.difficultyDDDefinition, this.styleRenderer);
        }
        // The selection flags are cleared only when a callback is set to receive them.
        if ((changed || this.styleRenderer.selectedNew || this.songTitleRenderer.selectedNew) && this.UpdateLeaderboardInfo != null)
        {
            this.styleRenderer.selectedNew = this.songTitleRenderer.selectedNew = false;
            this.UpdateLeaderboardInfo();
        }
        GUI.BeginGroup(ButtonBarRect);
        MenuGUI.CallbackButton(ButtonRect, BackButtonLabel, buttonStyle, BackButtonPressed);
        GUI.EndGroup();
    }

    void DrawGrid()
    {
        // The grid leaves playerRowHeight free at the bottom of the leaderboard rect for the
        // current user's row drawn below it.
        Rect rect = new Rect(this.leaderboardRect.x, this.leaderboardRect.y, this.leaderboardWidth, this.leaderboardRect.height - guiAssets.playerRowHeight);
        dataGrid.rect = rect;
        dataGrid.Draw();

        if (this.HasError)
        {
            GUI.Box(dataGrid.borderRect, this.ErrorMessage);
        }

        Rect currentPlayerRect = new Rect(rect.x, rect.y + rect.height, this.leaderboardWidth, guiAssets.playerRowHeight);

        GUI.Box(currentPlayerRect, "");
        Rect innerRowRect = new Rect(currentPlayerRect);

        // Insets the user row by listHeaderPadding on every side.
        innerRowRect.y += guiAssets.listHeaderPadding;
        innerRowRect.height -= 2f * guiAssets.listHeaderPadding;

        innerRowRect.x += guiAssets.listHeaderPadding;
        innerRowRect.width -= 2f * guiAssets.listHeaderPadding;
        // With no user entry set, only the empty box is drawn.
        if (this.userEntry != null)
        {
            DataGrid.RankPlayerRow(innerRowRect,
                               this.userEntry,
                               guiAssets.rankColumnWidth,
                               guiAssets.currentRowStyle,
                               guiAssets.labelStyle);
        }
    }
    
    public TABS CurrentTab
    {
        get
        {
            return this.curTab;
        }
        set
        {
            this.curTab = value;
        }
    }
    public int StatLeaderboardIndex
    {
        get
        {
            return this.statLeaderboardNameListDefinition.currentIndex;
        }
        // Any index outside the names list, including any index when the list is empty, clears the
        // selection to -1.
        set
        {
            if (value < this.statLeaderboardNameListDefinition.DataProvider.Count &&
                value >= 0)
            {
                this.statLeaderboardNameListDefinition.currentIndex = value;
            }
            else
            {
                this.statLeaderboardNameListDefinition.currentIndex = -1;
            }
        }
    }
    public ArrayList LeaderboardNames
    {
        set
        {
            this.statLeaderboardNameListDefinition.DataProvider = value;
        }
    }
    public DataGrid.RowEntry[] LeaderboardEntries
    {
        set
        {
            this.dataGrid.Entries = value;
        }
    }
    private DataGrid.RowEntry userEntry;
    public DataGrid.RowEntry UserLeaderboardEntry
    {
        set
        {
            this.userEntry = value;
        }
    }
    void DrawSongStatCategories()
    {
        // Takes the place of the song list and difficulty drop-down, spanning the full leaderboard
        // height from gapHeight.
        Rect rect = new Rect(this.gapWidth + this.WindowRect.x, this.gapHeight + this.WindowRect.y, this.songlistWidth, this.leaderboardHeight);

        MenuGUI.List(rect,
                     this.statLeaderboardNameListDefinition,
                     this.statCategoryRenderer);

        // Unlike the song list flags, this one is cleared whether or not a callback is set.
        if (this.statCategoryRenderer.selectedNew)
        {
            this.statCategoryRenderer.selectedNew = false;
            if (this.UpdateLeaderboardInfo != null)
            {
                this.UpdateLeaderboardInfo();
            }
        }
    }
    
    
    /// <summary>
    /// Renders difficulty choices whose data items are GUIStyles, each drawn as a styled button
    /// with its name stroked on top. Names come from diffStrings by position, so each index must be
    /// 0 to 3.
    /// </summary>
    public class StyleListItemRenderer : MenuGUI.IDropDownItemRenderer, MenuGUI.IListItemRenderer
    {
        public GUIStyle boxStyle;
        public GUIStyle itemStyle;
        private string[] diffStrings = new string[] {"EASY", "MEDIUM", "HARD", "EXPERT"};

        private float rowHeight = 30f;
        private GUIStyle backgroundStyle = new GUIStyle();
        private const int strokeThickness = 2;
        public GUIStyle labelStyle;

        public bool selectedNew = false;
        
        public GUIStyle BoxStyle
        {
            get
            {
                return this.boxStyle;
            }
        }
        public GUIStyle ItemStyle
        {
            get
            {
                return this.itemStyle;
            }
        }

        public void ListItem(Rect rowRect, MenuGUI.ListDefinition definition, int index)
        {
            GUIStyle itemStyle = (GUIStyle)definition.DataProvider[index];
            if (GUI.Button(rowRect, "", itemStyle))
            {
                // A click selects the row, sets selectedNew for DrawContents to read and closes
                // the list when it is a drop-down.
                definition.currentIndex = index;

                this.selectedNew = true;
                if (definition is MenuGUI.DropDownDefinition)
                {
                    ((MenuGUI.DropDownDefinition)definition).closed = true;
                }
            }
            StrokedLabel(rowRect, diffStrings[index], this.labelStyle);
        }
        
        /// <summary>
        /// Draws the closed drop-down header with the current item's active background. It also
        /// takes the row height from that texture, so RowHeight stays 30 until a header has been
        /// drawn.
        /// </summary>
        public void HeaderItem(Rect position, MenuGUI.ListDefinition definition)
        {
            GUIStyle activeStyle = ((GUIStyle)definition.CurrentItem);
            this.rowHeight = activeStyle.active.background.height;
            this.backgroundStyle.normal = activeStyle.active;
            GUI.Box(position, "", this.backgroundStyle);
            StrokedLabel(position, diffStrings[definition.currentIndex], this.labelStyle);
        }
        public float RowHeight
        {
            get
            {
                return this.rowHeight;
            }
            set
            {
                
            }
        }
        /// <summary>
        /// Draws the label eight times in black at each 2-pixel offset around position, then once
        /// in white at position, giving white text with a black outline. The style is copied, so
        /// the caller's text colour is unchanged.
        /// </summary>
        public static void StrokedLabel(Rect position, string label, GUIStyle style)
        {
            GUIStyle labelStyle = new GUIStyle(style);
            labelStyle.normal.textColor = Color.black;
            Rect labelRect = new Rect(position);
            labelRect.y = position.y - 2;
            labelRect.x = position.x - 2;
            GUI.Label(labelRect, label, labelStyle);
            labelRect.y = position.y + 2;
            labelRect.x = position.x - 2;
            GUI.Label(labelRect, label, labelStyle);
            labelRect.y = position.y + 2;
            labelRect.x = position.x + 2;
            GUI.Label(labelRect, label, labelStyle);
            labelRect.y = position.y - 2;
            labelRect.x = position.x + 2;
            GUI.Label(labelRect, label, labelStyle);
            labelRect.y = position.y;
            labelRect.x = position.x - 2;
            GUI.Label(labelRect, label, labelStyle);
            labelRect.y = position.y;
            labelRect.x = position.x + 2;
            GUI.Label(labelRect, label, labelStyle);
            labelRect.y = position.y + 2;
            labelRect.x = position.x;
            GUI.Label(labelRect, label, labelStyle);
            labelRect.y = position.y - 2;
            labelRect.x = position.x;
            GUI.Label(labelRect, label, labelStyle);
            labelRect.y = position.y;
            labelRect.x = position.x;
            labelStyle.normal.textColor = Color.white;
            GUI.Label(labelRect, label, labelStyle);
        }
        
    }
}
