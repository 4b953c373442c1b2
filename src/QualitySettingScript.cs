/*
 * Copies preset values into a shared GameDataScript, chosen by Unity's current quality level:
 * particle count, mesh quality, and whether glow and cross-fade are disabled. The GameDataScript
 * is looked up in Start, so QualitySet must be called after Start has run.
 */
using UnityEngine;

public class QualitySettingScript : MonoBehaviour
{
	private GameDataScript gameDataScript;
	// Use this for initialization
	void Start ()
	{
		gameDataScript = (GameDataScript)FindObjectOfType(typeof(GameDataScript));
	}


	public void QualitySet()
	{
		// Every level disables cross-fade. Only Fantastic and Beautiful keep glow. The particle
		// count steps down from 1000 to 500, 300 and 200, and mesh quality steps from HIGH to MED
		// to LOW.
		switch(QualitySettings.currentLevel)
		{
		case QualityLevel.Fantastic:
			gameDataScript.disableCrossFade = true;
			gameDataScript.disableGlowEffect = false;
			gameDataScript.numOfParticles = 1000;
			gameDataScript.mashQuality = GameDataScript.POLY.HIGH; 

			break;
		case QualityLevel.Beautiful:
			gameDataScript.disableCrossFade = true;
			gameDataScript.disableGlowEffect = false;
			gameDataScript.numOfParticles = 1000;
			gameDataScript.mashQuality = GameDataScript.POLY.MED; 
			break;					
		case QualityLevel.Good:

			gameDataScript.disableCrossFade = true;
			gameDataScript.disableGlowEffect = true;
			gameDataScript.numOfParticles = 500;
			gameDataScript.mashQuality = GameDataScript.POLY.MED; 

			break;						
		case QualityLevel.Simple:
			gameDataScript.disableCrossFade = true;
			gameDataScript.disableGlowEffect = true;
			gameDataScript.numOfParticles = 500;
			gameDataScript.mashQuality = GameDataScript.POLY.LOW; 

			break;						
		case QualityLevel.Fast:
			gameDataScript.disableCrossFade = true;
			gameDataScript.disableGlowEffect = true;
			gameDataScript.numOfParticles = 300;
			gameDataScript.mashQuality = GameDataScript.POLY.LOW; 

			break;						
		case QualityLevel.Fastest:
			gameDataScript.disableCrossFade = true;
			gameDataScript.disableGlowEffect = true;
			gameDataScript.numOfParticles = 200;
			gameDataScript.mashQuality = GameDataScript.POLY.LOW; 
			break;						
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
