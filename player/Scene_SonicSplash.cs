// Stand-in for the SONIC_SPLASH scene asset: the loading screen (StartupManager) with blank art.
using UnityEngine;

/// <summary>
/// Builds the loading screen as one object with a mesh renderer and StartupManager. It fills the
/// manager's movie, loading pills, press-enter image and warning style.
/// </summary>
public static class Scene_SonicSplash
{
	public static void Build()
	{
		GameObject screen = new GameObject("LoadingScreen");
		screen.AddComponent<MeshRenderer>();
		StartupManager startup = screen.AddComponent<StartupManager>();
		startup.loadMovie = new MovieTexture();
		startup.LoadingPills = new Texture2D[4];
		// The four pills, LoadingPill0 to LoadingPill3, are 20 × 40, like the menu's loading
		// pills.
		for (int i = 0; i < startup.LoadingPills.Length; i++)
			startup.LoadingPills[i] = new Texture2D(20, 40) { name = "LoadingPill" + i };
		startup.pressEnterTexture = new Texture2D(400, 100) { name = "PressEnter" };
		startup.warningStyle = new GUIStyle { name = "Warning", wordWrap = true, alignment = TextAnchor.MiddleCenter };
	}
}
