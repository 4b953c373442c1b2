using UnityEngine;

public class BlinkObjectScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// The alpha goes between 0 and 1 and back every two seconds, so the object fades in and
		// out.
		renderer.material.SetColor("_Color", new Color(0,0,0,Mathf.PingPong(Time.time, 1)));
	}
}
