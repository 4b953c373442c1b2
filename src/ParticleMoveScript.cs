/*
 * While startAnim is set, moves the object speed units toward higher z on every physics step.
 */
using UnityEngine;

public class ParticleMoveScript : MonoBehaviour
{
	public bool startAnim;
	public float speed = 5.5f;
	
	void Start ()
	{
	}
	
	void FixedUpdate()
	{
		if(startAnim)
		{
			this.transform.position 
				= new Vector3(transform.position.x,transform.position.y,transform.position.z + speed);
			
		}
	}
}
