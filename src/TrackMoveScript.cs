/*
 * While moveTrack is set, rolls, lifts or drops the object. When the flag clears, the object
 * returns to the pose saved in Awake and the component disables itself. Comet mode eases the roll
 * out to angleValue, holds it, eases it back and then ends the move. Otherwise curveType chooses a
 * lift or drop with a tilt, or a fixed roll. DidPause freezes Update and shifts the comet timers,
 * so the ease resumes where it stopped.
 */
using UnityEngine;

public class TrackMoveScript: MonoBehaviour
{
	public bool moveTrack = false;
	private Quaternion 	orgRotate = new Quaternion();
	private Vector3		orgPos	= new Vector3(0.0f,0.0f,0.0f);
	private VisualizerMasterScript	visualizerMasterScript;
	private BaseVisualizer baseVisualizer;

	public float amoutShake = 1.0f;
	public float shakeSpeed = 1.0f;
	public float angleValue = 15.0f;
	private bool 	isPause = false;
	private float	startPauseTime;

	public float 	startCometTime;
	public float 	curCometDir;
	public float 	curveElapseTime;
	public int 		curveType;
	
	private Vector3 downPos;
	private Vector3 upPos;
	
	private HUDDrawScript	hudDrawScript;
	private GameDataScript gameDataScript;
	
	public bool 	isShootComet;
	public float	CometDir;
	public float	speed;
	private float	startStayTime = -1.0f;
	private float	stayTimeInterval;

	void	Awake()
	{
		orgRotate = transform.rotation;
		orgPos = transform.position;
		upPos = orgPos + Vector3.up * amoutShake;
		downPos = orgPos - Vector3.up * amoutShake;
		// The hold time at full roll reuses shakeSpeed.
		stayTimeInterval = shakeSpeed;
		isPause = false;
		hudDrawScript = (HUDDrawScript)FindObjectOfType(typeof(HUDDrawScript));
		gameDataScript = (GameDataScript)FindObjectOfType(typeof(GameDataScript));
	}

	public void SetMoveTrack(bool move)
	{
		if(!gameDataScript)
		{
			gameDataScript = (GameDataScript)FindObjectOfType(typeof(GameDataScript));
		}
		// Nothing happens when track sway is off or difficultyLevel is 0.
		if(!gameDataScript.canTrackSway) return;
		if(gameDataScript.difficultyLevel == 0) return;
		moveTrack = move;
		// Passing false only clears moveTrack. The next Update then restores the pose and disables
		// the component.
		if(move)
		{
			enabled = move;
		}
	}
	
	public bool isMovingTrack()
	{
		return moveTrack;
	}
	void	Update()
	{
		if(isPause) return;
		if(moveTrack) 
		{
			if(isShootComet)
			{
				hudDrawScript.alpha = 0.2f;
				// This local shadows the field and runs from 0 to 1 over 1/speed seconds; for
				// example, speed 2 gives 0.5 s. Lerp clamps it, so the angle stops at its end
				// value.
				float curveElapseTime = (Time.time - startCometTime) * speed;
				float angle = 0.0f;
				// The sign of CometDir decides which sign of curCometDir counts as the outbound
				// ease; the opposite sign is the return ease.
				if(CometDir > 0 )
				{
					if(curCometDir > 0)
					{
						angle = Mathf.Lerp(0.0f,angleValue,curveElapseTime);
						// -1 marks that the hold timer is not running.
						if(startStayTime == -1f && curveElapseTime > 1.0f)
						{
							startStayTime = Time.time;
						}
						if(startStayTime != -1f && Time.time - startStayTime > stayTimeInterval)
						{
							startCometTime = Time.time;
							// Flipping the sign starts the return ease with a fresh start time and
							// a stopped hold timer.
							curCometDir *= -1.0f;
							startStayTime = -1;
						}
					}
					else
					{
						angle = Mathf.Lerp(angleValue,0.0f,curveElapseTime);
						if(curveElapseTime > 1.0f)
						{
							// Clearing both flags lets the next Update restore the pose and
							// disable the component.
							isShootComet = false;
							moveTrack = false;
						}
					}
				}
				else
				{
					if(curCometDir < 0)
					{
						angle = Mathf.Lerp(0.0f,angleValue,curveElapseTime);
						if(startStayTime == -1f && curveElapseTime > 1.0f)
						{
							startStayTime = Time.time;
						}
						if(startStayTime != -1f && Time.time - startStayTime > stayTimeInterval)
						{
							startCometTime = Time.time;
							curCometDir *= -1.0f;
							startStayTime = -1;
						}
					}
					else
					{
						angle = Mathf.Lerp(angleValue,0.0f,curveElapseTime);
						if(curveElapseTime > 1.0f)
						{
							isShootComet = false;
							moveTrack = false;
						}
					}
				}
				transform.rotation = Quaternion.AngleAxis( angle,Vector3.forward);
				return;
			}
			if(curveType == 1)
			{
				// This uses the public curveElapseTime field as the Lerp fraction, clamped to the
				// range 0..1.
				transform.position = Vector3.Lerp(orgPos,upPos,curveElapseTime);
				transform.rotation = Quaternion.AngleAxis(angleValue, Vector3.right);
				return;
			}
			else if(curveType == 2)
			{
				transform.position = Vector3.Lerp(orgPos,downPos, curveElapseTime );
				transform.rotation = Quaternion.AngleAxis(angleValue, Vector3.right );
				return;
			}
			hudDrawScript.alpha = 0.2f;

			transform.rotation =Quaternion.AngleAxis(angleValue, Vector3.forward );
		}
		else
		{
			hudDrawScript.alpha = 1.0f;
			
			transform.rotation = orgRotate;
			transform.position = orgPos;
			enabled = false;
		}
		
	}
	public void DidPause(bool pause)
	{
		isPause = pause;
		if(isPause)
		{
			startPauseTime = Time.time;
		}
		else
		{
			if(moveTrack)
			{
				if(isShootComet)
				{
					float intervalTime = Time.time - startPauseTime;
					// Example: after a 3 s pause, startCometTime moves forward 3 s, so the elapsed
					// fraction picks up where it stopped.
					startCometTime += intervalTime; 
					if(startStayTime != -1f){
						startStayTime += intervalTime;
					}
				}
			}
		}
	}
}
