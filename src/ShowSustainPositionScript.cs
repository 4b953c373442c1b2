/*
 * Shifts this marker along z by GameManageScript's curDistance from its starting place, so the red
 * gizmo box drawn in the editor moves with it.
 */
using UnityEngine;

public class ShowSustainPositionScript : MonoBehaviour {
	
    GameManageScript gameManageScript;
    Vector3 orgPosition;

    // Use this for initialization
    void Start () {
        gameManageScript = (GameManageScript)FindObjectOfType(typeof(GameManageScript));
        orgPosition = transform.position;
    }
	
    // Update is called once per frame
    void Update () {
        transform.position = new Vector3(orgPosition.x, orgPosition.y, orgPosition.z + gameManageScript.curDistance);
 
    }
	
    void OnDrawGizmos () {
        Gizmos.color = Color.red;
		
        Vector3 drawPos = transform.position;
        Vector3 drawSize = new Vector3 (7.0f, 1.0f, 1.5f);
        Gizmos.DrawWireCube(drawPos, drawSize);
    }
}
