using UnityEngine;

/// <summary>
/// Plays sound once, startAudioTime seconds after Start.
/// </summary>
public class PlaySoundScript : MonoBehaviour
{
	public AudioSource sound;
	public float startAudioTime;
	private float startTime;
	private bool  isPlaying = false;
	// Use this for initialization
	void Start ()
	{
		startTime = Time.time;
	}
	// Update is called once per frame
	void Update ()
	{
		if(!isPlaying)
		{
			if(Time.time - startTime > startAudioTime)
			{
				sound.Play();
				isPlaying = true;
			}
		}
	}
}
