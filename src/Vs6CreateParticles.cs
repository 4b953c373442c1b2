/*
 * When the "i" key is pressed, spawns a ring of copies of the particle prefab at this object's
 * position and hands each one an evenly spaced angle through Vs6ParticleMoveScript.MakeMove.
 */
using UnityEngine;

public class Vs6CreateParticles : MonoBehaviour
{
	public GameObject particle;
	public float createThreshhold = 5.0f;
	GameManageScript gameManageScript;
	Vector3 srcVector;
	
	public FREQUENCY frequency;
	
	public enum FREQUENCY
	{
		LOW = 0,
		MID = 1,
		HIGH = 2,
		ALL = 3
	}
	
	// Use this for initialization
	void Start()
	{
		gameManageScript = (GameManageScript)FindObjectOfType(typeof(GameManageScript));
	}
	
	public void CreateParticle(int numParticle, float speed, float dist, float dTime)
	{
		// With 10 particles the spacing is 36 degrees. The angle is incremented before use, so the
		// particles sit at 36, 72 and so on up to 360.
		float rotInterval = 360.0f / numParticle;
		float ang = 0;
		
		for (int i = 0; i < numParticle; i++)
		{
			GameObject obj = (GameObject)Instantiate(particle, transform.position, transform.rotation);
			// The prefab must carry a Vs6ParticleMoveScript, or MakeMove below fails.
			Vs6ParticleMoveScript movescript = (Vs6ParticleMoveScript)obj.GetComponent(typeof(Vs6ParticleMoveScript));
			
			ang += rotInterval;
			
			movescript.MakeMove(ang, speed, dist, dTime);
			
		}
		
		
	}
	
	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown("i"))
		{
			CreateParticle(10, 6.0f, 20.0f, 2.0f);
		}
	}
}
