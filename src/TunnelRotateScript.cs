/*
 * On each physics step, rotates every tunnel by rotateSpeed × direction degrees about a z-axis
 * line. That line passes through the pivot's x and y at this object's z.
 */
using UnityEngine;

public class TunnelRotateScript : MonoBehaviour
{
	public Transform[] tunnels;
	public Transform		PivotPoint;
	public float			direction = 1.0f;
	public float			rotateSpeed = 1.0f;
	// Use this for initialization
	void Start ()
	{
	}

	
	void FixedUpdate () 
	{
		for(int i = 0 ; i < tunnels.Length; i++)
		{
			Vector3 pivot = 
				new Vector3(PivotPoint.position.x,PivotPoint.position.y,transform.position.z);
			tunnels[i].transform.RotateAround( pivot
				,new Vector3(0.0f,0.0f,1.0f),rotateSpeed*direction );
		}
	}
}
