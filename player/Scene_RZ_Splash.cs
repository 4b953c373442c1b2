// Builder of the first scene (RZ_Splash): the intro movie (blank: missing art) on a screen object, then the licence agreement.
using UnityEngine;

public static class Scene_RZ_Splash
{
	public static void Build()
	{
		GameObject screen = new GameObject("MovieScreen", typeof(MeshRenderer));
		LoadingSceneScript loading = screen.AddComponent<LoadingSceneScript>();
		loading.loadMovie = new MovieTexture { name = "RZ_Splash" };
		loading.fadeObjects = new Renderer[0];
		loading.nextScene = ConstValue.EULA;
	}
}
