/*
 * Pop-up form for editing a song's title, artist, album and genre, each capped at
 * TagMaximumCharacterCount characters. The caller fills the public fields before showing it and
 * reads them back when OkButtonPressed fires. An empty field turns its label red and keeps OK
 * disabled. Delete, OK and Cancel invoke their callbacks only when they are set.
 */
using UnityEngine;

public class SongEditView : PopUpView 
{
	Texture2D btnImage;
    GUISkin menuSkin;
    GUIStyle blackButton;
    GUIStyle redButton;

    public View.ActionCallBack OkButtonPressed;
    public View.ActionCallBack CancelButtonPressed;
    public View.ActionCallBack DeleteSongButtonPressed;

    GUIStyle labelStyle;

    /// <summary>
    /// Static, so the character limit is shared by every instance.
    /// </summary>
    public static int TagMaximumCharacterCount = 50;

    public string Title = "";
    public string Artist = "";
    public string Album = "";
    public string Genre = "";

    public string TitleLabel = "";
    public string ArtistLabel = "";
    public string AlbumLabel = "";
    public string GenreLabel = "";

    public string OkButtonLabel = "";
    public string CancelButtonLabel = "";
    public string DeleteSongButtonLabel = "";

    // Use this for initialization
    void Awake()
    {
        MenuGUIAssets assets = (MenuGUIAssets)GameObject.FindObjectOfType(typeof(MenuGUIAssets));
        menuSkin = assets.menuSkin;

        // A copy, because the per-field color changes in DrawContents would otherwise alter the
        // skin's label style.
        labelStyle = new GUIStyle(menuSkin.label);
        labelStyle.alignment = TextAnchor.MiddleRight;

        blackButton = menuSkin.FindStyle("BlackButton");
        redButton = menuSkin.FindStyle("RedButton");
        // Every button is sized from the black button's background texture.
        btnImage = blackButton.normal.background;

        windowWidth = 720;
        windowHeight = 362;

       
    }


    public override void DrawContents()
    {
        GUI.skin = menuSkin;

        float btnSpacing = 15;
        // The Delete button is centered, two button heights plus spacings above the window bottom.
        // With the window at y 100, height 362 and 200x50 buttons, it sits at x+260, y 332.
        Rect buttonRect = new Rect(WindowRect.x + (WindowRect.width - btnImage.width) / 2, WindowRect.y + (WindowRect.height) - 2 * (btnImage.height + btnSpacing), btnImage.width, btnImage.height);

        if (GUI.Button(buttonRect, DeleteSongButtonLabel, redButton))
        {
			if (DeleteSongButtonPressed != null)
				DeleteSongButtonPressed();
        }

        // OK and Cancel share the row below, 15 pixels apart and centered: OK ends at the midpoint
        // minus 7.5, and Cancel starts at the midpoint plus 7.5, at y 397 in the example above.
        buttonRect.y = WindowRect.y + WindowRect.height - btnImage.height - btnSpacing;
        buttonRect.x = WindowRect.x + (WindowRect.width - (btnSpacing)) / 2 - buttonRect.width;
		
		// OK is clickable only when all four fields are non-empty; GUI.enabled is restored right
		// after it.
		GUI.enabled = Enabled && Title.Length > 0 && Artist.Length > 0 && Genre.Length > 0 && Album.Length > 0;
        if (GUI.Button(buttonRect, OkButtonLabel, blackButton))
        {
			if (OkButtonPressed != null)
				OkButtonPressed();
        }
		GUI.enabled = Enabled;
        buttonRect.x = WindowRect.x + (WindowRect.width + (btnSpacing)) / 2 ;
        if (GUI.Button(buttonRect, CancelButtonLabel, blackButton))
        {
			if (CancelButtonPressed != null)
				CancelButtonPressed();
        }

        // The 55-pixel label, the 15-pixel gap and the 350-pixel field form a 420-wide block
        // centered in the window. Each field sits 10 pixels above its label's y, and rows are 45
        // pixels apart.
        Rect labelRect = new Rect(WindowRect.x + (WindowRect.width - (55+350+btnSpacing))/2, 0, 55, 30);
        Rect txtRect = new Rect(labelRect.x + labelRect.width + btnSpacing, 0, 350, 30);

        labelRect.y = WindowRect.y + btnSpacing + 40;
        txtRect.y = labelRect.y - 10;

        // Red marks an empty field, which is what keeps OK disabled.
        labelStyle.normal.textColor = Title.Length <= 0 ? Color.red : Color.white;
        GUI.Label(labelRect, TitleLabel, labelStyle);
        Title = GUI.TextField(txtRect, Title, TagMaximumCharacterCount);

        labelRect.y += labelRect.height + btnSpacing;
        txtRect.y = labelRect.y - 10;

        labelStyle.normal.textColor = Artist.Length <= 0 ? Color.red : Color.white;
        GUI.Label(labelRect, ArtistLabel, labelStyle);
        Artist = GUI.TextField(txtRect, Artist, TagMaximumCharacterCount);

        labelRect.y += labelRect.height + btnSpacing;
        txtRect.y = labelRect.y - 10;

        labelStyle.normal.textColor = Album.Length <= 0 ? Color.red : Color.white;
        GUI.Label(labelRect, AlbumLabel, labelStyle);
        Album = GUI.TextField(txtRect, Album, TagMaximumCharacterCount);

        labelRect.y += labelRect.height + btnSpacing;
        txtRect.y = labelRect.y - 10;

        labelStyle.normal.textColor = Genre.Length <= 0 ? Color.red : Color.white;
        GUI.Label(labelRect, GenreLabel, labelStyle);
        Genre = GUI.TextField(txtRect, Genre, TagMaximumCharacterCount);

        
    }
}
