using UnityEngine;
using System.Collections;

/// <summary>
/// Scene fades for VisualizerMasterScript, one instance reached by use: the outgoing cameras draw
/// into a texture laid over the screen while its alpha falls, and the track cameras draw on top.
/// </summary>
public class CrossFadeScript : MonoBehaviour {
	public static CrossFadeScript use;
	public Texture fadeTexture;
	public float fadeTime = 1f;
	public bool isDesaturating;
	private Texture tex;
	private float alpha;
	private Camera[] trackCameras;

	void Awake () {
		use = this;
	}

	void OnGUI () {
		if (!tex || alpha <= 0)
			return;
		GUI.depth = -1000;
		GUI.color = new Color(1f, 1f, 1f, alpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), tex);
		GUI.color = Color.white;
		if (Event.current.type == EventType.Repaint)
		{
			foreach (Camera c in trackCameras)
				c.Render();
		}
	}

	public IEnumerator CrossFadePro(Camera[] camsOut, Camera[] camsIn, float time, float delay, Camera[] track)
	{
		yield return new WaitForSeconds(delay);
		RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
		foreach (Camera c in camsOut)
			c.targetTexture = rt;
		foreach (Camera c in camsIn)
			c.gameObject.active = true;
		trackCameras = track;
		tex = rt;
		for (alpha = 1f; alpha > 0f; alpha -= Time.deltaTime / time)
			yield return 0;
		tex = null;
		foreach (Camera c in camsOut)
			c.targetTexture = null;
		rt.Release();
	}

	/// <summary>
	/// Fades the cameras in from black or out to black over fadeTime seconds.
	/// </summary>
	public IEnumerator FadePro(Camera[] cams, Camera[] track, bool fadeIn)
	{
		trackCameras = track;
		tex = fadeTexture;
		for (float t = 0f; t < 1f; t += Time.deltaTime / fadeTime)
		{
			alpha = fadeIn ? 1f - t : t;
			yield return 0;
		}
		alpha = fadeIn ? 0f : 1f;
		if (fadeIn)
			tex = null;
		else
		{
			foreach (Camera c in cams)
				c.enabled = false;
		}
	}

	/// <summary>
	/// Greys the cameras over the given seconds and holds until isDesaturating is cleared.
	/// </summary>
	public IEnumerator DesaturatePro(Camera[] cams, Camera[] track, int seconds)
	{
		isDesaturating = true;
		float start = Time.time;
		while (isDesaturating)
		{
			SetGrayscale(cams, true, -0.5f * Mathf.Clamp01((Time.time - start) / seconds));
			SetGrayscale(track, true, -0.5f * Mathf.Clamp01((Time.time - start) / seconds));
			yield return 0;
		}
		SetGrayscale(cams, false, 0f);
		SetGrayscale(track, false, 0f);
	}

	void SetGrayscale(Camera[] cams, bool enable, float rampOffset)
	{
		foreach (Camera c in cams)
		{
			GrayscaleEffect grayscaleEffect = (GrayscaleEffect)c.GetComponent(typeof(GrayscaleEffect));
			if (grayscaleEffect)
			{
				grayscaleEffect.enabled = enable;
				grayscaleEffect.rampOffset = rampOffset;
			}
		}
	}
}
