/*
 * Draws a debug GUI of 64-pixel boxes down the left edge. The boxes show the first achievement
 * icon, the first leaderboard entry icon, the second friend icon and the platform user icon. Each
 * box is drawn only once its icon is ready or present. A button beside them opens a browser page.
 */
using UnityEngine;

public class tempTestScript : MonoBehaviour
{

	// Use this for initialization
    void Start()
    {
		
	
    }

    // Update is called once per frame
    void Update()
    {
    }
	
	void OnGUI()
	{
		if(ThirdPartyCommunityDataInterfaceScript.userAchievements != null)
		{
			// Only element 0 is read, and nothing is drawn until its icon reports ready.
			if(ThirdPartyCommunityDataInterfaceScript.userAchievements[0].icon.ready)
			{
				Rect r = new Rect(0,0,64,64);
				GUI.Box(r,ThirdPartyCommunityDataInterfaceScript.userAchievements[0].icon.texture);
			}
		}
		
		if(ThirdPartyCommunityDataInterfaceScript.leaderboards != null && ThirdPartyCommunityDataInterfaceScript.leaderboards[0].entries != null)
		{
			if(ThirdPartyCommunityDataInterfaceScript.leaderboards[0].entries[0].icon.ready)
			{
				Rect r = new Rect(0,65,64,64);
				GUI.Box(r,ThirdPartyCommunityDataInterfaceScript.leaderboards[0].entries[0].icon.texture);
			}
		}
		if(ThirdPartyCommunityDataInterfaceScript.friends != null && ThirdPartyCommunityDataInterfaceScript.friends.Length > 1)
		{
			// This reads the second friend, index 1, when there is one.
			if(ThirdPartyCommunityDataInterfaceScript.friends[1].icon.ready)
			{
				Rect r = new Rect(0,130,64,64);
				GUI.Box(r,ThirdPartyCommunityDataInterfaceScript.friends[1].icon.texture);
			}
		}
		// The platform controller is fetched again on every GUI pass, and its icon box appears
		// only while the icon is not null.
		PlatformController pC = (PlatformController)ControllerManager.Singleton.GetController(typeof(PlatformController));	
		if(pC.PlatformUserIcon != null)
		{
			Rect r = new Rect(0,195,64,64);
			GUI.Box(r,pC.PlatformUserIcon);
		}
		
		Rect button =new Rect(120,0,200,100);
		if(GUI.Button(button,"launch browser"))
		{
			ThirdPartyCommunityDataInterfaceScript.launchBrowser("http://www.google.com");
		}
	}
}
