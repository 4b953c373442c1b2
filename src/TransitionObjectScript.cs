/*
 * Hides its own object hierarchy once 0.6 seconds have passed since it was last enabled.
 */
using UnityEngine;

public class TransitionObjectScript : MonoBehaviour {
	private float startShowTime;
	private float interval = 0.6f;
	
	private void Start() {
	}
	
	private void OnEnable() {
		startShowTime = Time.time;
	}
	
	private void FixedUpdate() {
		if (Time.time - startShowTime > interval) {
			gameObject.SetActiveRecursively(false);
		}
	}
}
