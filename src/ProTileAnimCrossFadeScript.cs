using UnityEngine;

/// <summary>
/// A tunnel skin and its mask chosen by index (Vs3ControllerScript.RandConfig); the mask goes in
/// _SecondTex as in VisTilingAnimScript.
/// </summary>
public class ProTileAnimCrossFadeScript : MonoBehaviour {
	public Texture2D[] textures;
	public Texture2D[] maskTexture;

	public void setTextureIdxs(int textureIdx, int maskIdx)
	{
		renderer.material.SetTexture("_MainTex", textures[textureIdx]);
		renderer.material.SetTexture("_SecondTex", maskTexture[maskIdx]);
	}
}
