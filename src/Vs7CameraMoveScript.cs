/*
 * Spins this object on three axes by a per-frame number of degrees, changed one step per key press
 * with the arrow keys and keypad 0 and 1.
 */
using UnityEngine;

public class Vs7CameraMoveScript : MonoBehaviour
{
	public float rotateX = 0;
	public float rotateY = 0;
	public float rotateZ = 0;
	
	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
		// Presses accumulate, and the value is applied every frame, so two Down presses turn the
		// object 2 degrees per frame.
		if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			rotateY += 1;
		}
		
		if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			rotateY -= 1;
		}
		
		// Only releasing Down, Right or Keypad1 resets its axis to 0. Releasing Up, Left or
		// Keypad0 keeps the rate.
		if (Input.GetKeyUp(KeyCode.DownArrow))
		{
			rotateY = 0;
		}
		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			rotateX -= 1;
		}
		
		if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			rotateX += 1;
		}
		
		if (Input.GetKeyUp(KeyCode.RightArrow))
		{
			rotateX = 0;
		}
		
		if (Input.GetKeyDown(KeyCode.Keypad0))
		{
			rotateZ -= 1;
		}
		
		if (Input.GetKeyDown(KeyCode.Keypad1))
		{
			rotateZ += 1;
		}
		
		if (Input.GetKeyUp(KeyCode.Keypad1))
		{
			rotateZ = 0;
		}
		
		transform.Rotate(Vector3.right * rotateX);
		transform.Rotate(Vector3.up * rotateY);
		transform.Rotate(Vector3.forward * rotateZ);
	}
}
