/*
 * While doAnimation is set, moves movingObject from startPos to endPos, taking 1/speed seconds per
 * pass. ONETIME stops after one pass, and LOOP jumps back to the start and repeats.
 */
using UnityEngine;

public class MoveObjectScript : MonoBehaviour {
	public enum TYPE
	{
		ONETIME,
		LOOP,
		PINGPONG,
	}
	public Transform startPos;
	public Transform endPos;
	public Transform movingObject;
	public float speed;
	public TYPE m_type;
	public bool doAnimation;
	private float startAnimationTime;


	// Use this for initialization
	void Start () {
		startAnimationTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		if (doAnimation)
		{
			float val = (Time.time - startAnimationTime)*speed;
			switch (m_type)
			{
				case TYPE.ONETIME:
					movingObject.transform.position =  Vector3.Lerp(startPos.position, endPos.position, val);
					// Lerp clamps the fraction, so the object rests on endPos when the pass ends.
					if (val > 1)
						doAnimation = false;
					break;
				case TYPE.LOOP:
					Debug.Log("Move Object");
					movingObject.transform.position =  Vector3.Lerp(startPos.position, endPos.position, val);
					if (val > 1)
					{
						startAnimationTime = Time.time;
						movingObject.transform.position = startPos.position;
					}
					break;
				case TYPE.PINGPONG:
					break;
				
			}
		}
	}
	
	public void StartAnimation()
	{
		doAnimation = true;
		// Resetting the clock makes each start begin a fresh pass from startPos.
		startAnimationTime = Time.time;
	}

	public void StopAnimation()
	{
		doAnimation = false;
		startAnimationTime = 0;
	}
}
