/*
 * Switches menu backgrounds, each viewed by the background and foreground cameras at the same
 * index. Start hides the transition and fade mask objects and shows the initial background;
 * ActiveBG swaps cameras and plays the camera animation forward or reversed; TransitionTo(-1)
 * instead shows the transition and fade mask and flags the game screen.
 */
using UnityEngine;

public class MenuBGControlScript : MonoBehaviour {
	public Texture2D fadeTexture;
	public float fadeDuration = 2f;
	public int frameInterval = 25;
	public GameObject[] backgroundObjects;
	public GameObject[] foregroundObjects;
	public Camera[] bgCameras;
	public Camera[] fgCameras;
	public int curActiveBG = 0;
	public int nextActiveBG = 0;
	public GameObject transitionObject;
	public GameObject fadeMaskObject;
	private bool gotoGameScreen = false;
	public Animation cameraAnimation;
	private AudioManagerScript audioManagerScript;
	
	private void Start() {
		audioManagerScript = (AudioManagerScript)FindObjectOfType(typeof(AudioManagerScript));
		transitionObject.SetActiveRecursively(false);
		fadeMaskObject.SetActiveRecursively(false);
		DisableCamera();
		ActiveBG(curActiveBG);
	}
	
	private void DisableCamera() {
		for (int i = 0; i < bgCameras.Length; i++) {
			bgCameras[i].gameObject.active = false;
		}
		
		for (int i = 0; i < fgCameras.Length;i++) {
			fgCameras[i].gameObject.active = false;
		}
	}
	
	public void ActiveBG(int index) {
		Util.Debug_Log("ActiveBG*************** "+index);
		DisableCamera();
		// The outgoing and incoming camera pairs both stay on so the animation can move between
		// them; index and curActiveBG must be valid in both camera arrays.
		bgCameras[curActiveBG].gameObject.active = true;
		fgCameras[curActiveBG].gameObject.active = true;
			
		bgCameras[index].gameObject.active = true;
		fgCameras[index].gameObject.active = true;
		
		if (index == curActiveBG) return;
		
		if (audioManagerScript) {
			audioManagerScript.PlayAudio(0, false);
		}
		
		if (index > curActiveBG) {
			cameraAnimation["scene1"].time = 0;
			cameraAnimation["scene1"].speed = 1;
			cameraAnimation.Play("scene1");
		} else {
			Debug.Log("curActiveBG*************** "+curActiveBG);
			// Starting at time 1 with speed -1 runs the clip backwards, used when moving to a
			// lower index.
			cameraAnimation["scene1"].speed = -1;
			cameraAnimation["scene1"].time = 1;
			cameraAnimation.Play("scene1");
		}
		
		curActiveBG = index;
		
		if (gotoGameScreen) {
			// After TransitionTo(-1), later switches hide every background and foreground object;
			// foregroundObjects needs at least as many entries.
			for (int i = 0; i < backgroundObjects.Length; i++) {
				backgroundObjects[i].SetActiveRecursively(false);
				foregroundObjects[i].SetActiveRecursively(false);
			}
		}
	}
	
	public void TransitionTo(int index) {
		if (index == -1) {
			gotoGameScreen = true;
			nextActiveBG = index;
			transitionObject.SetActiveRecursively(true);
			fadeMaskObject.SetActiveRecursively(true);
			return;
		}
		nextActiveBG = index;
		
		ActiveBG(index);
	}
	private void Update() {
	
	}	
}
