/*
 * Moves one note down its lane by the song clock, and removes it once it has shown its hit
 * explosion or has left the hit window unscored. KeyPressScript reads getPercent to judge a press
 * and sets noteScored and destroyAtTargetPosition on a hit. An unscored removal records a miss in
 * ScoreSystemScript and marks the parent MISSED in GameManageScript.
 */
using UnityEngine;

public class LEDScript: MonoBehaviour {
    public GameManageScript gameManageScript;
    public ScoreSystemScript scoreSystemScript;
    public GameDataScript gameDataScript;
    public int index;
    public float startTime;
    public float sustainsTime;
    public int ledColor; // Red, Blue, Green, Yellow
    public float enteringTime;
    public GameObject parentObject;
    public int parentID;
    public bool isLive = true;
	
    public int numChord;
    public int chordIndex;
    public bool isMixPowerNote;
	
    float distanceToTravelToTargetZone = -1;

    float startDestroyTime = -1;
    float showDestroyInterval = 0.500f;

    Transform line;

    public float targetTime;
    public Vector3 startPosition;
    public Vector3 targetZonePosition;

    public MeshFilter filter;
    public Mesh explodeMesh;
    public GameObject lineObj;
    public float createInterval = 0.5f;
    public bool destroyAtTargetPosition = false;
    public bool noteScored = false;
    bool isDestroyed;
    bool isPause;
    float percent;
    float songPlaybackPosition;
    Vector3 newPos;
	
    Texture originalTexture;
    Texture mixPowerTexture;



    // Use this for initialization
    void Start () {
        // Overrides any inspector value of createInterval.
        createInterval = 0.035f;
    }

    /// <summary>
    /// Moves the note by the song clock: percent is 0 at the start position and 1 at the target
    /// zone. A hit note shows its explosion, an unhit one is missed once past the hit window.
    /// </summary>
    void Update () {
        if( isPause || isDestroyed )
            return;
        songPlaybackPosition = gameManageScript.getSongPlaybackPosition();
        // Example: a travel time of 2 s, targetTime 10 and playback 11.5 give percent 0.75. Values
        // above 1 carry the note past the zone.
        percent = (songPlaybackPosition - targetTime) / gameManageScript.timeForLEDtoTravelDownTrack;
        newPos = startPosition + (targetZonePosition - startPosition) * percent;
        transform.position = newPos;
        if( lineObj )
            lineObj.transform.position = new Vector3(lineObj.transform.position.x, lineObj.transform.position.y, newPos.z);
        if( destroyAtTargetPosition && startDestroyTime == -1 ) {
            if( explodeMesh )
                filter.mesh = explodeMesh;
            startDestroyTime = Time.time;
        }
        // The note is removed 0.5 s after its explosion starts, or, if unscored, once percent
        // exceeds 2 - r + deltaTime, which is 1.2 plus one frame for r = 0.8.
        if( (startDestroyTime != -1 && Time.time - startDestroyTime > showDestroyInterval) ||
            (!noteScored && percent > 2 - gameManageScript.get_REQUIRED_ACCURACY_TO_SCORE() + Time.deltaTime) ) {
            if( !noteScored )
                gameManageScript.spawnedNoteObjectStatus[parentID] = (int)GameManageScript.NOTE_OBJECT_STATUS.MISSED;
            isLive = false;
            isDestroyed = true;
            DestroyLED();
        }
    }

    public float getPercent() {
        return percent;
    }

    public void DestroyLED() {
        if( false == noteScored ) {
            scoreSystemScript.MissedNote(false);
            scoreSystemScript.numMissingNote++;
        }

        // The child materials are per-object instances and are destroyed explicitly; the second
        // child's only at LOW mesh quality.
        Destroy(transform.GetChild(0).renderer.material);
        if( gameDataScript.mashQuality == GameDataScript.POLY.LOW )
            Destroy (transform.GetChild(1).renderer.material);
        Destroy(parentObject);
        // Flags GameManageScript to rebuild its active note lists.
        GameManageScript.needToReloadActiveLEDs = true;
        if( lineObj) {
            Destroy(lineObj);
            lineObj = null;
        }
        startDestroyTime = -1;
    }

    public void DidPause(bool pause) {
        isPause = pause;
    }
}
