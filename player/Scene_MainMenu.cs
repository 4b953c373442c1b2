// Stand-in for the MENU_LEVEL scene asset: the menu's objects and inspector fields, blank art.
using UnityEngine;

/// <summary>
/// Builds the main menu scene. It creates four GUI skins that share one layout of named custom
/// styles, plus the menu button images and the options view. It also builds seven background and
/// foreground camera sets and the menu sound sources. MainMenuScript and OptionsView are added
/// disabled.
/// </summary>
public static class Scene_MainMenu
{
	/// <summary>
	/// These follow the 23 fixed styles, so order fixes each style's index: "BandModeButton" is
	/// custom style 23 and "UserNameLabel" is 59.
	/// </summary>
	static readonly string[] StyleNames = {
		"BandModeButton", "BlackButton", "BoldLabel", "CategoryButton", "CreditGroupName", "CreditPersonName",
		"CreditTitleName", "CurrentCategoryButton", "DialogMessageLabel", "DialogTitleLabel", "DropDownBoxStyle",
		"DropDownItemStyle", "DrumModeButton", "EasyDifficultyButton", "ExpertDifficultyButton", "FBCurrentLabelStyle",
		"FBDirIconStyle", "FBDriveIconStyle", "FBFileIconStyle", "FBLabelStyle", "GuiHeader", "GuiOpaqueWindow",
		"GuiWindow", "GUIWindow", "HardDifficultyButton", "KeyButton", "KeyLabel", "LargeBoldLabel", "MDSongInfoStyle",
		"MDSongInfoTextStyle", "MediumDifficultyButton", "MelodyModeButton", "RedButton", "SmallLabel", "StrokeLabel",
		"TabToggleButton", "UserNameLabel"
	};

	/// <summary>
	/// There are sixteen entries, and "BACK" appears three times, each with its own set of images.
	/// </summary>
	static readonly string[] MenuButtons = {
		"PLAY", "RANK", "EXTRA", "EXIT", "QUICK PLAY", "MY SONGS", "CHALLENGE", "BACK",
		"MY PROFILE", "MY STATS", "MY ACHIEVEMENTS", "BACK", "OPTIONS", "HELP", "CREDITS", "BACK"
	};

	static Texture2D Tex(string name, int w, int h) { return new Texture2D(w, h) { name = name }; }

	/// <summary>
	/// A style gets four state backgrounds named from it, e.g. "Row", "RowHover", "RowActive",
	/// "RowOn", plus a 4-pixel margin and padding on every side.
	/// </summary>
	static GUIStyle Style(string name, int w, int h)
	{
		GUIStyle s = new GUIStyle { name = name, wordWrap = true };
		s.normal.background = Tex(name, w, h);
		s.hover.background = Tex(name + "Hover", w, h);
		s.active.background = Tex(name + "Active", w, h);
		s.onNormal.background = Tex(name + "On", w, h);
		s.margin = new RectOffset(4, 4, 4, 4);
		s.padding = new RectOffset(4, 4, 4, 4);
		return s;
	}

	// Every skin holds all the named styles; custom styles 0-22 are the profile numerals (0-19) and the level graphic (20-22).
	static GUISkin Skin(string name)
	{
		GUISkin skin = new GUISkin { name = name };
		// Each built-in style's normal background is named after the skin and that style's own
		// name.
		foreach (GUIStyle s in new[] { skin.box, skin.button, skin.toggle, skin.label, skin.textField, skin.window, skin.verticalScrollbar, skin.horizontalScrollbar })
			s.normal.background = Tex(name + "." + s.name, 180, 50);
		// That is 23 fixed slots plus 37 named styles, 60 custom styles in all.
		GUIStyle[] custom = new GUIStyle[23 + StyleNames.Length];
		// Numeral i is stored at index i, so a digit or number up to 19 indexes its style
		// directly.
		for (int i = 0; i < 20; i++) custom[i] = Style("Numeral" + i, 30, 50);
		custom[20] = Style("LevelForeground", 200, 200);
		custom[21] = Style("LevelFill", 200, 200);
		custom[22] = Style("LevelBackground", 200, 200);
		for (int i = 0; i < StyleNames.Length; i++) custom[23 + i] = Style(StyleNames[i], 180, 50);
		skin.customStyles = custom;
		return skin;
	}

	public static void Build()
	{
		GameObject assetsObject = new GameObject("MenuGUIAssets");
		MenuGUIAssets assets = assetsObject.AddComponent<MenuGUIAssets>();
		assets.Bullet = Tex("Bullet", 16, 16);
		assets.LoadingPills = new Texture2D[4];
		for (int i = 0; i < 4; i++) assets.LoadingPills[i] = Tex("LoadingPill" + i, 20, 40);
		assets.loaderTexture = new MovieTexture();
		assets.lastfmTexture = Tex("Lastfm", 120, 50);
		assets.buttonImage = Tex("Button", 180, 50);
		assets.miteVikLogoTexture = Tex("Logo", 500, 200);
		// Each call builds a separate skin with its own textures, even though the four share one
		// layout.
		assets.menuSkin = Skin("MenuSkin");
		assets.leaderboardSkin = Skin("LeaderboardSkin");
		assets.profileNumeralSkin = Skin("ProfileNumeralSkin");
		assets.windowSkin = Skin("WindowSkin");
		assets.EmptyBox = new GUIStyle { name = "EmptyBox" };
		assets.arrowToggleStyle = Style("ArrowToggle", 30, 30);
		assets.sortToggleStyle = Style("SortToggle", 30, 30);
		assets.listHeaderTitleStyle = Style("ListHeaderTitle", 180, 35);
		assets.rowStyle = Style("Row", 180, 60);
		assets.currentRowStyle = Style("CurrentRow", 180, 60);
		assets.labelStyle = Style("Label", 180, 30);
		assets.listItemStyle = Style("ListItem", 180, 30);
		assets.currentListItemStyle = Style("CurrentListItem", 180, 30);
		assets.detailButtonStyle = Style("DetailButton", 80, 25);
		// Matches the 200 × 200 level graphic styles at custom slots 20-22.
		assets.ProfileLevelBGRect = new Rect(0, 0, 200, 200);

		GameObject menu = new GameObject("MainMenu");
		MainMenuManager manager = menu.AddComponent<MainMenuManager>();
		// The seven indexes 0-6 line up with the seven camera and object sets built for the
		// background below.
		manager.backgoundIndex = new int[] { 0, 1, 2, 3, 4, 5, 6 };

		MainMenuScript mainMenu = menu.AddComponent<MainMenuScript>();
		// Button i keeps its normal, hover and active images at 3i, 3i+1 and 3i+2. For example,
		// "OPTIONS" (i 12) uses slots 36, 37 and 38.
		mainMenu.btnImages = new Texture2D[MenuButtons.Length * 3];
		for (int i = 0; i < MenuButtons.Length; i++)
		{
			mainMenu.btnImages[i * 3] = Tex(MenuButtons[i], 300, 80);
			mainMenu.btnImages[i * 3 + 1] = Tex(MenuButtons[i] + " hover", 300, 80);
			mainMenu.btnImages[i * 3 + 2] = Tex(MenuButtons[i] + " active", 300, 80);
		}
		mainMenu.shadowImage = new Texture2D[] { Tex("MenuShadow", 300, 80) };
		mainMenu.btnStyle = new GUIStyle { name = "MainMenuButton" };
		mainMenu.enabled = false;

		OptionsView options = menu.AddComponent<OptionsView>();
		options.GameplayOptionTitles = new string[7];
		options.GameplayOptionTexts = new string[7];
		for (int i = 0; i < 7; i++)
		{
			// The string id steps by two from each _0 entry, so i 3 reads TITLE_0 + 6 and TEXT_0 +
			// 6.
			options.GameplayOptionTitles[i] = StringAssets.GetString(StringAssets.STRING.GAMEPLAY_OPTION_TITLE_0 + 2 * i);
			options.GameplayOptionTexts[i] = StringAssets.GetString(StringAssets.STRING.GAMEPLAY_OPTION_TEXT_0 + 2 * i);
		}
		options.ResolutionStrings = new string[] { "1024 x 768", "1280 x 720", "1280 x 800", "1920 x 1080" };
		options.optionsSkin = Skin("OptionsSkin");
		options.noteImages = new Texture2D[5];
		for (int i = 0; i < 5; i++) options.noteImages[i] = Tex("Note" + i, 90, 90);
		options.labelStyle = new GUIStyle { name = "OptionLabel", fontSize = 12 };
		options.descLabelStyle = new GUIStyle { name = "OptionDescription", fontSize = 10, wordWrap = true };
		options.keypadLabelStyle = new GUIStyle { name = "KeypadLabel", alignment = TextAnchor.MiddleCenter };
		options.qpdDropDownRect = new Rect(480, 432, 220, 40);
		options.enabled = false;

		GameObject background = new GameObject("Background");
		MenuBGControlScript bg = background.AddComponent<MenuBGControlScript>();
		bg.fadeTexture = Tex("Fade", 4, 4);
		bg.bgCameras = new Camera[7];
		bg.fgCameras = new Camera[7];
		bg.backgroundObjects = new GameObject[7];
		bg.foregroundObjects = new GameObject[7];
		// Background camera, foreground camera and the two scene objects share index i.
		for (int i = 0; i < 7; i++)
		{
			bg.bgCameras[i] = new GameObject("BackgroundCamera" + i).AddComponent<Camera>();
			bg.fgCameras[i] = new GameObject("ForegroundCamera" + i).AddComponent<Camera>();
			bg.backgroundObjects[i] = new GameObject("Background" + i);
			bg.foregroundObjects[i] = new GameObject("Foreground" + i);
		}
		bg.transitionObject = new GameObject("Transition");
		bg.fadeMaskObject = new GameObject("FadeMask");
		bg.cameraAnimation = new GameObject("CameraRig").AddComponent<Animation>();
		// The camera rig gets one empty clip registered under the name "scene1".
		bg.cameraAnimation.AddClip(new AnimationClip { name = "scene1" }, "scene1");

		GameObject audio = new GameObject("Audio");
		AudioManagerScript audioManager = audio.AddComponent<AudioManagerScript>();
		// Array order sets the source index: Whoosh 0, Hover 1, Click 2, SuccessSong 3,
		// FailureSong 4.
		string[] sounds = { "Whoosh", "Hover", "Click", "SuccessSong", "FailureSong" };
		audioManager.audiosources = new AudioSource[sounds.Length];
		for (int i = 0; i < sounds.Length; i++)
		{
			AudioSource source = new GameObject(sounds[i]).AddComponent<AudioSource>();
			// With playOnAwake off, each source plays only when asked.
			source.playOnAwake = false;
			source.clip = new AudioClip { name = sounds[i] };
			audioManager.audiosources[i] = source;
		}
	}
}
