using UnityEngine;

/// <summary>
/// Uses BaseVisualizer behaviour with no additions.
/// </summary>
public class Vs3_CircuitControllerScript : BaseVisualizer
{

    // Use this for initialization
    void Start()
    {

    }
}
