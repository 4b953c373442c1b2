/*
 * Asks ThirdPartyCommunityDataInterfaceScript for the user's icon each frame until the request is
 * accepted, then asks for the user name when the icon arrives.
 */
using UnityEngine;

public class RefreshUserIconScript : MonoBehaviour {
	private bool needToRefreshUserIconAndName;

	// Use this for initialization
	void Start () {
	}
	
	void Awake() {
		needToRefreshUserIconAndName = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(needToRefreshUserIconAndName) {
			Debug.Log("getting icon and username");
			ThirdPartyCommunityDataInterfaceScript.CommunityDataCallbackType callback = iconLoaded;
			// A false return keeps the flag set, so the request is retried next frame.
			if(ThirdPartyCommunityDataInterfaceScript.getUserIcon(callback)) {
				needToRefreshUserIconAndName = false;
			}
		}
	}
	
	private void iconLoaded(bool rv) {
		Debug.Log("new icon retrieved");
		ThirdPartyCommunityDataInterfaceScript.getUserName();
	}
}
