using UnityEngine;

public class TunnelPieceScript : MonoBehaviour
{
	public Transform pivotPositon;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Turns 20 degrees per second around the pivot's z axis.
		transform.RotateAround(pivotPositon.position, Vector3.forward, 20 * Time.deltaTime );
	}
}
