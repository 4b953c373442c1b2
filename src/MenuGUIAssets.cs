/*
 * Holds the shared menu textures, GUI skins, styles and layout sizes. Other views read these from
 * Awake or their draw methods through the static Singleton.
 */
using UnityEngine;

public class MenuGUIAssets : MonoBehaviour {
	
	private static MenuGUIAssets singleton; 
	
	public Texture2D Bullet;
	public Texture2D[] LoadingPills;
	public MovieTexture loaderTexture;
	public Texture2D lastfmTexture;
	public Texture2D buttonImage;
	public Texture2D miteVikLogoTexture;
	public GUISkin menuSkin, leaderboardSkin, profileNumeralSkin, windowSkin;
	public GUIStyle EmptyBox, arrowToggleStyle, sortToggleStyle, listHeaderTitleStyle, rowStyle, currentRowStyle, labelStyle, listItemStyle, currentListItemStyle, detailButtonStyle;
	public Rect ProfileLevelBGRect;
	public float listHeaderPadding = 6;
	public float listHeaderHeight = 35;
	public float rankColumnWidth = 125;
	public float playerRowHeight = 75;
	
	/// <summary>
	/// Finds the component in the scene on first use and caches it. If none exists, the lookup
	/// returns null and runs again on each later access.
	/// </summary>
	public static MenuGUIAssets Singleton {
		get {
			if (singleton == null) {
				singleton = (MenuGUIAssets)FindObjectOfType(typeof(MenuGUIAssets));
			}
			return singleton;
		}
	}
}
