// Stand-ins for Unity's Standard Assets image effects (not in this tree): camera effects with only the fields src uses; nothing is drawn.
using UnityEngine;

public class GlowEffect : MonoBehaviour { }
public class GrayscaleEffect : MonoBehaviour { public float rampOffset; }
public class NoiseEffect : MonoBehaviour { }
public class MotionBlur : MonoBehaviour { public float blurAmount = 0.8f; }
