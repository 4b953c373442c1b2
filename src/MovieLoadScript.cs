/*
 * Shows a looping movie texture on this object's renderer. Playing enables the renderer, and
 * stopping hides it.
 */
using UnityEngine;

public class MovieLoadScript : MonoBehaviour
{
	public MovieTexture loadMovie;
	public bool isPlayingMovie = true;
	// Use this for initialization
	void Start ()
	{
		renderer.material.SetTexture ("_MainTex",loadMovie);
		PlayMovie();
	}
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void SetMovie(MovieTexture newMovie)
	{
		StopMovie();
		this.loadMovie = newMovie;
		// Start is reused to bind the new texture and play it once the old one has stopped.
		Start();
	}
	public void PlayMovie()
	{
		isPlayingMovie = true;
		this.renderer.enabled = true;
		loadMovie.loop = true;
		loadMovie.Play ();
	}
	
	public void StopMovie()
	{ 
		isPlayingMovie = false;
		this.renderer.enabled = false;
		loadMovie.Stop ();
	}
}
