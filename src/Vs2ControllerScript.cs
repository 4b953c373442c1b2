using UnityEngine;

public class Vs2ControllerScript : BaseVisualizer {
	
	/// <summary>
	/// Holds references only; this script gives them no behaviour.
	/// </summary>
	public GameObject[] layers;
	
	// Use this for initialization
	void Start () {
	
	}
}
