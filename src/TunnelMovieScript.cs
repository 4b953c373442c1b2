/*
 * Picks one movie texture at random in Start, binds it to the renderer and plays it on a loop. The
 * S key replays it and the T key stops it.
 */
using UnityEngine;

public class TunnelMovieScript : MonoBehaviour
{
	public MovieTexture[] movieTextures;
	public bool isPlayingMovie = false;
	private int index;
	// Use this for initialization
	void Start () 
	{
		// Random.value × 10 lies in the range 0..10, and the modulo keeps the index inside the
		// array. For example, with 3 movies, 7.4 gives index 1.
		index = (int)((Random.value*10)%movieTextures.Length);
		renderer.material.SetTexture ("_MainTex",movieTextures[index]);
		PlayMovie();
	}	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown("s"))
		{
			PlayMovie();
		}
		if(Input.GetKeyDown("t"))
		{
			StopMovie();
		}
	}
	public void PlayMovie()
	{
		isPlayingMovie = true;
		renderer.enabled = true;
		movieTextures[index].loop = true;
		movieTextures[index].Play ();

	}
	
	public void StopMovie()
	{ 
		isPlayingMovie = false;
		renderer.enabled = false;
		movieTextures[index].Stop ();
	}
}
