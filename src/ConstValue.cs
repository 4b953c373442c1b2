/*
 * Holds shared static values: the scene names that other scripts load by name, two title layout
 * sizes, and two song list names.
 */
using UnityEngine;

public static class ConstValue{
	public static string EULA="Eula";
	public static string SONIC_SPLASH="sonicsplash2";
	public static string RZ_SPLASH_LEVEL="RZ_Splash";
	public static string MENU_LEVEL="MainMenu_BG";
	public static string GAME_LEVEL="Generic_Track";
	public static string TRANSIT_LEVEL="Transition_Scene_Circle";
	
	public static int titleHeight=52;
	public static int titleOffsetY=63;
	public static string featuredSongXML="featureSong";
	public static string mySongXML="mySong";	
}
