using UnityEngine;

/// <summary>
/// GetKey holds true while the key is down, so Quit may be called on several frames.
/// </summary>
public class PressToExitScript : MonoBehaviour
{
	public string key = "escape";
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKey(key))
		{
			Debug.Log("exit");
			Application.Quit();
		}
	}
}
