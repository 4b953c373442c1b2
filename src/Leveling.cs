/*
 * Holds the layout and textures of a level badge, which LevelGraphic draws as background, fill,
 * foreground and numerals, in that order.
 */
using UnityEngine;

public partial class Leveling {
	
	public partial class LevelGraphicDefinition {
		/// <summary>
		/// The three textures come from fixed entries of profileNumeralSkin, so
		/// MenuGUIAssets.Singleton must be ready before construction.
		/// </summary>
		public LevelGraphicDefinition() {
			LevelFGImage = MenuGUIAssets.Singleton.profileNumeralSkin.customStyles[20].normal.background;
			LevelFillImage = MenuGUIAssets.Singleton.profileNumeralSkin.customStyles[21].normal.background;
			LevelBGImage= MenuGUIAssets.Singleton.profileNumeralSkin.customStyles[22].normal.background;
		}
		
		public Vector2 size;
		public Vector2 pivot;
		
		public Rect Position {
			get {
				return LevelBGRect;
			}
			set {
				// As with the other setters, the rectangles are rebuilt only when the value
				// actually changes.
				if (LevelBGRect != value) {
					LevelBGRect = value;
					SetLevelRects();
				}
			}
		}
		
		public Rect LevelBGRect;
		public Rect LevelFGRect;
		public Rect LevelFillRect;
		
		public Texture2D LevelFGImage;
		public Texture2D LevelBGImage;
		public Texture2D LevelFillImage;
		
		public Rect[] numeralRect;
		public Texture2D[] numeralTextures;

		private int level = 0;
		public int Level {
			get {
				return level;
			}
			set {
				if (value < 0)
				{
					// Negative levels are stored as 0.
					value = 0;
				}
				if (level != value) {
					level = value;
					SetLevelRects();
				}	
			}
		}
		
		//level percentage is between 0 and 1
		private float nextLevelPercentage;
		/// <summary>
		/// The value is clamped to the range 0 to 1 before the change check, so 1.5 stores 1.
		/// </summary>
		public float NextLevelPercentage {
			get {
				return nextLevelPercentage;
			}
			set {
				if (value > 1.0) {
					value = 1.0f;
				}
				if (value <0.0f) { 
					value = 0.0f;
				}
				if (nextLevelPercentage != value) {
					nextLevelPercentage = value;
					SetLevelRects();
				}
			}
		}
		
		public float angle = 10.0f;
    }
			
	public static void LevelGraphic(LevelGraphicDefinition definition) {
		GUI.DrawTexture(definition.LevelBGRect, definition.LevelBGImage);
		GUI.DrawTexture(definition.LevelFillRect, definition.LevelFillImage);
		GUI.DrawTexture(definition.LevelFGRect, definition.LevelFGImage);
		// numeralTextures is read in step with numeralRect and needs at least as many items.
		for (int l = 0; l < definition.numeralRect.Length; ++l) {
			GUI.DrawTexture(definition.numeralRect[l], definition.numeralTextures[l]);
		}
	}
}
