/*
 * Each physics step, moves every camera down from startPosition toward endPosition. When a camera
 * reaches the end, it jumps back to the start and gets startDepthValue, and every other camera's
 * depth goes up by 1, so the cameras take turns in the stack.
 */
using UnityEngine;

public class Vs2CameraScript : MonoBehaviour {
	
	public Camera[] cameras;
	private Vector3 orgStartPostion;
	public float speed = 0.2f;
	
	public WrapMode m_WrapMode = WrapMode.Loop;
	
	public bool startAnimation = false;
	
	public Transform startPosition;
	public Transform endPosition;
	
	public int startDepthValue = 20;
	
	public bool setClearFlag;
	
	// Use this for initialization
	void Start () {
		
		orgStartPostion = startPosition.position;
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		
		if (startAnimation)
		{
			for(int j=0; j<cameras.Length; j++){
				// The lerp factor is the distance below the start, after a further step of speed,
				// divided by the total height. With a start y of 10, an end y of 0 and a speed of
				// 0.2, a camera at y 10 gets t = 0.02 and moves to y 9.8. This assumes the start
				// is above the end.
				cameras[j].transform.position = Vector3.Lerp(orgStartPostion, endPosition.position, Mathf.Abs(cameras[j].transform.position.y-speed-orgStartPostion.y)/(orgStartPostion.y-endPosition.position.y));
				
				cameras[j].clearFlags = CameraClearFlags.Depth;
				
				if(cameras[j].transform.position.y <= endPosition.position.y)
				{
					
					// allow the previous camera to clear
					if(setClearFlag)
					{
						// This is the previous camera; index 0 wraps around to the last camera.
						int i = j-1;
						if(i<0)
						{
							i = cameras.Length+i;
						}
						cameras[i].clearFlags = CameraClearFlags.SolidColor;
					}
					
					cameras[j].transform.position = orgStartPostion;
					cameras[j].depth = startDepthValue;
					for(int i = 0; i < cameras.Length;i++)
					{
						if(j != i)
						{
							cameras[i].depth = cameras[i].depth + 1;
						}
					}
					
				}
				
			}
		}
	}
	
}
