/*
 * Keeps the assigned effect disabled, enables it startAddEffectTime seconds after the timer
 * starts, and disables it duration seconds later, once.
 */
using UnityEngine;

public class AddImageEffectScript : MonoBehaviour {
	public MonoBehaviour effectScript;
	public bool playAuto = true;
	public float startAddEffectTime = 1f;
	public float duration = 2f;
	private float startTime;
	private bool add;
	// Use this for initialization
	void Start () {
		effectScript.enabled = false;
		if(playAuto) AddImageEffect();
	}
	
	public void AddImageEffect() {
		startTime = Time.time;
		add = false;
	}
	
	void Update() {
		if(playAuto) {
			if(!add) {
				if(Time.time - startTime > startAddEffectTime) {
					add = true;
					// The clock restarts so duration counts from enabling; with the defaults it
					// goes on near 1 s and off near 3 s.
					startTime = Time.time;
					effectScript.enabled = true;
				}
			} else {
				if(Time.time - startTime > duration) {
					effectScript.enabled = false;
					playAuto = false;
				}
			}
		}	
	}
}
