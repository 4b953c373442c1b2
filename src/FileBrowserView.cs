/*
 * Draws a pop-up for picking an entry from a file list, with a path drop-down above the list and
 * Up, Cancel and Open buttons below it. UpdateLayout must compute FilePane before DrawContents
 * runs. Each frame DrawContents draws the list, then the buttons, then the drop-down, and turns
 * clicks into the public callbacks. The chosen row is left in fileListDefinition.currentIndex.
 * FileListItemRenderer picks each row's icon by the item's runtime type and draws the row through
 * DirectoryItem.
 */
using System.IO;
using UnityEngine;
 
public class FileBrowserView : PopUpView
{
	public View.ActionCallBack PathDropDownClicked;
	public View.ActionCallBack FileRendererClicked;
	public View.ActionCallBack OpenButtonPressed;
	public View.ActionCallBack CancelButtonPressed;
	public View.ActionCallBack UpButtonPressed;
	
	private int FileViewWidth = 376;
	public string UpButtonLabel = "";
	public string CancelButtonLabel = "";
	public string OpenButtonLabel = "";
	
	public GUISkin menuSkin;
	private Texture2D btnImage;
	
	private Rect FilePane;
	
	private Vector2 scrollPositionR = new Vector2(0,0);
	
	public MenuGUI.DropDownDefinition pathDropDownDefinition;
	public MenuGUI.ListDefinition fileListDefinition;
	
	private FileListItemRenderer fileRenderer;
	private StringListItemRenderer pathRenderer;
	
	private GUIStyle dropDownItemStyle;
	
	
	public override bool Visible
	{
		get
		{
			return base.Visible;			
		}
		set
		{
			// Clears the file selection whenever the view is shown or hidden, so a reopened
			// browser starts with no row chosen.
			fileListDefinition.currentIndex = -1;
			base.Visible = value;
		}
	}
	
	/// <summary>
	/// Needs MenuGUIAssets.Singleton to exist already, because every style and the button image
	/// come from its skins. Definitions set in the inspector are kept, and only their styles and
	/// limits are overwritten.
	/// </summary>
	void Awake()
	{
		usesTitleBackground = false;
		
		menuSkin = MenuGUIAssets.Singleton.menuSkin;
		btnImage = menuSkin.FindStyle("BlackButton").normal.background;
		
		windowWidth = 798;
		windowHeight = 472;
		
		if (pathDropDownDefinition == null)
		{
			pathDropDownDefinition = new MenuGUI.DropDownDefinition();
		}
		pathDropDownDefinition.arrowToggleStyle = MenuGUIAssets.Singleton.arrowToggleStyle;
		pathDropDownDefinition.closed = true;
		pathDropDownDefinition.maxItemCount = 8;
		
		Debug.Log("*****************************" + MenuGUIAssets.Singleton.arrowToggleStyle.ToString());
		
		if (fileListDefinition == null)
		{
			fileListDefinition = new MenuGUI.ListDefinition();
		}
		
		fileRenderer = new FileListItemRenderer();
		
		fileRenderer.boxStyle = menuSkin.box;
		fileRenderer.itemStyle = MenuGUIAssets.Singleton.listItemStyle;
		
		
		fileRenderer.dirIconStyle = menuSkin.FindStyle("FBDirIconStyle");
		fileRenderer.driveIconStyle = menuSkin.FindStyle("FBDriveIconStyle");
		fileRenderer.fileIconStyle = menuSkin.FindStyle("FBFileIconStyle");
		fileRenderer.currentLabelStyle = menuSkin.FindStyle("FBCurrentLabelStyle");
		fileRenderer.labelStyle = menuSkin.FindStyle("FBLabelStyle");
		
		pathRenderer = new StringListItemRenderer();
		pathRenderer.boxStyle = menuSkin.FindStyle("DropDownBoxStyle");
		pathRenderer.currentItemStyle = menuSkin.FindStyle("DropDownItemStyle");
		pathRenderer.itemStyle = menuSkin.FindStyle("DropDownItemStyle");
	}
	

	public override void UpdateLayout()
	{
		base.UpdateLayout();
		// Leaves the top 50 pixels of the content free for the 40-pixel-high path drop-down drawn
		// in DrawContents.
		FilePane = new Rect(ContentRect.x, ContentRect.y + 50, ContentRect.width, ContentRect.height - 50);
	}
	
	/// <summary>
	/// The path drop-down is drawn last so its open list lies over the file list.
	/// </summary>
	public override void DrawContents()
	{
		GUI.skin = menuSkin;
		// Reset before drawing, so the flag reports only a click made during this frame's list
		// pass.
		fileRenderer.didClick = false;
		MenuGUI.List(FilePane, fileListDefinition, fileRenderer);
		if (fileRenderer.didClick && FileRendererClicked != null)
		{
			FileRendererClicked();
		}
		Rect buttonRect = new Rect(ButtonBarRect.x, ButtonBarRect.y, btnImage.width, btnImage.height);
		MenuGUI.CallbackButton(buttonRect, UpButtonLabel, UpButtonPressed);
		// Cancel sits one button width plus LayoutPadding to the left of Open, which is flush
		// right. For example, a bar at x 0 with width 700, 150-wide buttons and padding 10 puts
		// Cancel at 390 and Open at 550.
		buttonRect.x = ButtonBarRect.x + ButtonBarRect.width - 2 * btnImage.width - LayoutPadding;
		MenuGUI.CallbackButton(buttonRect, CancelButtonLabel, CancelButtonPressed);
		buttonRect.x = ButtonBarRect.x + ButtonBarRect.width - btnImage.width;
		MenuGUI.CallbackButton(buttonRect, OpenButtonLabel, OpenButtonPressed);
		
		pathRenderer.selectedNew = false;
		MenuGUI.DropDown(new Rect(ContentRect.x, ContentRect.y, FileViewWidth, 40), pathDropDownDefinition, pathRenderer);
		if (pathRenderer.selectedNew)
		{
			pathDropDownDefinition.closed = true;
			if (PathDropDownClicked != null)
			{
				PathDropDownClicked();
			}
		}
	}
	
	/// <summary>
	/// Draws one row as a full-width label button with a square icon button over its left end,
	/// sized from the row height less the icon style's padding. For example, a 40-high row with 5
	/// pixels of padding on every side gets a 30 by 30 icon at x + 5, y + 5. Returns true if either
	/// button was clicked.
	/// </summary>
	public static bool DirectoryItem(Rect position, GUIStyle iconStyle, GUIStyle labelStyle, string itemName) 
	{
		
		Rect iconRect = new Rect(position.x + iconStyle.padding.left, 
								position.y + iconStyle.padding.top, 
								position.height - iconStyle.padding.left - iconStyle.padding.right, 
								position.height - iconStyle.padding.top - iconStyle.padding.bottom);
		
		bool didClickLabel = GUI.Button(position, itemName, labelStyle);
		bool didClickIcon = GUI.Button(iconRect, "", iconStyle);
		
		return didClickLabel || didClickIcon;
	}
	
	public class FileListItemRenderer : MenuGUI.IListItemRenderer
	{
		public GUIStyle boxStyle;
		public GUIStyle itemStyle;
		
		public GUIStyle driveIconStyle;
		public GUIStyle dirIconStyle;
		public GUIStyle fileIconStyle;
		
		public GUIStyle currentLabelStyle;
		public GUIStyle labelStyle;
		
		public bool didClick = false;
		
		
	
		public GUIStyle BoxStyle
		{
		    get
		    {
		        return boxStyle;
		    }
		}
		public GUIStyle ItemStyle
		{
		    get
		    {
		        return itemStyle;
		    }
		}

	    public void ListItem(Rect rowRect, MenuGUI.ListDefinition definition, int index)
	    {
			object item = definition.DataProvider[index];
			
			// Plain strings get the drive icon and DirectoryInfo gets the folder icon; anything
			// else, FileInfo included, gets the file icon.
			GUIStyle iconStyle = item is string ? driveIconStyle : (item is DirectoryInfo ? dirIconStyle : fileIconStyle);
			
			GUIStyle labelStyle = index == definition.currentIndex ? currentLabelStyle : this.labelStyle;
			
			// FileSystemInfo entries show only their Name, not the full path; other items use
			// ToString.
			string itemText = item is FileSystemInfo ? (item as FileSystemInfo).Name : item.ToString();
			
			// Assume both buttons use the same clicking criteria
			
			if (DirectoryItem(rowRect, iconStyle, labelStyle, itemText))
				{
					didClick = true;
					definition.currentIndex = index;
				}
		}
	
		public float RowHeight
		{
		    get
		    {
		        // Height comes from the item style's normal background texture plus its vertical
		        // margins, so that style needs a background.
		        return itemStyle.normal.background.height + itemStyle.margin.top + itemStyle.margin.bottom;
		    }
			set
			{
				
			}
		}
	}
}
