using UnityEngine;
using System.Collections;

/// <summary>
/// Base of every visualizer scene: the transition style VisualizerMasterScript reads, and param1
/// following the song's volume curve for ScaleObjectScript.
/// </summary>
public class BaseVisualizer : MonoBehaviour
{
	public enum TRANSITION
	{
		CROSSFADE,
		GOINGTHROUGH
	}
	public TRANSITION transition;
	public float param1;
	public float param3;
	public bool beingTranstioning;
	public bool canTransition = true;
	public string visualizerName;
	public float startTransitionTime;
	private GameManageScript gameManageScript;

	public virtual void StartAnimation()
	{
	}

	public virtual void StopAnimation()
	{
	}

	public virtual void RandConfig(int Seed)
	{
		Util.Debug_Log(name + " RandConfig " + Seed);
	}

	protected void Update()
	{
		if (!gameManageScript)
			gameManageScript = (GameManageScript)FindObjectOfType(typeof(GameManageScript));
		param1 = gameManageScript.curVolumeCurve;
	}

	/// <summary>
	/// Waits until the scene allows a change, then stops its animation and marks the start of the exit.
	/// </summary>
	public IEnumerator ReadyToTransition()
	{
		beingTranstioning = true;
		while (!canTransition)
			yield return 0;
		startTransitionTime = Time.time;
		StopAnimation();
	}
}
