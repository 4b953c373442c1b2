/*
 * Scrolls the renderer's main texture offset by scrollSpeed on each physics step while
 * startAnimation is true, and does the same for the "_SecondTex" mask when maskAnimtion is set.
 * When mainTextureSwap is on and the offset passes 1 (or -1 for a negative speed), the offset
 * resets to 0 and the next texture in the cycle is shown, along with the next mask if masks are
 * enabled.
 */
using UnityEngine;

public class VisTilingAnimScript : MonoBehaviour {
	
	public enum Direction
	{
		Horizontal,
		Vertical
	}
	
	public bool maskAnimtion = false;
	public bool mainTextureSwap = false;
	
	public Texture2D[] textures;
	public Texture2D[] maskTexture;
		
	private int textureCurIndex;
	private int maskCurIndex;
	
	public float scrollSpeed = 0.32f;
	public Direction direction = Direction.Vertical;
	
	private float offset;
	
	public bool startAnimation = false; 
	
	// Use this for initialization
	void Start () {
	  	offset = 0;
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		
		if (startAnimation)
		{
		
			// The offset grows per FixedUpdate, not per second. At 0.32 it reaches 1.28 on the
			// fourth step and wraps to 0. Without mainTextureSwap the offset is never reset.
			offset += scrollSpeed;
			
			if( mainTextureSwap ) {
				if(scrollSpeed > 0 && offset >= 1.0f) {
					offset = 0.0f;
					// The index cycles back to 0 after the last texture. textures must not be
					// empty here, because an integer % by zero length throws.
					textureCurIndex = (textureCurIndex+1)%textures.Length;
					renderer.material.SetTexture("_MainTex", textures[textureCurIndex]);
					
					if(maskAnimtion)
					{
						maskCurIndex = (maskCurIndex+1)%maskTexture.Length;
						renderer.material.SetTexture("_SecondTex", maskTexture[maskCurIndex]);
					}
				
				}else if(scrollSpeed < 0 && offset <= -1.0f) {
					offset = 0.0f;
					textureCurIndex = (textureCurIndex+1)%textures.Length;
					renderer.material.SetTexture("_MainTex", textures[textureCurIndex]);
					
					if(maskAnimtion)
					{
						maskCurIndex = (maskCurIndex+1)%maskTexture.Length;
						renderer.material.SetTexture("_SecondTex", maskTexture[maskCurIndex]);
					}
				
				}
			}

        	if(direction == Direction.Vertical)
			{
				renderer.material.mainTextureOffset = new Vector2(0, offset);
				
				if(maskAnimtion)
				{
					renderer.material.SetTextureOffset("_SecondTex", new Vector2(0, offset));
				}
			
			}else{
				renderer.material.mainTextureOffset = new Vector2(offset, 0);
				
				if(maskAnimtion)
				{
					renderer.material.SetTextureOffset("_SecondTex", new Vector2(offset, 0));
				}
			}
        }
		
	}
	
	/// <summary>
	/// StartAnimation, StopAnimation and ToggleAnimation only change the flag that FixedUpdate
	/// checks.
	/// </summary>
	public void StartAnimation()
	{
		startAnimation = true;
	}
	
	public void StopAnimation()
	{
		startAnimation = false;
	}
	
	public void ToggleAnimation()
	{
		startAnimation = !startAnimation;
	}
}
