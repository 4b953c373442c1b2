// Stand-in for the outside SplineInterpolator script (not in this tree): only the field src uses.
using UnityEngine;

public class SplineInterpolator : MonoBehaviour { public float timeFactor = 1f; }
