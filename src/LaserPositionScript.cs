/*
 * Draws a wire box of sizeVector at this position in GizmosColor.
 */
using UnityEngine;

public class LaserPositionScript : MonoBehaviour {
	public Color GizmosColor;
	public Vector3 sizeVector;
	
	void OnDrawGizmos() {
		Gizmos.color = GizmosColor;
		Gizmos.DrawWireCube(transform.position, sizeVector);
	}
}
