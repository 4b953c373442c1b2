/*
 * Plays, stops and queries sounds by index into the audiosources array; SUCCESS_SONG and
 * FAILURE_SONG are fixed indexes into it.
 */
using UnityEngine;

public class AudioManagerScript : MonoBehaviour {
	public const int SUCCESS_SONG = 3;
	public const int FAILURE_SONG = 4;
	public AudioSource[] audiosources;
	
	public void PlayAudio(int index, bool loop) {
		audiosources[index].loop = loop;
		audiosources[index].Play();
	}

	public void StopAudio(int index) {
		audiosources[index].Stop();
	}
	
	public bool IsPlaying(int index) {
		return audiosources[index].isPlaying;
	}
}
