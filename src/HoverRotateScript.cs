using UnityEngine;

public class HoverRotateScript : MonoBehaviour {
	public enum AXIS{X, Y, Z};
	public AXIS axis = AXIS.Z;
	public float speed = 2f;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Speed is in degrees per second because it is scaled by deltaTime.
		switch(axis) {
		case AXIS.X:
			transform.Rotate(Vector3.right*Time.deltaTime*speed);
			break;
		case AXIS.Y:
			transform.Rotate(Vector3.up*Time.deltaTime*speed);
			break;
		case AXIS.Z:
			transform.Rotate(Vector3.forward*Time.deltaTime*speed);
			break;
		}
	}
}
