/*
 * Spawns a beam at the first waypoint of paths0. It attaches a MixPowerMoveScript carrying this
 * script's speed, destroy time and one of two waypoint lists.
 */
using UnityEngine;

public class ShootLaserScript : MonoBehaviour {

	public GameObject Beam;
	public Transform[] paths0, paths1;
	public float speed = 20.0f;
	public float destroyTime = 3.0f;
	// Use this for initialization
	void Start () {
	
	}

	void InitLaser(int index)
	{
		GameObject beam = (GameObject)Instantiate(Beam,paths0[0].position, Quaternion.identity);
		beam.AddComponent(typeof(MixPowerMoveScript));
		MixPowerMoveScript mixPowerMoveScript = 
			(MixPowerMoveScript)beam.GetComponent(typeof(MixPowerMoveScript));
		mixPowerMoveScript.speed = speed;
		// Index 0 selects paths0, and any other value selects paths1.
		if(index == 0)
		{
			mixPowerMoveScript.paths = paths0;
		}
		else
		{
			mixPowerMoveScript.paths = paths1;
		}
		mixPowerMoveScript.destroyTime = destroyTime;
	
	}

	public void CreateLaser(int index)
	{
		// The spawn position is read from paths0[0], so an empty paths0 spawns nothing.
		if(paths0.Length==0) return;
		InitLaser(index);
		
	}
}
