/*
 * Shows the player's achievements as a list in an 800 by 600 window with a back button, or an
 * error box in place of the list when HasError is set. Assigning Achievements wraps the array as
 * the list's data provider. DrawContents passes that list and the nested renderer to MenuGUI.List,
 * and the renderer's ListItem draws the achievement at a given index. Awake copies the renderer's
 * styles from MenuGUIAssets, so that object must be in the scene before this view wakes.
 */
using System.Collections;
using UnityEngine;

public class AchievementsView : View
{
	public ActionCallBack BackButtonPressedCallBack;
	public bool HasError;
	public string ErrorMessage = "";

	public ThirdPartyCommunityDataInterfaceScript.USER_ACHIEVEMENT[] Achievements {
		// Each assignment replaces the provider with a new ArrayList holding the array's elements,
		// so later edits to the array are not seen. It needs Awake to have run first, and a null
		// array throws.
		set { achievementListDefinition.DataProvider = new ArrayList(value); }
	}

	private Rect achiveRect;
	private AchievementRenderer achievementRenderer;
	private MenuGUI.ListDefinition achievementListDefinition;

	private void Awake()
	{
		windowWidth = 800;
		windowHeight = 600;
		
		achievementListDefinition = new MenuGUI.ListDefinition();
		achievementListDefinition.DataProvider = new ArrayList();
		achievementRenderer = new AchievementRenderer();
		
		achievementRenderer.boxStyle = MenuGUIAssets.Singleton.menuSkin.box;
		achievementRenderer.itemStyle = MenuGUIAssets.Singleton.listItemStyle;
		// The name and description styles are copies, so the alignment and word-wrap changes below
		// leave the shared skin styles untouched.
		achievementRenderer.nameStyle = new GUIStyle(MenuGUIAssets.Singleton.menuSkin.FindStyle("DialogTitleLabel"));
		achievementRenderer.descriptionStyle = new GUIStyle(MenuGUIAssets.Singleton.menuSkin.FindStyle("DialogMessageLabel"));
		
		achievementRenderer.nameStyle.alignment = TextAnchor.MiddleLeft;
		achievementRenderer.descriptionStyle.alignment = TextAnchor.MiddleLeft;
		achievementRenderer.descriptionStyle.wordWrap = true;
	}

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public override void DrawContents()
	{
		GUI.skin = MenuGUIAssets.Singleton.windowSkin;

		// An error replaces the whole list, and the back button below is drawn either way.
		if (HasError) {
			GUI.Box(ContentRect, ErrorMessage);
		}
		
		else {
			MenuGUI.List(ContentRect, achievementListDefinition, achievementRenderer);
		}

		
		
		GUI.BeginGroup(ButtonBarRect);
		MenuGUI.CallbackButton(ButtonRect, BackButtonLabel, buttonStyle, BackButtonPressedCallBack);
		GUI.EndGroup();
	}
	
	public class AchievementRenderer : MenuGUI.IListItemRenderer {

		public GUIStyle nameStyle;
		public GUIStyle descriptionStyle;
		public GUIStyle boxStyle;
		public GUIStyle itemStyle;
		
		public GUIStyle BoxStyle {
			get { return boxStyle; }
		}
	    
		public GUIStyle ItemStyle {
			get { return itemStyle; }
		}

		public void ListItem (Rect rowRect, MenuGUI.ListDefinition definition, int index) {
				ThirdPartyCommunityDataInterfaceScript.USER_ACHIEVEMENT achievement = (ThirdPartyCommunityDataInterfaceScript.USER_ACHIEVEMENT)definition.DataProvider[index];
			
			// Locked achievements draw greyed out. GUI.enabled is set back to true at the end so
			// later rows and controls are unaffected.
			GUI.enabled = achievement.unlocked;
			
			Rect iconRect = new Rect(rowRect);
			iconRect.width = achievement.icon.width;
			// Centres an icon of icon.width inside a square as wide as the row is tall. With an
			// 80-high row and a 60-wide icon, x = (80 - 60) / 2 = 10.
			iconRect.x = (iconRect.height - iconRect.width) / 2;
			
			if (achievement.icon.ready && achievement.icon.texture != null) {
				GUI.DrawTexture(iconRect, achievement.icon.texture, ScaleMode.ScaleToFit);
			}
			
			// Text starts right of that square. For an 80-high row at x 0 and 400 wide, the name
			// spans x 80 to 400 in the top third, about 26.7 high.
			Rect nameRect = new Rect(
					rowRect.x + iconRect.height, 
					rowRect.y,
					rowRect.width - iconRect.height,
					rowRect.height / 3f
				);
			
			GUI.Label(nameRect, achievement.displayName, nameStyle);
			
			// The description takes the rest of the row: y moves down a third and the height
			// becomes two thirds, 80 - 26.67 = 53.33.
			nameRect.y += nameRect.height;
			nameRect.height = rowRect.height - nameRect.height;
			
			GUI.Label(nameRect, achievement.description, descriptionStyle);
			
			GUI.enabled = true;
			
		}
		
		public float RowHeight
		{
			// Fixed at 80, and assignments are ignored.
			get { return 80; }
			set {}
		}
		
		
		
	}
}
