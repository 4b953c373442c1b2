/*
 * While startAnimation is set, scrolls this material's main texture and its _SecondTex along one
 * axis, each at its own speed. Callers can also set the emission color. Offsets advance once per
 * fixed step and reset to 0 on reaching 1 or -1.
 */
using UnityEngine;

public class MixPowerTrackTileScript : MonoBehaviour {
	public enum Direction{
		Horizontal = 0,
		Vertical = 1,
	}
	
	public float scrollMainSpeed = 0.32f;
	public float scrollMaskSpeed = 0.32f;
	
	public Direction direction = Direction.Vertical;
	public bool startAnimation;
	
	private float mainOffset;
	private float maskOffset;
	
	void Start () {
		mainOffset = 0;
		maskOffset = 0;
	}
	
	void FixedUpdate () {
		if (startAnimation)
		{
			mainOffset += scrollMainSpeed;
			// The reset drops to 0 instead of carrying the overshoot over. At 0.32 per step the
			// offset goes 0.32, 0.64, 0.96, and then 1.28 becomes 0.
			if (scrollMainSpeed > 0 && mainOffset >= 1)
			{
				mainOffset = 0;
			}
			else if (scrollMainSpeed < 0 && mainOffset <= -1)
			{
				mainOffset = 0;
			}
			
			maskOffset += scrollMaskSpeed;
			if (scrollMaskSpeed > 0 && maskOffset >= 1)
			{
				maskOffset = 0;
			}
			else if (scrollMaskSpeed < 0 && maskOffset <= -1)
			{
				maskOffset = 0;
			}
			if (direction == Direction.Vertical)
			{
				renderer.material.mainTextureOffset = new Vector2(0,mainOffset);
				renderer.material.SetTextureOffset("_SecondTex", new Vector2(0,maskOffset)); //--> //gets or sets the texture offset associated with samplerName.
			}
			else
			{
				renderer.material.mainTextureOffset = new Vector2(mainOffset,0);
				renderer.material.SetTextureOffset("_SecondTex", new Vector2(maskOffset,0)); //--> //gets or sets the texture offset associated with samplerName.
			}
		
		}
	}
	void OnApplicationQuit()
	{
		// Accessing renderer.material gives this renderer its own material instance, which is
		// destroyed here on quit.
		if (renderer.material) //weird way to destroy but proper
			Destroy(renderer.material);
	}
	
	public void SetMainColor(Color mColor)
	{
		renderer.material.SetColor("_Emission", mColor);	
	}
	
	public void StartAnimation()
	{
		startAnimation = true;
	}
	
	public void StopAnimation()
	{
		startAnimation = false;
	}

}
