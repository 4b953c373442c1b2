using UnityEngine;

/// <summary>
/// Marker for a pulsing tunnel piece; Vs3ControllerScript keeps a field of it and gives it no behaviour.
/// </summary>
public class ThrumpingScript : MonoBehaviour {
}
