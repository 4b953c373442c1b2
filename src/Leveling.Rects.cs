/*
 * Lays out the level graphic: the fill rises from the bottom of the background rect by
 * nextLevelPercentage, and the level's digits form a centred row, each a third of the background's
 * height.
 */
using UnityEngine;

/// <summary>
/// Layout of the level graphic: the fill rises with the next-level percentage and the level's
/// digits (profileNumeralSkin custom styles 0-9) sit centred on it.
/// </summary>
public partial class Leveling {
	
	public partial class LevelGraphicDefinition {
		private void SetLevelRects() {
			LevelFGRect = LevelBGRect;
			// For example, a height of 200 at 0.25 gives a fill 50 high whose top sits at y + 150.
			float fillHeight = LevelBGRect.height * nextLevelPercentage;
			LevelFillRect = new Rect(LevelBGRect.x, LevelBGRect.y + LevelBGRect.height - fillHeight, LevelBGRect.width, fillHeight);
			
			string digits = level.ToString();
			GUIStyle[] styles = MenuGUIAssets.Singleton.profileNumeralSkin.customStyles;
			numeralRect = new Rect[digits.Length];
			numeralTextures = new Texture2D[digits.Length];
			float digitHeight = LevelBGRect.height / 3f;
			float totalWidth = 0;
			for (int i = 0; i < digits.Length; ++i) {
				// The digit's character minus '0' picks custom style 0 to 9.
				numeralTextures[i] = styles[digits[i] - '0'].normal.background;
				// Keeps the texture's aspect ratio at digitHeight.
				numeralRect[i].width = numeralTextures[i].width * digitHeight / numeralTextures[i].height;
				numeralRect[i].height = digitHeight;
				totalWidth += numeralRect[i].width;
			}
			// Both passes are needed: the total width from the first sets where the second starts.
			float x = LevelBGRect.x + (LevelBGRect.width - totalWidth) / 2f;
			for (int i = 0; i < digits.Length; ++i) {
				numeralRect[i].x = x;
				numeralRect[i].y = LevelBGRect.y + (LevelBGRect.height - digitHeight) / 2f;
				x += numeralRect[i].width;
			}
		}
	}
}
