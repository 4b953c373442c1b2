/*
 * A visualizer controller whose start and stop animation overrides do nothing.
 */
using UnityEngine;

public class Vs4_Pre4ControllerScript : BaseVisualizer
{
    // Use this for initialization
    void Start()
    {

    }

    public override void StartAnimation()
    {
    }
    public override void StopAnimation()
    {
    }
}
