/*
 * Builds one holder GameObject carrying soundCount AudioSources, indexed by sound number. Index 0
 * holds no clip until loadSongAudio loads the song; each other index gets the clip from Resources
 * under sounds/ named after the matching AudioControl.SOUNDS value. Every method indexes sources
 * directly, so a sound number outside 0 to soundCount-1 throws. Destroying the holder in release
 * removes every source along with it.
 */
using UnityEngine;

/// <summary>
/// The audio engine over the engine's own sources: one AudioSource per sound; slot 0 is the song,
/// loaded from a file, the others are the game's sound clips. Times are in seconds.
/// </summary>
public class Unity_AudioControl : AudioEngine_Abstract
{
	private GameObject holder;
	private AudioSource[] sources;
	
	public Unity_AudioControl(int soundCount)
	{
		holder = new GameObject("AudioEngine");
		sources = new AudioSource[soundCount];
		for(int i = 0; i < soundCount; ++i)
		{
			sources[i] = (AudioSource)holder.AddComponent(typeof(AudioSource));
			sources[i].playOnAwake = false;
			if(i > 0)
				sources[i].clip = (AudioClip)Resources.Load("sounds/" + (AudioControl.SOUNDS)i, typeof(AudioClip));
		}
	}
	
	public bool loadSongAudio(string file)
	{
		WWW www = new WWW("file://" + file);
		sources[0].clip = www.GetAudioClip(false);
		return sources[0].clip != null;
	}
	
	public void SetVolume(int sound, float vol) { sources[sound].volume = vol; }
	
	public void stopAllSounds()
	{
		for(int i = 0; i < sources.Length; ++i)
			sources[i].Stop();
	}
	
	public void stopSound(int sound) { sources[sound].Stop(); }
	
	public bool playSound(int sound)
	{
		if(sources[sound].clip == null)
			return false;
		// An already playing sound is left running; ForcePlaySound restarts it from the beginning
		// instead.
		if(!sources[sound].isPlaying)
			sources[sound].Play();
		return true;
	}
	
	public void pauseSound(int sound) { sources[sound].Pause(); }
	
	public bool ForcePlaySound(int sound)
	{
		if(sources[sound].clip == null)
			return false;
		sources[sound].Stop();
		sources[sound].Play();
		return true;
	}
	
	public bool playSoundLoop(int sound, bool loop)
	{
		sources[sound].loop = loop;
		return playSound(sound);
	}
	
	public bool soundIsPlaying(int sound) { return sources[sound].isPlaying; }
	
	public float playbackPosition(int sound) { return sources[sound].time; }
	
	public float soundLength(int sound) { return sources[sound].clip != null ? sources[sound].clip.length : 0f; }
	
	public void release()
	{
		Object.Destroy(holder);
	}
}
