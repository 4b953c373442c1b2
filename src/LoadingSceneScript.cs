/*
 * Plays a movie once on this object's renderer, then moves to nextScene. With no fade objects it
 * starts an asynchronous load as soon as the movie stops. Otherwise it fades their emission to
 * black over one second and then loads the scene directly.
 */
using UnityEngine;
using System.Collections;

public class LoadingSceneScript : MonoBehaviour {
	
    public MovieTexture loadMovie;
    public string nextScene = ConstValue.GAME_LEVEL;
    bool	isCallLoad;
    public Renderer [] fadeObjects;
    Color[]	orgEmitColors;
    float startFadeTime;
    bool fadeOut;
    public bool isPlayingMovie = true;
    bool isloadLevel;
	
    void Start () {
        isCallLoad = false;
        isloadLevel = false;
        renderer.material.SetTexture ("_MainTex", loadMovie);
        if( fadeObjects.Length > 0 ) {
            orgEmitColors = new Color[fadeObjects.Length];
            for(int i=0;i<fadeObjects.Length;++i)
                orgEmitColors[i] = fadeObjects[i].material.GetColor("_Emission");
            fadeOut = true;
        }
        else {
            fadeOut = false;
        }
		
        PlayMovie();
        if( Screen.fullScreen)
            Screen.showCursor = false;
    }
	
    void Update () {
		
        // isCallLoad and isloadLevel keep the load from starting twice after the movie has
        // stopped.
        if(!loadMovie.isPlaying && !isCallLoad) {
            if( !fadeOut) {
                isCallLoad = false;
                if( !isloadLevel) {
                 	StartCoroutine(AsyncLoadLevel());
                    return;
                }
            }
            else {
                isCallLoad = true;
            }
			
            startFadeTime = Time.time;
        }
		
		
        if( isCallLoad) {
            float deltaTime = Time.time - startFadeTime;
            for(int i=0;i<fadeObjects.Length;i++)
                fadeObjects[i].material.SetColor("_Emission", Color.Lerp(orgEmitColors[i], Color.black, deltaTime));
			
            if( deltaTime > 1.0f)
                Application.LoadLevel(nextScene);
        }
    }
	
    IEnumerator AsyncLoadLevel() {
        isloadLevel = true;
        yield return Application.LoadLevelAsync(nextScene);
    }
	
    public void PlayMovie() {
        isPlayingMovie = true;
        renderer.enabled = true;
        loadMovie.loop = false;
        loadMovie.Stop();
        loadMovie.Play();
    }
}
