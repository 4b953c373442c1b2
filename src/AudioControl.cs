using UnityEngine;

/// <summary>
/// Wraps an audio engine with one slot per SOUNDS value. Slot 0 is the song, which the
/// sound-effects option never mutes.
/// </summary>
public class AudioControl : MonoBehaviour {
	private AudioEngine_Abstract audioEngine;
	
	public enum SOUNDS
	{
		SOUND_SONG = 0,
		SOUND_PAUSE = 1,
		SOUND_CHEER = 2,
		SOUND_MISS = 3,
		SOUND_STREAK = 4,
		SOUND_ONEPIE=5,
		SOUND_MIX1 = 6,
		SOUND_MIX2 = 7,
		SOUND_MIX3 = 8,
		SOUND_MIX4 = 9,
		SOUND_STREAK10 = 10,
		SOUND_STREAK20 = 11,
		SOUND_STREAK30 = 12,
		SOUND_STREAK40 = 13,
		SOUND_STREAK50 = 14,
		/// <summary>
		/// SOUND_TOTAL is the count that sizes the engine and playingList, and it is the upper
		/// bound in every check here. New sounds go above it.
		/// </summary>
		SOUND_TOTAL
	};
	
	private bool[] playingList;
	
	private GameDataScript gameDataScript;
	private GameManageScript gameManageScript;
	
	void Start () 
	{
		
		gameDataScript = (GameDataScript)FindObjectOfType(typeof(GameDataScript));
		gameManageScript = (GameManageScript)FindObjectOfType(typeof(GameManageScript));
		
		// Creates a GameDataScript when the scene has none, so the SoundEffects checks always have
		// an object to read.
		if(!gameDataScript)
		{
			GameObject go = new GameObject("GlobalObject");
			gameDataScript = go.AddComponent<GameDataScript>();
		}
	
	
	
		//Engine object
		audioEngine = new Unity_AudioControl((int)SOUNDS.SOUND_TOTAL);
		// Records which sounds were playing when the game paused, so that unpausing resumes only
		// those.
		playingList = new bool[(int)SOUNDS.SOUND_TOTAL];
		
	}
	
	//loads an audio file for playback of a song
	public bool loadSongAudio(string file)
	{
		return audioEngine.loadSongAudio(file);
	}
	
	//Message called on scene exit
	void OnDisable()
	{
		
		//release audio resorces
		audioEngine.release();
	}
	
	//Sets the volume for a specific sound allowing control over the music
	public void SetVolume(int sound, float vol)
	{
		
		//vol is a percentage between 0.0 & 1.0
		audioEngine.SetVolume(sound,vol);
	}
	
	//Stops all sounds
	public void stopAllSounds()
	{
		
		//Calls audio engine's stops method
		audioEngine.stopAllSounds();
	}
	
	//Stops the desired sound
	public void stopSound(int sound)
	{
		//Checks to see if it's within bounds
		if(sound >= (int)SOUNDS.SOUND_TOTAL)
		{
			return;
		}
		
		audioEngine.stopSound(sound);
	}
	
	//Pauses the desired sound
	public void pauseSound(int sound)
	{
		//Checks to see if it's within bounds
		if(sound >= (int)SOUNDS.SOUND_TOTAL)
		{
			return;
		}
	
		audioEngine.pauseSound(sound);
	}
	
	//Plays a desired audio sound (single instance)
	public bool playSound(int sound)
	{
		
		//Checks to see if it's within bounds
		if(sound >= (int)SOUNDS.SOUND_TOTAL)
		{
			
			//Returns false to denote no sound was started
			return false;
		}
		
		// When sound effects are off, every sound except the song is skipped but still reports
		// true, so callers treat it as started.
		if( sound != (int)SOUNDS.SOUND_SONG && !gameDataScript.SoundEffects) {
			return true;
		}
	
		return audioEngine.playSound(sound);
		
		
	}
	
	//Plays a desired audio sound through the engine's forced playback

	public bool ForcePlaySound(int sound)
	{
		
		//Checks to see if it's within bounds
		if(sound >= (int)SOUNDS.SOUND_TOTAL)
		{
			//Returns false to denote no sound was started
			return false;
		}
		
		if( sound != (int)SOUNDS.SOUND_SONG && !gameDataScript.SoundEffects) {
			return true;
		}
	
		return audioEngine.ForcePlaySound(sound);
		
		
	}
	
	
	public void PlayPauseSound()
	{
		
		// Forced playback is used here, and DidPause skips this slot, so the pause cue is not
		// paused along with everything else.
		ForcePlaySound((int)SOUNDS.SOUND_PAUSE);

	}
	
	//Plays a desired audio sound with either single instance or looping playback
	public bool playSoundLoop(int sound, bool loop) {
		
		
		//Checks to see if it's within bounds
		if(sound >= (int)SOUNDS.SOUND_TOTAL)
		{
			//Returns false to denote no sound was started
			return false;
		}
		
		if( sound != (int)SOUNDS.SOUND_SONG && !gameDataScript.SoundEffects) {
			return true;
		}
	
		return audioEngine.playSoundLoop(sound,loop);
	}
	
	//Checks to see if the desired sound is currently playing
	public bool soundIsPlaying(int sound) 
	{
		//Checks to see if it's within bounds
		if(sound >= (int)SOUNDS.SOUND_TOTAL)
		{
			return false;
		}
		
		return audioEngine.soundIsPlaying(sound);
	}
	
	//Returns the current playback position of the sound
	public float playbackPosition(int sound) 
	{
		//Checks to see if it's within bounds
		if(sound >= (int)SOUNDS.SOUND_TOTAL)
		{
			return 0.0f;
		}
		
		return audioEngine.playbackPosition(sound);
	}
	
	//Returns the length of the desired sound
	public float soundLength(int sound) 
	{
		//Checks to see if it's within bounds
		if(sound >= (int)SOUNDS.SOUND_TOTAL)
		{
			return 0.0f;
		}
		
		return audioEngine.soundLength(sound);
	}
	
	//Pauses or resumes the playing sounds
	public void DidPause(bool pause)
	{
		
		// Starts at 1 because the song, slot 0, is handled after the loop and only in PLAY_GAME.
		for(int i=1;i<(int)SOUNDS.SOUND_TOTAL;i++)
		{
			if(i==(int)SOUNDS.SOUND_PAUSE)
				continue;
			
			if(pause)
			{
				if(soundIsPlaying(i))
				{
					playingList[i] = true;
					audioEngine.pauseSound(i);
				}
				else 
				{
					playingList[i] = false;
				}
			}
			else
			{
				if(playingList[i])
				{
					// Calls the engine directly, so resuming skips both the sound-effects check
					// and the bounds check.
					audioEngine.playSound(i);
				}
				
			}
		}
		
		if(gameManageScript.gameState == GameManageScript.GAME_STATE.PLAY_GAME)
		{
			if(pause)
			{
				audioEngine.pauseSound((int)SOUNDS.SOUND_SONG);
			}
			else
			{
				// The song resumes only if isPlayingSong is still set.
				if( gameManageScript.isPlayingSong)
				{
					audioEngine.playSound((int)SOUNDS.SOUND_SONG);
				}
			}
		}
	}
	
}
