using UnityEngine;

/// <summary>
/// Holds colour-lerp settings and state only; this class declares no methods using them.
/// </summary>
public class MainColorChangeScript : MonoBehaviour {
	public bool      randomColor;
	private Color    startColor;                                  // Store the starting color
	private Color    targetColor;                                 // Store the end color to lerp to
	private float    startTime;                               // Start time for the color lerps
	public Renderer[] otherObject;
	public ParticleRenderer particle;
	public float lerpTime = 1f;
}
