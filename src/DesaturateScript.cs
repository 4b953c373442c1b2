/*
 * Turns the failure warning on or off from the performance meter that ScoreSystemScript reports.
 * It does this by toggling the black and white camera and its grayscale and noise effects. Update
 * does nothing until SetBWCamera(false) has been called. After that, each frame compares the meter
 * with the two thresholds, and the no-fail quick play and failure warning settings can force the
 * camera off.
 */
using UnityEngine;

public class DesaturateScript : MonoBehaviour {
	public Camera  BWCamera;
	private NoiseEffect noiseEffect;
	private GrayscaleEffect grayscaleEffect;
	private ScoreSystemScript  scoreSystemScript;
	private float  thresholdNoise;
	private float thresholdGrayScale = ScoreSystemScript.FAIL_WARNING_THRESHOLD;
	private GameDataScript gameDataScript;
	private bool gameStart = false;
	
	public bool isDesaturating = false;
	
	void  Start (){
		scoreSystemScript = (ScoreSystemScript)FindObjectOfType(typeof(ScoreSystemScript));
		noiseEffect = (NoiseEffect)BWCamera.gameObject.GetComponent(typeof(NoiseEffect));
		grayscaleEffect = (GrayscaleEffect)BWCamera.gameObject.GetComponent(typeof(GrayscaleEffect));
		
		gameDataScript= (GameDataScript)FindObjectOfType(typeof(GameDataScript));
		
		// Noise starts at three fifths of the grayscale threshold, so a threshold of 0.5 gives
		// 0.3. Noise is added only after grayscale is already showing.
		thresholdNoise = thresholdGrayScale *3 /5 ;
	}
	
	public void SetBWCamera(bool enable)
	{
		// Passing true stops the per-frame checks in Update, so the camera this call shows stays
		// visible until a later call passes false.
		gameStart = !enable;
	
		
		BWCamera.gameObject.active = enable;
		grayscaleEffect.enabled = enable;
		
		if( enable)
			grayscaleEffect.rampOffset = -0.5f;
		else
			grayscaleEffect.rampOffset = 0;
			
	}
	
	
	
	void  Update (){
		if( !gameStart) 
			return;
		
		float score_meter = scoreSystemScript.GamePerformanceRatingMeter();
		
		if( (gameDataScript.IsQuickPlay && gameDataScript.QuickPlayNoFail) || !gameDataScript.FailureWarning)
		{
			if( BWCamera.gameObject.active)
				BWCamera.gameObject.active = false;
			
			isDesaturating = false;
			return;
		}
		
		if( score_meter <= thresholdGrayScale)
		{
			isDesaturating = true;
			if( !BWCamera.gameObject.active)
				BWCamera.gameObject.active = true;
			
			if( !grayscaleEffect.enabled)
				grayscaleEffect.enabled = true;
			
			if( noiseEffect.enabled )
				noiseEffect.enabled = false;
			
		}
		
		// This runs after the grayscale block, which turned noise off, so below this level noise
		// is switched straight back on in the same frame.
		if( score_meter <= thresholdNoise)
		{
			if( !BWCamera.gameObject.active)
				BWCamera.gameObject.active = true;
			
			if( !noiseEffect.enabled)
				noiseEffect.enabled = true;
		}
		
		if( score_meter > thresholdGrayScale)
		{
			isDesaturating = false;
			if( BWCamera.gameObject.active)
				BWCamera.gameObject.SetActiveRecursively(false);
		}
	}
}
