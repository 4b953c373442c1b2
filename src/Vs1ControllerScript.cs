/*
 * Visualizer controller. In Awake it collects every SplineInterpolator in the scene, gets the
 * tiling and particle scripts from the visualizer object, and flips the tiling animation's flag.
 * It can then set all camera spline speeds at once or trigger the particle explosion.
 */
using UnityEngine;

public class Vs1ControllerScript : BaseVisualizer {
	public GameObject visualizer;
	
	public Transform[] cameraPositions;
	public SplineInterpolator[] splineInterpolator;
	
	private VisTilingAnimScript visTilingAnimScript;
	private ParticleScript particleScript;
	
	public Transform targetPosition;
	private Transform[] startPositions;
	public float fadeTime = 1.0f;   
	
	
	void Awake() {
        startTransitionTime = -1.0f;
		// Replaces any array assigned in the inspector with every SplineInterpolator found in the
		// scene.
		splineInterpolator = (SplineInterpolator[])FindObjectsOfType(typeof(SplineInterpolator));
		visTilingAnimScript = (VisTilingAnimScript)visualizer.GetComponent(typeof(VisTilingAnimScript));
		particleScript = (ParticleScript)visualizer.GetComponent(typeof(ParticleScript));
		
		if (visTilingAnimScript)
		{
			// This toggles rather than starts the animation, so the result is the opposite of
			// startAnimation's inspector value.
			visTilingAnimScript.ToggleAnimation();
		}
    }
	
	public void Explode() {
		// A modifier of 5 makes ParticleScript's restarted trail last five times its lifetime.
		particleScript.speed_modifier = 5.0f;
		particleScript.Reset();
	}
	 
	
	public void SetCameraSpeed(float speed)
	{
		for(int i = 0; i < splineInterpolator.Length; i++)
		{
			splineInterpolator[i].timeFactor = speed;
		}
	}
	
	public override void StartAnimation() {
		
		
		
	}
	
	public override void StopAnimation() {
		
		
	}
}
