using UnityEngine;

/// <summary>
/// Maps four keys to two laser shooters: A and S fire paths 0 and 1 on the first shooter, D and F
/// on the second. The array needs at least two entries.
/// </summary>
public class ShootLaserControlScript : MonoBehaviour
{
	public ShootLaserScript[]	shootObjectScript;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if(Input.GetKeyDown("a"))
		{
			shootObjectScript[0].CreateLaser(0);
		}
		if(Input.GetKeyDown("s"))
		{
			shootObjectScript[0].CreateLaser(1);
		}

		if(Input.GetKeyDown("d"))
		{
			shootObjectScript[1].CreateLaser(0);
		}
		if(Input.GetKeyDown("f"))
		{
			shootObjectScript[1].CreateLaser(1);
		}
	}
}
