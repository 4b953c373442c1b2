/*
 * Runs quick play. Completing the song list loads the chosen song in quick-play mode, and a
 * successful setup starts it in band mode at the difficulty stored in Setting.QuickPlayDifficulty.
 */
using UnityEngine;

/// <summary>
/// Quick play with a chosen song: the song list, then the game at the quick-play difficulty.
/// </summary>
public class QuickPlayViewController : ViewController
{
	private SongListViewController songListViewController;
	private GameSetupManager gameSetupManager;
	
	public override void Show()
	{
		songListViewController = (SongListViewController)MainMenuManager.GetViewController(typeof(SongListViewController));
		songListViewController.CompleteCallBack = SongListViewController_CompleteCallBack;
		songListViewController.CancelCallBack = Back;
		songListViewController.Show();
		((SongListView)CurrentView).QuickPlay = true;
	}
	
	private void SongListViewController_CompleteCallBack()
	{
		Song song = songListViewController.CurrentSong;
		// If no song is selected, the list stays open.
		if (song == null) {
			return;
		}
		gameSetupManager = new GameSetupManager();
		// Set before SetupSong so that the setup runs as quick play.
		gameSetupManager.IsQuickPlay = true;
		gameSetupManager.SetupSong(song, GameSetupManager_SetupCompleteCallBack);
	}
	
	private void GameSetupManager_SetupCompleteCallBack(bool success, object result)
	{
		if (success) {
			gameSetupManager.CompleteSong(Mode.Band, GameDataFile.GetDifficulty(Setting.QuickPlayDifficulty));
			MainMenuManager manager = (MainMenuManager)FindObjectOfType(typeof(MainMenuManager));
			manager.SetState(MainMenuManager.MENU_STATE.PLAY);
		} else {
			// Any setup failure shows the corrupted-files message, whatever the song's status.
			PopUpViewController.ShowMessage(StringAssets.GetString(StringAssets.STRING.ERROR_MESSAGE_TITLE), StringAssets.GetString(StringAssets.STRING.CORRUPTED_FILES));
		}
	}
}
