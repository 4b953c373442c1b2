/*
 * Spawns a beam at the first path point with beamMaterial and attaches a MixPowerMoveScript given
 * this script's speed, paths and destroy time. The beam then travels along the path and removes
 * itself.
 */
using UnityEngine;

public class MixPowerScript : MonoBehaviour {

	public GameObject Beam;
	public Material beamMaterial;
	public Transform [] paths;
	public float speed;
	public float destroyTime = 3f;
	// Use this for initialization
	void Start () {
		
	}
	
	void InitLaser()
	{
		GameObject newBeam = (GameObject)Instantiate(Beam,paths[0].position,Quaternion.identity);
		newBeam.renderer.material = beamMaterial;
		newBeam.AddComponent(typeof(MixPowerMoveScript));
		MixPowerMoveScript moveScript = (MixPowerMoveScript) newBeam.GetComponent(typeof(MixPowerMoveScript));
		moveScript.speed = speed;
		moveScript.paths = paths;
		moveScript.destroyTime = destroyTime;
	}
	
	public void CreateLaser()
	{
		// With no path points there is nowhere to spawn the beam.
		if (paths.Length == 0)
			return;
		
		InitLaser();

	}
}
