using UnityEngine;
using System.Collections;
using System;

public class UserController : IController
{
	/// <summary>
	/// Unitialized leads to Requesting and then Initialized. Refresh starts the lookup only while
	/// the status is Unitialized, so it runs once at a time; a failed lookup goes back to
	/// Unitialized and the next Refresh asks again.
	/// </summary>
	private enum UserControllerStatus { Unitialized, Requesting, Initialized }
	private UserControllerStatus currentStatus;
	private PlatformController platformController;
	

	#region Constructor/Destructor
	// Constructor.
	public UserController()
	{
	}
	#endregion
	
	
	#region Interace Functions
	public void Startup()
	{
	}

	
	public void Refresh()
	{
		//Only check for user if the user controller is unintialized
		if (currentStatus == UserControllerStatus.Unitialized)
		{
			//Check The Platform Controller
			if (ControllerManager.Singleton.HasController(typeof(PlatformController)))
			{
				//Get Platform Object
				if (platformController == null)
				{
					platformController = (PlatformController)ControllerManager.Singleton.GetController(typeof(PlatformController));
				}
				
				//Look for the current user if the Platform Controller is read
				if (platformController.IsInitialized)
				{
					// Set before the asynchronous request, so later Refresh calls do not issue a
					// second User.All.
					currentStatus = UserControllerStatus.Requesting;
					Debug.Log("LOOKING FOR USER");
					User.All(User_AllCallBack);
				}
			}
		}
	}
	
	private void User_AllCallBack(bool success, object result)
	{
		// if the request succeeds and our result is an Array List, check for Current User
		if (success && result is ArrayList)
		{
			//Check the Network
			ArrayList users		= (ArrayList)result;
			string platformId	= platformController.PlatformUserId.ToString();
			string platformName = platformController.PlatformName;
			
			//Loop through users for Platform Id 
			foreach(User user in users)
			{
				// Matches on both login and platform, because the same id may exist on different
				// platforms.
				if (platformId.Equals(user["login"]) && platformName.Equals(user["platform_name"]))
				{
					User.CurrentUser = user;
					break;
				}
			}
				
			//Check if the user has been found on the network, if not create it
			if (User.CurrentUser == null)
			{
				// If CurrentUser is already set from before this lookup, the create step is
				// skipped even when no match was found.
				CreateCurrentUser();
			}
			else
			{
				CheckForNetworkExistence();
			}
		}
		else
		{
			currentStatus = UserControllerStatus.Unitialized;
		}
	}
	
	private void CreateCurrentUser()
	{
		//Create User
		User.CurrentUser = new User();
		User.CurrentUser["login"] = platformController.PlatformUserId;
		User.CurrentUser["platform_name"] = platformController.PlatformName;
		User.CurrentUser["username"] = platformController.PlatformUserName;

		//Save Current User
		User.CurrentUser.Save(User_SaveCallBack);
	}
	
	
	/// <summary>
	/// Ignores success, so the network record step runs even when the save failed.
	/// </summary>
	void User_SaveCallBack (bool success, object result)
	{
		CheckForNetworkExistence();	
	}
	
	private void CheckForNetworkExistence ()
	{
		
		//Set Current Status upon complete of this function, since this is the last function called
		currentStatus = UserControllerStatus.Initialized;
		
		//Check if the network contains a uni user record
		if (!User.CurrentUser.HasNetworkRecord)
		{
			User.CurrentUser.CreateNetworkRecord();
		}
		else 
		{
			//Only worry about chaning the network if there are any difference
			bool sameUsername = User.CurrentUser["username"].ToString().Equals(platformController.PlatformUserName);
			if (!sameUsername)
			{
				User.CurrentUser["username"] = platformController.PlatformUserName;
				User.CurrentUser.UpdateNetworkRecord();
			}
		}
	}
	
	public void Shutdown()
	{
		
	}
	
	#endregion
}
