using UnityEngine;

/// <summary>
/// Covers the rest of a released held note: a copy given a distanceToTravel moves down the track
/// at the notes' speed for that distance, then removes itself.
/// </summary>
public class TargetZoneMaskScript : MonoBehaviour {
	public float distanceToTravel;
	private GameManageScript gameManageScript;
	private bool travelling;
	
	void Start () {
		gameManageScript = (GameManageScript)FindObjectOfType(typeof(GameManageScript));
		travelling = distanceToTravel != 0;
	}
	
	void Update () {
		if(!travelling)
			return;
		float step = gameManageScript.trackTraversalDistance / gameManageScript.timeForLEDtoTravelDownTrack * Time.deltaTime;
		transform.position -= new Vector3(0, 0, step);
		distanceToTravel -= step;
		if(distanceToTravel <= 0)
			Destroy(gameObject);
	}
}
