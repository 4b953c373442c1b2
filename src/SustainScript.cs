/*
 * Moves a held note's body down its lane every frame and keeps sustainIsInTargetZone up to date
 * while it overlaps the target zone. The spawner sets the public references and calls the setters,
 * then setActive(true); until then, and while paused, Update does nothing. The position is derived
 * from song playback time rather than added up frame by frame, so it stays in step with the song.
 * Once the tail has passed the target, the note destroys its parent object and sets
 * GameManageScript.needToReloadActiveSustains.
 */
using UnityEngine;

/// <summary>
/// A held note: travels down its lane behind its parent note and is scored while its key is held
/// in the target zone.
/// </summary>
public class SustainScript : MonoBehaviour {
	public GameManageScript gameManageScript;
	public ScoreSystemScript scoreSystemScript;
	public GameObject parentObject;
	public int ledColor;
	public Vector3 startPosition;
	public Vector3 parentTargetZonePosition;
	public GameObject topLayer;
	public GameObject bottomLayer;
	public float totalTimeUserHeldKey;
	public float sustainDuration;
	public bool parentNoteWasScored;
	public bool sustainIsInTargetZone;
	
	private float globalSongTimeWhereSustainEnds;
	private int dataArrayIndex;
	private int gameObjectArrayIndex;
	private bool isActive;
	private bool isPause;
	
	public void setSustainDuration(float duration) { sustainDuration = duration; }
	public void setGlobalSongTimeWhereSustainEnds(float time) { globalSongTimeWhereSustainEnds = time; }
	public void setDataArrayIndex(int index) { dataArrayIndex = index; }
	public void setGameObjectArrayIndex(int index) { gameObjectArrayIndex = index; }
	public void setActive(bool active) { isActive = active; }
	public int getGameObjectArrayIndex() { return gameObjectArrayIndex; }
	
	void Update () {
		if(!isActive || isPause)
			return;
		// Zero when playback reaches the sustain's start time (end minus duration), then grows at
		// track length per travel time. With track 10, travel time 2, end 5 and duration 1,
		// playback 4 gives 0 and playback 5 gives 10 × 1 / 2 = 5 units down the track.
		float travelled = gameManageScript.trackTraversalDistance * (gameManageScript.getSongPlaybackPosition() - globalSongTimeWhereSustainEnds + sustainDuration) / gameManageScript.timeForLEDtoTravelDownTrack;
		transform.position = new Vector3(startPosition.x, startPosition.y, startPosition.z - travelled);
		sustainIsInTargetZone = isInTargetZone();
		if(getDistanceLeftToTravel() < 0)
		{
			isActive = false;
			Destroy(parentObject);
			GameManageScript.needToReloadActiveSustains = true;
		}
	}
	
	/// <summary>
	/// The zone reaches as far before the target as the notes' hit window.
	/// </summary>
	public bool isInTargetZone()
	{
		float zone = gameManageScript.trackTraversalDistance * (1 - gameManageScript.get_REQUIRED_ACCURACY_TO_SCORE());
		// The leading edge (lower z) must be within zone units beyond the target, and the tail
		// must not yet have passed it. With track 10 and required accuracy 0.9, the zone reaches 1
		// unit beyond the target.
		return transform.position.z - transform.localScale.z / 2 <= parentTargetZonePosition.z + zone && getDistanceLeftToTravel() >= 0;
	}
	
	/// <summary>
	/// How far the tail still is from the target zone.
	/// </summary>
	public float getDistanceLeftToTravel()
	{
		// Measured from the trailing edge (centre plus half the z scale), so the value turns
		// negative only once the whole body is past the target z, which Update treats as the end.
		return transform.position.z + transform.localScale.z / 2 - parentTargetZonePosition.z;
	}
	
	public void SetHit()
	{
		topLayer.SetActiveRecursively(true);
	}
	
	public void SetMissed()
	{
		topLayer.SetActiveRecursively(false);
	}
	
	public void SetMixPowerType()
	{
		bottomLayer.renderer.material.SetColor("_Emission", Color.white);
	}
	
	public void TurnOnMixPower(int level)
	{
		// The control script is looked up on every call, and level has to be a valid index into
		// its mixPowerColor array.
		MixPowerControlScript mixPowerControlScript = (MixPowerControlScript)FindObjectOfType(typeof(MixPowerControlScript));
		bottomLayer.renderer.material.SetColor("_Emission", mixPowerControlScript.mixPowerColor[level]);
	}
	
	public void DidPause(bool pause)
	{
		isPause = pause;
	}
}
