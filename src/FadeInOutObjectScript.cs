/*
 * Fades this renderer's material alpha in or out, switching the script on for the fade and off
 * once alpha reaches 1 or 0. FadeIn and FadeOut reset alpha and the start time and reactivate the
 * object. Update then applies the step each frame. A finished fade-out can also deactivate the
 * whole hierarchy.
 */
using UnityEngine;

public class FadeInOutObjectScript : MonoBehaviour {
	public enum FADE
	{
		NONE,
		IN,
		OUT,
	}

	public FADE fade = FADE.NONE;
	public bool deactiveAtFadeOut = true;
	public float duration = 1f;
	public float alpha = 1f;
	private float startFade;

	// Use this for initialization
	void Start () {

	}
	public void FadeIn()
	{
		enabled = true; //turn script on
		alpha = 0f;
		fade = FADE.IN;
		startFade = Time.time;
		gameObject.SetActiveRecursively(true);
	}
	
	public void FadeOut(bool deactive)
	{
		enabled = true; //turn script on
		alpha = 1f;
		fade = FADE.OUT;
		deactiveAtFadeOut = deactive;
		startFade = Time.time;
		gameObject.SetActiveRecursively(true);
	}
	
	void Update () {
		// The step grows with the time since the fade began and is added every frame, so the fade
		// speeds up. With duration 1, each frame half a second in adds 0.05.
		float fadeStep = (Time.time - startFade)/(duration*10.0f);
		if (fade == FADE.IN)
		{
			alpha +=fadeStep;
			if ( alpha > 1)
			{
				alpha = 1;
				renderer.material.color = new Color(renderer.material.color.r,renderer.material.color.g,renderer.material.color.b,alpha);
				enabled = false; //turn script off
				fade = FADE.NONE;
			}
			renderer.material.color = new Color(renderer.material.color.r,renderer.material.color.g,renderer.material.color.b,alpha);
		}
		else if (fade == FADE.OUT)
		{
			alpha -=fadeStep;
			if ( alpha < 0)
			{
				alpha = 0;
				renderer.material.color = new Color(renderer.material.color.r,renderer.material.color.g,renderer.material.color.b,alpha);
				enabled = false; //turn script off
				if (deactiveAtFadeOut)
					gameObject.SetActiveRecursively(false);
				fade = FADE.NONE;
			}
			renderer.material.color = new Color(renderer.material.color.r,renderer.material.color.g,renderer.material.color.b,alpha);
		}
	}
}
