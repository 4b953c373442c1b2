/*
 * Fades the attached Light back and forth along the colors in colorOrder1, fadeTime seconds per
 * step; enabling the component restarts at the first pair.
 */
using UnityEngine;

public class LightColorChangeScript : MonoBehaviour {
	public enum Colors{BLACK, WHITE, GRAY, RED, GREEN, BLUE, CYAN, MAGENTA, YELLOW};
	 public Colors[] colorOrder1;
	private Color[] colorValue1;
	private Light light1;
	private int dir1 = 1;
	private float startTime;
	private int nextColorIndex1 = 1;
	public float fadeTime = 1f;
	
	// Use this for initialization
	void Start () {
		startTime = Time.time;
		// At least two entries are needed, since the first fade already reads index 1.
		colorValue1 = new Color[colorOrder1.Length];
		light1 = (Light)GetComponent(typeof(Light));
		SetColorValue();
	}
	
	private void SetColorValue() {
		for(int i = 0; i < colorOrder1.Length; i++) {
			if(colorOrder1[i] == Colors.BLACK)		{colorValue1[i] = Color.black;}
			else if(colorOrder1[i] == Colors.WHITE)	{colorValue1[i] = Color.white;}
			else if(colorOrder1[i] == Colors.GRAY)	{colorValue1[i] = Color.gray;}
			else if(colorOrder1[i] == Colors.RED)	{colorValue1[i] = Color.red;}
			else if(colorOrder1[i] == Colors.GREEN)	{colorValue1[i] = Color.green;}
			else if(colorOrder1[i] == Colors.BLUE)	{colorValue1[i] = Color.blue;}
			else if(colorOrder1[i] == Colors.CYAN)	{colorValue1[i] = Color.cyan;}
			else if(colorOrder1[i] == Colors.MAGENTA)	{colorValue1[i] = Color.magenta;}
			else if(colorOrder1[i] == Colors.YELLOW)	{colorValue1[i] = Color.yellow;}
		}
	}

	private void OnEnable() {
		startTime 	= Time.time;
		dir1 		= 1;
		nextColorIndex1 = 1;
	}
	
	// Update is called once per frame
	void Update () {
		// nextColorIndex1 - dir1 is the color being left; with three colors the pairs run 0→1,
		// 1→2, 2→1, 1→0, then 0→1 again, so the end colors are not repeated.
		light1.color = Color.Lerp(colorValue1[nextColorIndex1 - 1*dir1], colorValue1[nextColorIndex1], (Time.time - startTime ) / fadeTime);
		
		if (Time.time - startTime > 1f*fadeTime) {
			nextColorIndex1 += dir1;
			if(dir1 > 0) {
				if(nextColorIndex1 >= colorOrder1.Length) {
					nextColorIndex1 = colorOrder1.Length - 2;
					dir1 *= -1;
				} 
			} else {
				if (nextColorIndex1 < 0) {
					nextColorIndex1 = 1;
					dir1 *= -1;
				}
			}
			// Restarting the clock each step drops any time past fadeTime in that frame instead of
			// carrying it into the next fade.
			startTime = Time.time;
		}
	}
}
