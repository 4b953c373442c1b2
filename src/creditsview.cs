/*
 * Scrolls credits up through the content box: a logo, then each node's text, styled and spaced by
 * its type, with a back button above. DrawContents moves a 3000-pixel layout area up by 40 pixels
 * per second, measured from startingTime. Once that distance is passed, it restarts the scroll
 * from the bottom. StartAnimation resets the start time. Awake takes the logo and styles from
 * MenuGUIAssets.
 */
using UnityEngine;

public class CreditsView : View
{
    public struct CreditContentNode
    {
        public string text;
        public CreditContentNodeType type;

        public CreditContentNode(string txt, CreditContentNodeType typ)
        {
			text = txt;
			type = typ;
		}
    }
	
	public enum CreditContentNodeType { GROUP, TITLE, PERSON }

	private const float scrollHeight = 3000;
	private const float logoWidth = 500;
	private const float logoCenteringOffset = 20;
	private const float scrollSpeed = 40;

	public CreditContentNode[] nodes = new CreditContentNode[0];
	public View.ActionCallBack BackButtonPressedCallBack;
	public Texture2D btnImage;
	public Texture2D miteVikLogo;
	
	private Vector2 scrollPosition = new Vector2();
	private GUIStyle logoStyle, groupStyle, titleStyle, personStyle;
	private float startingTime;

	
	private void Awake()
	{
		miteVikLogo = MenuGUIAssets.Singleton.miteVikLogoTexture;
		
		logoStyle = new GUIStyle();
		logoStyle.fixedWidth = logoWidth;
		// Keeps the logo's aspect ratio at a fixed 500 width: a 1000 by 400 texture gives a height
		// of 400 * 500 / 1000 = 200.
		logoStyle.fixedHeight = miteVikLogo.height * logoWidth / miteVikLogo.width;
		
		btnImage = MenuGUIAssets.Singleton.buttonImage;
		
		groupStyle = MenuGUIAssets.Singleton.menuSkin.FindStyle("CreditGroupName");
		titleStyle = MenuGUIAssets.Singleton.menuSkin.FindStyle("CreditTitleName");
		personStyle = MenuGUIAssets.Singleton.menuSkin.FindStyle("CreditPersonName");
		
		UseGUIGroup = true;
	}

	public override void DrawContents ()
	{
		GUI.skin = MenuGUIAssets.Singleton.windowSkin;
		
		GUI.BeginGroup(ButtonBarRect);
		MenuGUI.CallbackButton(ButtonRect, BackButtonLabel, buttonStyle, BackButtonPressedCallBack);
		GUI.EndGroup();
		
		GUI.BeginGroup(ContentRect);
		
		Rect boxRect = new Rect(0, 0, ContentRect.width, ContentRect.height);
		GUI.Box(boxRect, "");
		
		Rect areaRect = new Rect(boxRect);
		
		areaRect.x += 10;
		areaRect.y += 10;
		// Insets the area by 10 on every side: x and y move 10, and width and height shrink by 20,
		// the value of logoCenteringOffset.
		areaRect.width -= logoCenteringOffset;
		areaRect.height -= logoCenteringOffset;
		
		GUI.BeginGroup(areaRect);
		
		// When the scrolled distance exceeds scrollHeight, the start time resets and the credits
		// begin again from the bottom. At 40 pixels per second, a 3000-pixel scroll loops after 75
		// seconds.
		if ((Time.time - startingTime) * scrollSpeed - scrollHeight > 0) {
			startingTime = Time.time;
		}
		
		// Zero or negative, so the area moves upward over time: 10 seconds after the start it sits
		// at y = -400.
		float relativeOffset = (startingTime - Time.time) * scrollSpeed;
		
		Rect scrollArea = new Rect(0, relativeOffset, areaRect.width, scrollHeight);
		
		GUILayout.BeginArea(scrollArea);
		GUILayout.BeginVertical();
		
		GUILayoutOption boxWidth = GUILayout.Width(areaRect.width);
		GUILayoutOption[] contentLayout = { boxWidth };

		if (nodes.Length > 0) {
			// The leading space is the area height minus the first node's spacing, so the logo
			// starts near the bottom of the visible area and scrolls in.
			GUILayout.Space(areaRect.height - SpacingForNode(nodes[0]));
		}
		
		GUILayout.BeginHorizontal();
		// Centres the 500-wide logo: in a 700-wide area the left gap is (700 - 500) / 2 = 100.
		GUILayout.Space((areaRect.width - logoWidth) / 2);
		GUILayout.Box(miteVikLogo, logoStyle, contentLayout);
		GUILayout.EndHorizontal();
		
		foreach (CreditContentNode node in nodes)
		{
			// Nodes with null text are skipped entirely, including their spacing.
			if (node.text != null)
			{
				GUILayout.Space(SpacingForNode(node));
				GUILayout.Label(node.text, StyleForNode(node), contentLayout);
			}
		}
		
		// Adds a full box height of blank space after the last line.
		GUILayout.Space(boxRect.height);

		GUILayout.EndVertical();
		GUILayout.EndArea();

		GUI.EndGroup();

		GUI.EndGroup();
	}
	
	private float SpacingForNode(CreditContentNode contentNode) {
		
		// Space above a node is 40 for groups (the scrollSpeed value), 20 for titles (the
		// logoCenteringOffset value), and 5 for persons or any other value.
		switch (contentNode.type) {
			case CreditContentNodeType.GROUP:
				return scrollSpeed;
			case CreditContentNodeType.TITLE:
				return logoCenteringOffset;
			case CreditContentNodeType.PERSON:
				return 5;
			default:
				return 5;
		}
		
	}
	
	private GUIStyle StyleForNode(CreditContentNode contentNode) {
		
		// Any type that is not matched falls back to the person style.
		switch (contentNode.type) {
			case CreditContentNodeType.GROUP:
				return groupStyle;
			case CreditContentNodeType.TITLE:
				return titleStyle;
			case CreditContentNodeType.PERSON:
				return personStyle;
			default:
				return personStyle;
		}
		
	}

    public void StartAnimation()
    {
        // Makes the elapsed time zero, so the next draw starts the scroll from the bottom.
        startingTime = Time.time;
    }
}
