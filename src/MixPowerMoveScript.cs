/*
 * Moves its object through the paths points in turn, each segment taking 1/speed seconds. It
 * destroys the object destroyTime seconds after the last point is reached.
 */
using UnityEngine;

public class MixPowerMoveScript : MonoBehaviour {
	public Transform[] paths;
	private float laserStartTime;
	public float destroyTime = 2f;
	public float speed = 1f;
	private float startTime = -1;
	private int targetIndex = 1;

	// Use this for initialization
	void Start () {
		laserStartTime = Time.time;
		targetIndex = 1;
	}
	
	// Update is called once per frame
	void Update () {
		if (targetIndex < paths.Length)
		{
			transform.position = Vector3.Lerp(paths[targetIndex-1].position, paths[targetIndex].position, (Time.time - laserStartTime)*speed);
			// Lerp clamps the fraction, so the object reaches the point before the next segment
			// starts from the current time.
			if ((Time.time - laserStartTime)*speed > 1)
			{
				targetIndex++;
				laserStartTime = Time.time;
			}
		}
		else
		{ 
			// A startTime of -1 means the delay has not begun, so the delay start is recorded only
			// once.
			if (targetIndex > paths.Length-1 && startTime == -1)  //start destrying after delay
				startTime = Time.time;
			if (Time.time - startTime > destroyTime)
				Destroy(gameObject);	
		}
		
		
	}

}
