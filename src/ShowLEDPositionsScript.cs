/*
 * Marks a note position with a green gizmo box in the editor. When flagged as a start position,
 * the marker follows GameManageScript's curDistance along z each frame.
 */
using UnityEngine;

public class ShowLEDPositionsScript : MonoBehaviour {
    Vector3 orgPosition;
    public bool isStartPostion;
    public GUIStyle style;
    public bool				showInfo;
    public Camera			UIcameras;
    GameManageScript gameManageScript;
    // Use this for initialization
    void Start () {
        orgPosition = transform.position;
        gameManageScript = (GameManageScript)FindObjectOfType(typeof(GameManageScript));
    }
	
    // Update is called once per frame
    void Update () {
        if( false == isStartPostion)
            return;
        transform.position = new Vector3(orgPosition.x, orgPosition.y, orgPosition.z + gameManageScript.curDistance);
    }
	
    void OnDrawGizmos () {
        Gizmos.color = Color.green;
		
        Vector3 drawPos = transform.position;
        Vector3 drawSize = new Vector3 (7.0f, 1.0f, 1.5f);
        Gizmos.DrawWireCube(drawPos, drawSize);
    }
}
