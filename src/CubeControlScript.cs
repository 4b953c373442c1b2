using UnityEngine;

/// <summary>
/// Pressing 8 clones every template cube at its own pose and attaches movement to each clone.
/// </summary>
public class CubeControlScript : MonoBehaviour
{
	public GameObject[]	cubes;
	// Use this for initialization
	void Start () {
	
	}
	
	public void CreateCube()
	{
		for (int i =0 ; i < cubes.Length; i++) 
		{
			GameObject cube = (GameObject)Instantiate(cubes[i],cubes[i].transform.position, cubes[i].transform.rotation);
			cube.AddComponent(typeof(CubeMoveScript));
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown("8"))
		{
			CreateCube();
		}
	}
}
