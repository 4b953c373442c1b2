/*
 * Circles a spawned object around a pivot point set by MakeMove, fades its alpha out over the last
 * second and destroys it once dTime has passed. It stays idle until MakeMove sets startMove.
 */
using UnityEngine;

public class Vs6ParticleMoveScript : MonoBehaviour
{
	public float angle = 90.0f; // current angle in degree
	public float speed = 10.0f; 
	public bool clockwise = true;
	
	public float pivotdistance = 2.0f; // distance from camera to circle movement
	float x;
	float z;
	
	public Vector3 parentPos;
	
	public float distroyTime;
	
	public bool startMove=false;
	float createTime;
	
	float startFadeTime;
	float fadeDuration;
	
	// Use this for initialization
	void Start()
	{
		
	}
	
	public void MakeMove(float ang, float spd, float dist, float dTime)
	{
		startMove = true;
		
		angle = ang;
		speed = spd;
		pivotdistance = dist;
		
		parentPos = transform.position;
		
		// Converts degrees to radians to place the pivot dist units from the spawn point. For
		// example, angle 90 and dist 20 put it 20 units along +x, so the object orbits at radius
		// 20.
		x = pivotdistance * Mathf.Sin((Mathf.PI / 180) * angle) + parentPos.x;
		z = pivotdistance * Mathf.Cos((Mathf.PI / 180) * angle) + parentPos.z;
		
		createTime = Time.time;
		distroyTime = dTime;
		
		// Fading begins one second before destruction, and alpha falls from 1 to 0 over that
		// second. With dTime 2, fading starts after 1 second.
		startFadeTime = dTime - 1.0f;
	}
	
	// Update is called once per frame
	void FixedUpdate()
	{
		if (!startMove)
			return;
		
		// The pivot is at height 0, and speed is in degrees per second around the world up axis.
		transform.RotateAround(new Vector3(x, 0, z), Vector3.up, speed * Time.deltaTime); // rotation
		
		//Fading here
		if ((Time.time - createTime) > startFadeTime)
		{
			
			float fadeTime = (Time.time - createTime) - startFadeTime;
			
			renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, 1.0f - fadeTime);
		}
			
		//Destory here
		if ((Time.time - createTime) > distroyTime)
		{
			Destroy(gameObject);
		}
	}
}
