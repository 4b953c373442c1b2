/*
 * Schedules comets at random times, spawns one comet at each point in cometPostion, and 3.5
 * seconds later tells the TrackMoveScript to start moving the track. Start finds the
 * GameDataScript and TrackMoveScript and sets the first comet time. Update then checks both timers
 * each frame. DidPause moves both timers forward by the time spent paused, so the pause does not
 * make them fire early.
 */
using UnityEngine;

public class CometControlScript : MonoBehaviour {

	public GameObject cometObject;
	public Transform[] cometPostion;

    TrackMoveScript trackMoveScript;
    GameDataScript gameDataScript;
    bool isPause;
    float startPauseTime;

    /// <summary>
    /// A value of -1 means no track move is pending. CreateComet sets it, and Update clears it once
    /// delayInterval has passed.
    /// </summary>
    float startTrackMoveTime = -1;
    float delayInterval = 3.5f;


	public float minAppearance = 20.0f;
	public float maxAppearance = 40.0f;
	/// <summary>
	/// Update spawns nothing while this is at or below zero. It stays at -1 when canTrackSway is
	/// false at Start.
	/// </summary>
	private float nextCometTime = -1.0f;
    
    void setNextCometTime() {
        // When sway is not allowed, nextCometTime is left as it was, so no new comet is scheduled.
        if (gameDataScript && !gameDataScript.canTrackSway)
        {
            return;
        }

        // With the defaults of 20 and 40, a call at Time.time 100 schedules the next comet
        // somewhere between 120 and 140.
        float r = UnityEngine.Random.Range(minAppearance, maxAppearance);

        nextCometTime = Time.time + r;
    }

	// Use this for initialization
	void Start () {
        gameDataScript = (GameDataScript)FindObjectOfType(typeof(GameDataScript));
		trackMoveScript = (TrackMoveScript)FindObjectOfType(typeof(TrackMoveScript));

		setNextCometTime();
        isPause = false;
	}
	
	// Update is called once per frame
	void Update () {

        // While paused, neither timer is checked; DidPause shifts both timers when play resumes.
        if (isPause)
        {
            return;
        }

		if (nextCometTime > 0  && Time.time > nextCometTime)
		{
			CreateComet();
		}

        // For example, comets created at 10.0 with delayInterval 3.5 start the track move on the
        // first frame after 13.5.
        if (trackMoveScript && startTrackMoveTime != -1 && Time.time - startTrackMoveTime > delayInterval)
        {
            trackMoveScript.startCometTime = Time.time;
            // Resetting to -1 makes the track move start only once for each CreateComet call.
            startTrackMoveTime = -1;
            trackMoveScript.SetMoveTrack(true);

        }
	}

	public void CreateComet() {

        // if it's VR2 scene; do not start!
        if (gameDataScript && !gameDataScript.canTrackSway)
        {
            return;
        }

        // This returns without rescheduling, so nextCometTime stays in the past and Update keeps
        // calling CreateComet every frame while the difficulty is 0.
        if (gameDataScript && gameDataScript.difficultyLevel == 0)
        {
            return;
        }


		// A comet is not spawned while the track is already moving; the comet is pushed to a new
		// random time instead.
		if (trackMoveScript && trackMoveScript.isMovingTrack() ) {
			setNextCometTime();
			return;
		}

        bool bPlayshot = false;
        // A single coin flip decides the direction for every comet spawned in this call.
        float r = UnityEngine.Random.value;
        if (r < 0.5f)
        {
            bPlayshot = true;
        }


		for(int i = 0; i < cometPostion.Length; i++) {
			GameObject cometInstance = (GameObject)Instantiate(cometObject, cometPostion[i].transform.position, cometPostion[i].transform.rotation);
            cometInstance.layer = gameObject.layer;
            
            MoveObjectScript objectMoveScript = (MoveObjectScript)cometInstance.GetComponent(typeof(MoveObjectScript));
            if (bPlayshot)
            {
                // Moves this comet's end point 5 units toward negative x.
                objectMoveScript.endPos.position = new Vector3(objectMoveScript.endPos.position.x - 5, objectMoveScript.endPos.position.y, objectMoveScript.endPos.position.z);
                if (trackMoveScript)
                {
                    // Sets a track swing of +25 with direction 1; the else branch mirrors this
                    // with -25 and -1. The same values are written on every loop pass.
                    trackMoveScript.angleValue = 25;
                    trackMoveScript.isShootComet = true;
                    trackMoveScript.CometDir = 1;
                    trackMoveScript.curCometDir = trackMoveScript.CometDir;
                    trackMoveScript.speed = 0.5f;
                }

            }
            else
            {
                // trackMove back & forth
                if (trackMoveScript)
                {
                    trackMoveScript.angleValue = -25;
                    trackMoveScript.isShootComet = true;
                    trackMoveScript.CometDir = -1;
                    trackMoveScript.curCometDir = trackMoveScript.CometDir;
                    trackMoveScript.speed = 0.5f;
                }
            }

            
		}
		// move the camera
        startTrackMoveTime = Time.time;
		
		// set next time
		setNextCometTime();
	}

    /// <summary>
    /// For example, pausing at 50 and resuming at 58 adds 8, so a comet due at 130 now appears at
    /// 138.
    /// </summary>
    public void DidPause(bool pause)
    {
        isPause = pause;

        if (isPause)
        {
            startPauseTime = Time.time;
        }
        else
        {
            float difInterval = Time.time - startPauseTime;
            if (startTrackMoveTime != -1)
            {
                startTrackMoveTime += difInterval;
            }

            nextCometTime += difInterval;
        }

    }
}
