/*
 * Declares the contract an audio back end fulfils: loading a song file, then playing, looping,
 * pausing, stopping, timing and setting volume for sounds chosen by integer index, and releasing
 * resources.
 */
using System;
using UnityEngine;
using Random = System.Random;

public interface AudioEngine_Abstract
{
	bool loadSongAudio( string file );

	void SetVolume(int sound, float vol);
	void stopAllSounds();
	void stopSound( int sound );
	bool playSound( int sound );
	void pauseSound( int sound );
    bool ForcePlaySound(int sound);
	bool playSoundLoop( int sound, bool loop );
	bool soundIsPlaying(int sound);
	
	float playbackPosition(int sound);
	
	float soundLength(int sound);
    void release();
}
