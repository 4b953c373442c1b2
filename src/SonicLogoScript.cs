using UnityEngine;

public class SonicLogoScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Opens the menu once the logo animation has stopped playing.
		if( !animation.isPlaying )
		{
			FadeLevelScript.FadeAndLoadLevel(ConstValue.MENU_LEVEL, null, 1f);
		}
	}
	
	
	void Awake()
	{
		
	}
}
