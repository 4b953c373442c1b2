/*
 * Moves a spawned cube through three phases on the physics tick. It slides toward lower z, then
 * tumbles in place, then slides on more slowly until it is destroyed.
 */
using UnityEngine;

public class CubeMoveScript : MonoBehaviour
{
	enum STATE
	{
		MOVE		= 0,
		ROTATE,
		MOVE2,
	};
	
	STATE state;
	
	private float curAngle	= 0.0f;
	private float speed		= 10.0f;
	private float rotateSpeed = 30.0f;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	void FixedUpdate ()
	{
		// state begins at MOVE because MOVE's enum value is 0.
		switch(state)
		{
		case	STATE.MOVE:
			this.transform.position 
			= new Vector3(transform.position.x,transform.position.y,transform.position.z - speed);
			if(transform.position.z < 630.0f)
			{
				speed = 0.0f;
				state = STATE.ROTATE;
			}
			break;
		case STATE.ROTATE:
			this.transform.Rotate(new Vector3(1.0f,0.0f,0.0f) * Time.deltaTime * rotateSpeed );
			this.transform.Rotate(new Vector3(0.0f,1.0f,0.0f) * Time.deltaTime * rotateSpeed );
			this.transform.Rotate(new Vector3(0.0f,0.0f,1.0f) * Time.deltaTime * rotateSpeed );
			// curAngle grows by a fixed 30 per step, regardless of time, so the tumble lasts 334
			// steps (334 × 30 = 10020 > 10000).
			curAngle += rotateSpeed;
			if(curAngle > 10000.0f)
			{
				state = STATE.MOVE2;
				speed = 5.0f;
			}
			break;
		case STATE.MOVE2:
			this.transform.position 
			= new Vector3(transform.position.x,transform.position.y,transform.position.z - speed);
			break;
		}
		// This check runs in every state, but only the two moving states can push z below 500.
		if(transform.position.z < 500.0f)
		{
			Destroy(this.gameObject);
			return;
		}
	}
}
