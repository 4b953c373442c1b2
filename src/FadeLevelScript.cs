using UnityEngine;

/// <summary>
/// Fades the screen to a texture (black when none is given) over fadeLength seconds, then loads
/// the level.
/// </summary>
public class FadeLevelScript : MonoBehaviour {
	private string level;
	private Texture2D fadeTexture;
	private float fadeLength;
	private float startTime;
	
	public static void FadeAndLoadLevel(string level, Texture2D fadeTexture, float fadeLength = 1f)
	{
		if(fadeTexture == null)
		{
			fadeTexture = new Texture2D(1, 1);
			fadeTexture.SetPixel(0, 0, Color.black);
			fadeTexture.Apply();
		}
		FadeLevelScript fade = (FadeLevelScript)new GameObject("Fade").AddComponent(typeof(FadeLevelScript));
		fade.level = level;
		fade.fadeTexture = fadeTexture;
		fade.fadeLength = fadeLength;
		fade.startTime = Time.time;
	}
	
	void Update () {
		if(Time.time - startTime >= fadeLength)
			Application.LoadLevel(level);
	}
	
	void OnGUI () {
		GUI.depth = -1000;
		GUI.color = new Color(1, 1, 1, Mathf.Clamp01((Time.time - startTime) / fadeLength));
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);
	}
}
