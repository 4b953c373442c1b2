/*
 * Shows the player's achievements: Show builds the view, opens a cancellable loading popup and
 * asks the PlatformController singleton to load stats and achievements, and the controller's
 * Updated event later fills the view or shows an error. If the load request is refused, tryAgain
 * makes any later non-achievement update event retry it. Cancel and Back share one handler that
 * closes the popup and returns the main menu to its previous state.
 */
using UnityEngine;

public class AchievementsViewController : ViewController {
	private AchievementsView achievementsView;
	private PlatformController platformController;
	private LoadingView loadingView;
	public bool tryAgain = false;
	
	public override void Show()
	{
        achievementsView = (AchievementsView)AddCurrentView(typeof(AchievementsView));
		ViewController.CurrentView = achievementsView;
		achievementsView.BackButtonLabel = StringAssets.GetString(StringAssets.STRING.BACK);
		achievementsView.title = StringAssets.GetString(StringAssets.STRING.ACHIEVEMENTS_TITLE);
		
		/*
		 * Get the PlatformController singleton once
		 * and try to load the stats and achievements.	 
		 */
		if(platformController == null) {
			// The null check keeps the Updated handler from being subscribed again on each later
			// Show, which would make it run once per subscription.
			platformController = PlatformController.Singleton;
			platformController.Updated += PlatformController_UpdateEventCallBack;
		}
		
		//start loading
		loadingView = (LoadingView)PopUpViewController.ShowPopUp("LoadingView");
		loadingView.ButtonPressCallBack = BackButtonCallBack;
		loadingView.ButtonLabel = StringAssets.GetString(StringAssets.STRING.CANCEL);

		// A false return means the request was not started, so the retry waits for the next
		// Updated event.
		if(!platformController.LoadStatsAndAchievements()) {
			tryAgain = true;
		}
		
		achievementsView.BackButtonPressedCallBack = BackButtonCallBack;
	}
	
	/* when the achievements have been loaded, display them */
	private void PlatformController_UpdateEventCallBack(object sender, PlatformController.UpdateEventArgs e)
	{
		if(e.type == PlatformController.UpdateEventType.Achievements) {
			tryAgain = false;
		
			if(loadingView != null)
			{
				PopUpViewController.RemovePopUp(loadingView);
				loadingView = null;
			}
			
			if (e.success) {
				achievementsView.Achievements = platformController.UserAchievements;
			}
			else {
				achievementsView.HasError = true;
				achievementsView.ErrorMessage = StringAssets.GetString(StringAssets.STRING.ACHIEVEMENTS_UNAVAILABLE);
			}
		}
		else if(tryAgain)
		{
			if(platformController.LoadStatsAndAchievements())
			{
				tryAgain = false;
			}
		}
	}
	
	private void BackButtonCallBack()
	{
		if(loadingView != null)
		{
			PopUpViewController.RemovePopUp(loadingView);
			loadingView = null;
		}
		MainMenuManager manager = (MainMenuManager) FindObjectOfType(typeof(MainMenuManager));
		manager.BackPreState();
	}

	
}
