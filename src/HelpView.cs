/*
 * Shows help as a list of category names on the left and, on the right, a scrolling box with the
 * selected category's text and images. Categories and Sections run in parallel: the list index
 * picks the entry of Sections to draw, itself a list of HelpXMLParser.ContentNode. Everything
 * except the back button is drawn inside a group at ContentRect, so the rects from UpdateLayout
 * are relative to it. Loaded images are cached by path for later frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class HelpView : View 
{
	public ActionCallBack BackButtonPressedCallBack;
	private Rect textBoxRect;
	private Rect sectionListRect;
	private const int sectionListWidth = 250;
	public GUISkin windowSkin;
	
	private MenuGUI.ListDefinition categoryListDefinition;
	private StringListItemRenderer stringRenderer;
	
	public ArrayList Sections;
	/// <summary>
	/// Caches textures by image path across frames. A path whose load returned null is stored too,
	/// so it is not loaded again.
	/// </summary>
	private Hashtable textureHashtable;
	private Vector2 scrollPosition = new Vector2();
	
	
	public HelpView()
	{
		scrollPosition = new Vector2(); 
	}

	void Awake()
	{
		categoryListDefinition = new MenuGUI.ListDefinition();
		categoryListDefinition.currentIndex = 0;
		
		stringRenderer = new StringListItemRenderer();
		stringRenderer.boxStyle = MenuGUIAssets.Singleton.menuSkin.box;
		stringRenderer.itemStyle = new GUIStyle(MenuGUIAssets.Singleton.listItemStyle);
		stringRenderer.currentItemStyle = new GUIStyle(MenuGUIAssets.Singleton.currentListItemStyle);
		
		textureHashtable = new Hashtable();
		
		UseGUIGroup = true;
	}
	
	public ArrayList Categories
	{
		get
		{
			return categoryListDefinition.DataProvider;
		}
		set
		{
			categoryListDefinition.DataProvider = value;
		}
	}
	
	public override void UpdateLayout()
	{
		base.UpdateLayout();
		// Both rects start at 0,0 because DrawContents draws them inside a group placed at
		// ContentRect. The text box takes the width left over after the list and a 10-pixel gap.
		sectionListRect = new Rect(0, 0, sectionListWidth, ContentRect.height);
		textBoxRect = new Rect(sectionListWidth + 10, 0, ContentRect.width - sectionListWidth - 10, ContentRect.height);
	}
	
	public override void DrawContents()
	{
		// ButtonRect is relative to the button bar group opened here.
		GUI.BeginGroup(ButtonBarRect);
		MenuGUI.CallbackButton(ButtonRect, 
								BackButtonLabel, 
								buttonStyle, 
								BackButtonPressedCallBack);
			
		
		GUI.EndGroup();
		
		GUI.skin = MenuGUIAssets.Singleton.windowSkin;
		GUI.BeginGroup(ContentRect);
		
		
		MenuGUI.List(sectionListRect, categoryListDefinition, stringRenderer);
		
		if (this.Sections != null && this.Sections.Count > 0)
		{
			// Pulls an out-of-range selection back to 0 before indexing, e.g. after Sections gets
			// shorter. An empty Sections draws no section box.
			if (this.Sections.Count <= categoryListDefinition.currentIndex || categoryListDefinition.currentIndex < 0)
			{
				categoryListDefinition.currentIndex = 0;
			}
			DrawHelpSectionBox(textBoxRect, (ArrayList)this.Sections[categoryListDefinition.currentIndex], categoryListDefinition.GetCurrentItem().ToString());
		}
		
		GUI.EndGroup();
	}
	private void DrawHelpSectionBox(Rect position, ArrayList sectionItems, string headerLabel)
	{
		// The text style is rebuilt from a copy on each call, so the skin's own DialogMessageLabel
		// is left unchanged.
		GUIStyle textStyle = new GUIStyle(MenuGUIAssets.Singleton.menuSkin.FindStyle("DialogMessageLabel"));
		textStyle.wordWrap = true;
		textStyle.margin.left = 20;
		textStyle.margin.right = 10;
		textStyle.alignment = TextAnchor.MiddleLeft;
		GUI.Box(position, "");
		
		Rect areaRect = new Rect(position);
		areaRect.x = areaRect.x + 10;
		areaRect.y = areaRect.y + 10;
		areaRect.width = areaRect.width - 20;
		areaRect.height = areaRect.height - 20;
		
		
		
		// A copy is changed so the skin's horizontal scrollbar style stays as it is.
		GUIStyle horScrollbar = new GUIStyle(GUI.skin.horizontalScrollbar);
		horScrollbar.fixedHeight = 0;
		
		GUIStyle verScrollbar = GUI.skin.verticalScrollbar;
		GUILayout.BeginArea(areaRect);
			scrollPosition = GUILayout.BeginScrollView(scrollPosition, horScrollbar, verScrollbar);
				GUILayout.BeginVertical();
				
				GUILayout.Space(10);
				
				GUILayoutOption widthOption = GUILayout.Width(areaRect.width - 60);
				GUILayoutOption maxWidthOption = GUILayout.MaxWidth(400);
				
				
				GUILayoutOption[] widthLayout = new GUILayoutOption[]{widthOption};
				// The second slot is filled with a MaxHeight before each image is drawn.
				GUILayoutOption[] imageLayout = new GUILayoutOption[]{maxWidthOption, null};
				
				GUILayout.Label(headerLabel, widthLayout);
				
				foreach(HelpXMLParser.ContentNode node in sectionItems)
				{
					if (node.content != null)
					{
						GUILayout.BeginHorizontal(widthLayout);
						// Indents every node by 20 pixels per level plus 40; for example, indent 1
						// gives 60 pixels.
						GUILayout.Space(20 * (node.indent+2));
						switch (node.type)
						{
							case HelpXMLParser.ContentNode.ContentType.TEXT:
									GUILayout.Label(node.content.ToString(), textStyle);
								break;
							case HelpXMLParser.ContentNode.ContentType.IMG:
									string imgPath = node.content.ToString();
									Texture texture = null;
									if (textureHashtable.ContainsKey(imgPath))
									{
										texture = (Texture)textureHashtable[imgPath];
									}
									else
									{
										texture = MenuResources.LoadTexture(StringAssets.HelpFolder + imgPath);
										textureHashtable[imgPath] = texture;
									}
									if (texture != null)
									{
										// Scales the height to match the 400-pixel maximum width
										// using integer math; for example, an 800 by 600 image
										// gives 300.
										int scaledHeight = texture.height * 400 / texture.width;
										imageLayout[1] = GUILayout.MaxHeight(scaledHeight);
										GUILayout.Box(texture, MenuGUIAssets.Singleton.EmptyBox, imageLayout);
									}
								break;
						}
						GUILayout.EndHorizontal();
					}
				}
				GUILayout.EndVertical();
			GUILayout.EndScrollView();
		GUILayout.EndArea();
	}
}
