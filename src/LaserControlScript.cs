using UnityEngine;

/// <summary>
/// Spawns the rainbow beam a laser leaves on arriving at its end point, on the laser's side.
/// </summary>
public class LaserControlScript : MonoBehaviour {
	public GameObject rainbow;
	public Transform leftStart, leftEnd, rightStart, rightEnd;

	public void CreateRainbow(bool isRight)
	{
		Transform start = isRight ? rightStart : leftStart;
		GameObject obj = (GameObject)Instantiate(rainbow, start.position, start.rotation);
		obj.layer = gameObject.layer;
		LaserMoveScript laserMoveScript = (LaserMoveScript)obj.GetComponent(typeof(LaserMoveScript));
		laserMoveScript.isRainbow = true;
		laserMoveScript.isRight = isRight;
		laserMoveScript.startPos = start;
		laserMoveScript.endPos = isRight ? rightEnd : leftEnd;
	}
}
