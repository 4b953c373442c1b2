// Stand-in for the TRANSIT_LEVEL scene asset: the loading screen shown before the track (blank movie).
using UnityEngine;

public static class Scene_Transit
{
	public static void Build()
	{
		GameObject screen = new GameObject("LoadingScreen");
		screen.AddComponent<MeshRenderer>();
		LoadingSceneScript loading = screen.AddComponent<LoadingSceneScript>();
		loading.loadMovie = new MovieTexture();
		loading.fadeObjects = new Renderer[0];
		loading.nextScene = ConstValue.GAME_LEVEL;
	}
}
