/*
 * Slides the object from startPos to endPos over 1/speed seconds, requests a rainbow from
 * LaserControlScript on arrival unless it is one, and destroys itself destroyTime seconds later.
 */
using UnityEngine;

public class LaserMoveScript : MonoBehaviour {
	public Transform startPos;
	public Transform endPos;
	public bool isRight;
	public bool isRainbow;
	public float destroyTime = 2f;
	public float speed = 1f;
	
	private float startTime = -1f;
	private float laserStartTime;
	private LaserControlScript laserControlScript;
	// Use this for initialization
	void Start () {
		laserControlScript = (LaserControlScript)FindObjectOfType(typeof(LaserControlScript));
		laserStartTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
	
		// Lerp clamps t at 1, so the object ends exactly on endPos for the check below.
		transform.position = Vector3.Lerp(startPos.position, endPos.position, (Time.time - laserStartTime)*speed);
		
		if(transform.position == endPos.position) {
			if(startTime == -1f) {
				startTime = Time.time;
				if(!isRainbow) {
					laserControlScript.CreateRainbow(isRight);
				}
			} else {
				if(Time.time - startTime > destroyTime) {
					Destroy(gameObject);
				}
			}
				
		}
	}
}
