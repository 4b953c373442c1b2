/*
 * Draws a window background box, optionally with a title banner in the skin's GuiHeader style
 * above it.
 */
using UnityEngine;

public static class GUIWindow {
	public static void WindowBackgroundWithHeader(Rect position, string title, GUIStyle style) {
		GUIStyle headerStyle = MenuGUIAssets.Singleton.menuSkin.FindStyle("GuiHeader");
		// The banner is sized to the header texture and centred, so a 400-wide window with a
		// 200-wide texture starts it 100 in; it overlaps the window top by margin.bottom.
		Rect textRect = new Rect(position.x + (position.width - headerStyle.normal.background.width) / 2f, 
			position.y - headerStyle.normal.background.height + headerStyle.margin.bottom,
			headerStyle.normal.background.width,
			headerStyle.normal.background.height
		);
		WindowBackground(position, style);
		GUI.Label(textRect, title, headerStyle);
	}
	
	// Displays the style information in the given rectangle
	public static void WindowBackground(Rect position, GUIStyle style) {
		GUI.Box(position, "", style);
	}
	
}
