using UnityEngine;

public class FPSScript : MonoBehaviour {
	
	float updateInterval = 0.5f;
	private float accum = 0.0f; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	
	void Start()
	{
		// Without a GUIText the script disables itself, so Update never runs.
		if( !guiText )
		{
			print ("FramesPerSecond needs a GUIText component!");
			enabled = false;
			return;
		}
		timeleft = updateInterval;
	}
	
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Adds this frame's rate scaled by timeScale. For example, deltaTime 0.02 at timeScale 1
		// adds 50.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
	
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
		// display two fractional digits (f2 format)
			guiText.text = "" + (accum/frames).ToString("f2");
			// Resets to the full interval, dropping any overshoot.
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}

} 
