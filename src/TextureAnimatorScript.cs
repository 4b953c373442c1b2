using UnityEngine;

/// <summary>
/// Scrolls a held note layer's texture, tiled numVerticalTiles times along its length.
/// </summary>
public class TextureAnimatorScript : MonoBehaviour {
	public float numVerticalTiles = 1;
	
	void Update () {
		renderer.material.mainTextureScale = new Vector2(1, numVerticalTiles);
		renderer.material.mainTextureOffset = new Vector2(0, Time.time % 1);
	}
}
