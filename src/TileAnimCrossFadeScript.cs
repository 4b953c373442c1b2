using UnityEngine;

/// <summary>
/// A tunnel skin chosen from textures by index (Vs3ControllerScript.RandConfig).
/// </summary>
public class TileAnimCrossFadeScript : MonoBehaviour {
	public Texture2D[] textures;

	public void setTextureIdx(int idx)
	{
		renderer.material.SetTexture("_MainTex", textures[idx]);
	}
}
