using UnityEngine;

/// <summary>
/// Uses BaseVisualizer behaviour with no additions.
/// </summary>
public class Vs4ControllerScript : BaseVisualizer
{
    // Use this for initialization
    void Start()
    {

    }
}
