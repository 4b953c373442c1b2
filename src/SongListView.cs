/*
 * Draws a three-column song browser (genre, artist, title) with sortable column headers and back,
 * add-song and play buttons inside the View window. UpdateLayout splits ContentRect into the three
 * columns and the button bar into three slots. On each GUI pass, DrawContents reads header toggles
 * and list clicks, calls SortListDefinitionsImp to re-sort or refilter when an order changes or a
 * genre or artist is picked, and fires the callbacks. Selection state lives in the three
 * ListDefinition objects: CurrentSong comes from the title list's current item, and setting it
 * walks parentProperty upward to select the artist and genre. Awake must run before layout or
 * drawing, because it finds the assets and creates the renderers and list definitions.
 */
using System;
using UnityEngine;

public class SongListView : View {
    /// <summary>
    /// When true, the add-song button is hidden and the title renderer's canEdit is false, so the
    /// current row shows no edit or download button.
    /// </summary>
    public bool QuickPlay = false;
    /// <summary>
    /// Cached HasOggFile of the current song, kept in step with titleRenderer.songHasOggFile; the
    /// play button is enabled only while this is true and a song is selected.
    /// </summary>
    private bool _songHasOggFile = false;
    public ActionCallBack SongSelectedCallback;
    public ActionCallBack EditButtonPressed;
    public ActionCallBack PlayButtonPressed;
    public ActionCallBack AddSongButtonPressed;
    public ActionCallBack ChallengeButtonPressed;
    public ActionCallBack BackButtonPressed;
    /// <summary>
    /// Receives the song whose row Last.fm button was pressed, forwarded from the title renderer by
    /// TitleRenderer_LastfmButtonPressedCallBack.
    /// </summary>
    public ViewController.SongResultCallBack LastfmButtonPressed;

    public string StartButtonLabel = "";
    public string AddSongButtonLabel = "";
    public string LastfmButtonLabel = "";
    public string TitleHeaderLabel = "";
    public string ArtistHeaderLabel = "";
    public string GenreHeaderLabel = "";

    public object CurrentEditItem;
    
    private Vector2 genreScrollPosition;
    private Vector2 titleScrollPosition;
    private Vector2 artistScrollPosition;

    private Rect btnChallengeRect;
    private Rect btnAddSongRect;
    private Rect btnPlayRect;
    private int btnHeight;
    private int btnWidth;
    private int btnStartY;
    private int btnStartX;

    private Rect genreListTitleRect;
    private Rect statusListTitleRect;
    private Rect titleListTitleRect;
    private Rect artistListTitleRect;
    private int genreWidth;
    private int titleWidth;
    private int artistWidth;

    private int songlistHeight;
    private int songListStartY;
    private int songListStartX;
    private int songListTitleHeight;
    private Rect genreListRect;
    private Rect songTitleRect;
    private Rect artistRect;

    /// <summary>
    /// Sort directions shown in the column headers; DrawContents stores the value each header
    /// returns and treats any change as a request to re-sort.
    /// </summary>
    public bool artistAscendOrder = true;
    public bool titleAscendOrder = true;
    public bool genreAscendOrder = true;

    private Rect btnBackRect;

    private MenuGUIAssets guiAssets;
    /// <summary>
    /// Invoked by DrawContents to rebuild the three lists after a header toggle or a genre or
    /// artist pick; while it is null, those clicks only change local fields.
    /// </summary>
    public ActionCallBack SortListDefinitionsImp;
    public MenuGUI.ListDefinition artistListDefinition;
    public MenuGUI.ListDefinition titleListDefinition;
    public MenuGUI.ListDefinition genreListDefinition;
    /// <summary>
    /// Text of the last genre clicked in the genre list; setting CurrentSong to a found song resets
    /// it to null.
    /// </summary>
    private string currentGenre;
    private string currentArtist;

    /// <summary>
    /// Forwards to a static field of the nested renderer, so the label is shared by every
    /// SongPropertyListTitleItemRenderer, not just this view's.
    /// </summary>
    public string ListDownloadButtonLabel
    {
        get
        {
            return SongPropertyListTitleItemRenderer.DownloadButtonLabel;
        }
        set
        {
            SongPropertyListTitleItemRenderer.DownloadButtonLabel = value;
        }
    }
    public string ListEditButtonLabel
    {
        get
        {
            return SongPropertyListTitleItemRenderer.EditButtonLabel;
        }
        set
        {
            SongPropertyListTitleItemRenderer.EditButtonLabel = value;
        }
    }

    public string CurrentGenre {
        get {
            return currentGenre;
        }
    }

    public string CurrentArtist {
        get {
            return currentArtist;
        }
    }

    /// <summary>
    /// Returns the song behind the title list's current item, or null when the list is missing,
    /// nothing is selected, or the current item is not a SongProperty.
    /// </summary>
    public Song CurrentSong {
        get {
            if( titleListDefinition != null ) {
                object item = titleListDefinition.GetCurrentItem();
                if( item is SongLibraryController.SongProperty ) {
                    return ( item as   SongLibraryController.SongProperty ).song;
                }
            }
            return null;
        }
        // The ogg flags are cleared first, so a null value or a song not in the list leaves the
        // play button disabled.
        set {
            if( titleRenderer != null ) {
                titleRenderer.songHasOggFile = false;
            }
            _songHasOggFile = false;
            if( titleListDefinition == null ) {
                return;
            }

            if( value == null ) {
                titleListDefinition.CurrentItem = null;
                artistListDefinition.CurrentItem = null;
                genreListDefinition.CurrentItem = null;
                return;
            }
            SongLibraryController.SongProperty songProperty = null;
            // Matches by song Id rather than by reference; if several entries share an Id, the
            // last match wins.
            foreach( SongLibraryController.SongProperty s in titleListDefinition.DataProvider ) {
                if( s.song.Id.Equals( value.Id ) ) {
                    songProperty = s;
                }
            }
            if( songProperty != null ) {
                titleRenderer.songHasOggFile = value.HasOggFile;
                _songHasOggFile = value.HasOggFile;
                titleListDefinition.CurrentItem = songProperty;
                titleListDefinition.CenterOnCurrent = true;
                // Genre and artist picks are tracked only for clicks, so a selection made through
                // the setter clears them.
                this.currentArtist = null;
                this.currentGenre = null;
                // Title properties hang under artist properties, which hang under genre
                // properties, so the parent chain gives the matching artist and genre entries to
                // select and center on.
                SongLibraryController.SongProperty artistProperty = songProperty.parentProperty;
                if( artistListDefinition != null ) {
                    artistListDefinition.CurrentItem = artistProperty;
                    artistListDefinition.CenterOnCurrent = true;
                }
                SongLibraryController.SongProperty genreProperty = artistProperty.parentProperty;
                if( genreListDefinition != null ) {
                    genreListDefinition.CurrentItem = genreProperty;
                    genreListDefinition.CenterOnCurrent = true;
                }
            }
        }
    }

    public override bool Visible {
        get {
            return base.Visible;
        }
        // Before showing or hiding, the item renderer's pending click is cleared and the ogg flags
        // are refreshed from the current song, so a stale click or a changed song does not carry
        // over.
        set {
            if( itemRenderer != null ) {
                itemRenderer.selectedNew = false;
            }
            if( CurrentSong == null ) {
                if( titleRenderer != null ) {
                    titleRenderer.songHasOggFile = false;
                }
                _songHasOggFile = false;
            } else {
                if( titleRenderer != null ) {
                    titleRenderer.songHasOggFile = CurrentSong.HasOggFile;
                }
                _songHasOggFile = CurrentSong.HasOggFile;
            }
            base.Visible = value;
        }
    }

    private StringListItemRenderer itemRenderer;
    private SongPropertyListTitleItemRenderer titleRenderer;

    /// <summary>
    /// Needs a MenuGUIAssets object in the scene; without one, FindObjectOfType returns null and
    /// the style reads below throw. The genre and artist lists share itemRenderer, and the title
    /// list has its own renderer.
    /// </summary>
    void Awake() {
        guiAssets = (MenuGUIAssets)FindObjectOfType( typeof( MenuGUIAssets ) );
        titleRenderer = new SongPropertyListTitleItemRenderer();
        titleRenderer.boxStyle = guiAssets.menuSkin.box;
        titleRenderer.itemStyle = guiAssets.listItemStyle;
        titleRenderer.currentItemStyle = guiAssets.currentListItemStyle;
        titleRenderer.detailButtonStyle = guiAssets.detailButtonStyle;
        titleRenderer.LastfmButtonStyle = MenuGUIAssets.Singleton.menuSkin.FindStyle( "LastfmButton" );
        titleRenderer.LastfmButtonPressed = new ViewController.SongResultCallBack( TitleRenderer_LastfmButtonPressedCallBack );

        itemRenderer = new StringListItemRenderer();
        itemRenderer.boxStyle = guiAssets.menuSkin.box;
        itemRenderer.itemStyle = guiAssets.listItemStyle;
        itemRenderer.currentItemStyle = guiAssets.currentListItemStyle;

        genreListDefinition = new MenuGUI.ListDefinition();
        artistListDefinition = new MenuGUI.ListDefinition();
        titleListDefinition = new MenuGUI.ListDefinition();
    }

    /// <summary>
    /// The back button sits at the left edge of the bar, add-song is centered, and play is at the
    /// right edge. Genre and artist each take 28% of the content width, and title gets the rest
    /// minus two 10-unit gaps; with a width of 900, genre and artist are 252 each and title is
    /// 900-504-20 = 376.
    /// </summary>
    public override void UpdateLayout() {
        base.UpdateLayout();
        btnWidth = (int)ButtonRect.width;
        btnHeight = (int)ButtonRect.height;
        btnStartX = (int)ButtonBarRect.x;
        btnStartY = (int)ButtonBarRect.y;
        btnBackRect = new Rect( btnStartX, btnStartY, btnWidth, btnHeight );
        btnAddSongRect = new Rect( btnStartX + ( ButtonBarRect.width - btnWidth ) / 2, btnStartY, btnWidth, btnHeight );
        btnPlayRect = new Rect( btnStartX + ButtonBarRect.width - btnWidth, btnStartY, btnWidth, btnHeight );

        int gap = 10;
        songListStartX = (int)ContentRect.x;
        songListStartY = (int)ContentRect.y;
        songListTitleHeight = (int)guiAssets.listHeaderHeight;
        // List bodies start below the header row, so their height excludes it.
        songlistHeight = (int)ContentRect.height - songListTitleHeight;
        genreWidth = artistWidth = (int)( ContentRect.width * 0.28f );
        titleWidth = (int)ContentRect.width - genreWidth - artistWidth - 2 * gap;
        genreListTitleRect = new Rect( songListStartX, songListStartY, genreWidth, songListTitleHeight );
        artistListTitleRect = new Rect( genreListTitleRect.x + genreWidth + gap, songListStartY, artistWidth, songListTitleHeight );
        titleListTitleRect = new Rect( artistListTitleRect.x + artistWidth + gap, songListStartY, titleWidth, songListTitleHeight );
        genreListRect = new Rect( genreListTitleRect.x, songListStartY + songListTitleHeight, genreWidth, songlistHeight );
        artistRect = new Rect( artistListTitleRect.x, genreListRect.y, artistWidth, songlistHeight );
        songTitleRect = new Rect( titleListTitleRect.x, genreListRect.y, titleWidth, songlistHeight );
    }

    public override void DrawContents() {
        GUI.skin = guiAssets.windowSkin;

        // ListHeader returns the order after any click, so comparing it with the stored value
        // detects a toggle.
        bool order = MenuGUI.ListHeader( genreListTitleRect, genreAscendOrder, GenreHeaderLabel, guiAssets );
        bool sort = order != genreAscendOrder;
        genreAscendOrder = order;
        order = MenuGUI.ListHeader( artistListTitleRect, artistAscendOrder, ArtistHeaderLabel, guiAssets );
        sort |= order != artistAscendOrder;
        artistAscendOrder = order;
        order = MenuGUI.ListHeader( titleListTitleRect, titleAscendOrder, TitleHeaderLabel, guiAssets );
        sort |= order != titleAscendOrder;
        titleAscendOrder = order;

        // selectedNew is reset before each list because genre and artist share one renderer;
        // without the reset, a genre click would also read as an artist click.
        itemRenderer.selectedNew = false;
        MenuGUI.List( genreListRect, genreListDefinition, itemRenderer );
        bool genreChosen = itemRenderer.selectedNew;
        if( genreChosen ) {
            currentGenre = genreListDefinition.GetCurrentItem().ToString();
            // Picking a genre resets the artist filter to ALL so the new genre is not filtered by
            // the old artist.
            currentArtist = SongLibraryController.ALL;
        }

        itemRenderer.selectedNew = false;
        MenuGUI.List( artistRect, artistListDefinition, itemRenderer );
        if( itemRenderer.selectedNew ) {
            currentArtist = artistListDefinition.GetCurrentItem().ToString();
            sort = true;
        }

        // A single sort call after both lists covers header toggles, genre picks and artist picks
        // made in the same pass.
        if( ( sort || genreChosen ) && SortListDefinitionsImp != null ) {
            SortListDefinitionsImp();
            if( genreChosen ) {
                // After a genre pick, the rebuilt artist list's selection moves to the ALL_ARTIST
                // entry to match currentArtist.
                artistListDefinition.CurrentItem = SongLibraryController.ALL_ARTIST;
            }
            // The sort or filter can change the current title.
            _songHasOggFile = titleRenderer.songHasOggFile = CurrentSong != null && CurrentSong.HasOggFile;
        }

        // isEditing and selectedNew are cleared before drawing, so after the call they reflect
        // only clicks from this pass.
        titleRenderer.canEdit = !QuickPlay;
        titleRenderer.isEditing = false;
        titleRenderer.selectedNew = false;
        MenuGUI.List( songTitleRect, titleListDefinition, titleRenderer );
        if( titleRenderer.selectedNew ) {
            _songHasOggFile = titleRenderer.songHasOggFile = CurrentSong != null && CurrentSong.HasOggFile;
            if( SongSelectedCallback != null ) {
                SongSelectedCallback();
            }
        }
        if( titleRenderer.isEditing && EditButtonPressed != null ) {
            EditButtonPressed();
        }

        MenuGUI.CallbackButton( btnBackRect, BackButtonLabel, buttonStyle, BackButtonPressed );
        if( !QuickPlay ) {
            MenuGUI.CallbackButton( btnAddSongRect, AddSongButtonLabel, buttonStyle, AddSongButtonPressed );
        }
        // Play is enabled only when a song is selected and its cached ogg flag is true.
        MenuGUI.CallbackButton( btnPlayRect, StartButtonLabel, buttonStyle, CurrentSong != null && _songHasOggFile, PlayButtonPressed );
    }

    /// <summary>
    /// Wired to the renderer in Awake and looks up LastfmButtonPressed at click time, so the owner
    /// can assign or change the callback later; a null callback is ignored.
    /// </summary>
    private void TitleRenderer_LastfmButtonPressedCallBack( Song song ) {
        if( LastfmButtonPressed != null ) {
            LastfmButtonPressed.Invoke( song );
        }
    }

    /// <summary>
    /// Title-column renderer whose items may be plain strings or SongProperty values. A song row
    /// gets a square Last.fm button at its right end when song["lastfm_url"] is set. When canEdit
    /// is true, the current row also gets a download button (featured songs without an ogg file) or
    /// an edit button (non-featured songs), which sets isEditing when pressed.
    /// </summary>
    public class SongPropertyListTitleItemRenderer : SongPropertyListItemRenderer {
        public ViewController.SongResultCallBack LastfmButtonPressed;
        public GUIStyle LastfmButtonStyle;
        public bool songHasOggFile = false;
        public bool canEdit = false;
        public bool isEditing = false;
        public static string DownloadButtonLabel = "";
        public static string EditButtonLabel = "";
        public override void ListItem( Rect rowRect, MenuGUI.ListDefinition definition, int index ) {
            string theText = "";
            SongLibraryController.SongProperty songProperty = null;
            bool showDetailButton = false;
            string detailButtonLabel = "";
            if( definition.DataProvider[index] is string ) {
                theText = ( string )definition.DataProvider[index];
            } else if( definition.DataProvider[index] is SongLibraryController.SongProperty ) {
                songProperty = ( SongLibraryController.SongProperty )definition.DataProvider[index];
                theText = songProperty.ToString();
                if( songProperty.song!=null) {
                    if( songProperty.song.Featured ) {
                        // songHasOggFile describes the selected song, which matches here because
                        // only the current row draws this button.
                        showDetailButton = !songHasOggFile;
                        detailButtonLabel = SongPropertyListTitleItemRenderer.DownloadButtonLabel;
                    } else {
                        showDetailButton = true;
                        detailButtonLabel = SongPropertyListTitleItemRenderer.EditButtonLabel;
                    }
                }
            }

            Rect lastfmRect = new Rect( rowRect );
            // The Last.fm button is square, with a side equal to the row height, and the text area
            // shrinks by that width.
            lastfmRect.x = rowRect.x + rowRect.width - rowRect.height;
            lastfmRect.width = rowRect.height;

            if( songProperty!=null && songProperty.song["lastfm_url"] != null && GUI.Button( lastfmRect, string.Empty, LastfmButtonStyle ) ) {
                if( LastfmButtonPressed != null ) {
                    LastfmButtonPressed( songProperty.song );
                }
            }

            Rect textRect = new Rect( rowRect );
            textRect.width = rowRect.width - lastfmRect.width;

            if( index == definition.currentIndex && songProperty != null ) {
                if( canEdit && showDetailButton) {
                    float buttonHeight = textRect.height - detailButtonStyle.margin.top - detailButtonStyle.margin.bottom;
                    // The button width follows the background texture's aspect ratio at the button
                    // height, times a quarter per label character; an 8-character label, a 40x20
                    // background and a height of 20 give 8*0.25*40*20/20 = 80.
                    float buttonWidth = ( detailButtonLabel.Length * 0.25f * detailButtonStyle.normal.background.width * buttonHeight ) / detailButtonStyle.normal.background.height;
                    Rect currentTextRect = new Rect( textRect.x, textRect.y, textRect.width - buttonWidth - detailButtonStyle.margin.left - detailButtonStyle.margin.right, textRect.height );
                    Rect currentButtonRect = new Rect( textRect.x + currentTextRect.width + detailButtonStyle.margin.right, textRect.y + detailButtonStyle.margin.top, buttonWidth, buttonHeight );
                    MenuGUI.ScrollingLabel( currentTextRect, theText, currentItemStyle, TimeOfClick );
                    isEditing = GUI.Button( currentButtonRect, detailButtonLabel, detailButtonStyle );
                }else {
                    MenuGUI.ScrollingLabel( textRect, theText, currentItemStyle, TimeOfClick );
                }
            } else {
                // Non-current rows are buttons; a click makes the row current, flags selectedNew
                // for the view and records the time that the scrolling label uses.
                if( GUI.Button( textRect, theText, itemStyle ) ) {
                    selectedNew = true;
                    definition.currentIndex = index;
                    TimeOfClick = Time.time;
                }
            }
        }

    }

    /// <summary>
    /// Base renderer that draws the current row as a scrolling label and every other row as a
    /// clickable button.
    /// </summary>
    public class SongPropertyListItemRenderer : MenuGUI.IListItemRenderer {
        public bool selectedNew = false;
        public GUIStyle boxStyle;
        public GUIStyle itemStyle;
        public GUIStyle currentItemStyle;
        public GUIStyle detailButtonStyle;
        protected float TimeOfClick;

        public float RowHeight {
            get {
                // Needs itemStyle to have a background texture; the row height is its height plus
                // the top and bottom margins.
                return itemStyle.normal.background.height + itemStyle.margin.top + itemStyle.margin.bottom;
            }
        }

        public GUIStyle BoxStyle {
            get { return boxStyle; }
        }

        public GUIStyle ItemStyle {
            get { return itemStyle; }
        }

        public virtual void ListItem( Rect rowRect, MenuGUI.ListDefinition definition, int index ) {
            // Null items render as empty text.
            string theText = ( definition.DataProvider[index] == null ? "" : definition.DataProvider[index].ToString() );

            if( index == definition.currentIndex ) {
                MenuGUI.ScrollingLabel( rowRect, theText, currentItemStyle, TimeOfClick );
            } else {
                if( GUI.Button( rowRect, theText, itemStyle ) ) {
                    selectedNew = true;
                    definition.currentIndex = index;
                    TimeOfClick = Time.time;
                }
            }
        }

    }
}
