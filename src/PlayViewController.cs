/*
 * Drives the play flow as a chain of callbacks. Completing the song list opens the mode and
 * difficulty view for the chosen song. Completing that view loads the song through a new
 * GameSetupManager, whose result either starts the game or shows an error and returns to the song
 * list. Cancelling the difficulty view returns to the song list, and cancelling the list goes
 * back.
 */
using UnityEngine;

/// <summary>
/// The song list's state: choose a song, then its difficulty; the song's assets are loaded and
/// the game starts.
/// </summary>
public class PlayViewController : ViewController
{
	private SongListViewController songListViewController;
	private ModeDifficultyViewController modeDifficultyViewController;
	private GameSetupManager gameSetupManager;
	private Song song;
	
	public override void Show()
	{
		songListViewController = (SongListViewController)MainMenuManager.GetViewController(typeof(SongListViewController));
		songListViewController.CompleteCallBack = SongListViewController_CompleteCallBack;
		songListViewController.CancelCallBack = Back;
		songListViewController.Show();
	}
	
	protected override void Back()
	{
		// Show displayed the song list, so it is hidden before the base Back runs.
		songListViewController.Hide();
		base.Back();
	}
	
	private void SongListViewController_CompleteCallBack()
	{
		song = songListViewController.CurrentSong;
		// If no song is selected, the list stays open.
		if (song == null) {
			return;
		}
		modeDifficultyViewController = (ModeDifficultyViewController)MainMenuManager.GetViewController(typeof(ModeDifficultyViewController));
		modeDifficultyViewController.CompleteCallBack = ModeDifficultyViewController_CompleteCallBack;
		modeDifficultyViewController.CancelCallBack = ModeDifficultyViewController_CancelCallBack;
		modeDifficultyViewController.SetSong(song);
		songListViewController.Hide();
		modeDifficultyViewController.Show();
	}
	
	private void ModeDifficultyViewController_CancelCallBack()
	{
		modeDifficultyViewController.Hide();
		songListViewController.Show();
	}
	
	private void ModeDifficultyViewController_CompleteCallBack()
	{
		modeDifficultyViewController.Hide();
		gameSetupManager = new GameSetupManager();
		gameSetupManager.SetupSong(song, GameSetupManager_SetupCompleteCallBack);
	}
	
	private void GameSetupManager_SetupCompleteCallBack(bool success, object result)
	{
		if (success) {
			// Reads the mode and difficulty still held by the hidden difficulty view.
			gameSetupManager.CompleteSong(modeDifficultyViewController.SelectedMode, modeDifficultyViewController.SelectedDifficulty);
			MainMenuManager manager = (MainMenuManager)FindObjectOfType(typeof(MainMenuManager));
			manager.SetState(MainMenuManager.MENU_STATE.PLAY);
		} else {
			// Defaults to a general error; missing or tampered files get their own messages.
			StringAssets.STRING message = StringAssets.STRING.GENERAL_ERROR;
			if (gameSetupManager.SongStatus == SongAssetManager.LoadingStatus.FilesMissing) {
				message = StringAssets.STRING.MISSING_FILES;
			} else if (gameSetupManager.SongStatus == SongAssetManager.LoadingStatus.FilesTamperedWith) {
				message = StringAssets.STRING.CORRUPTED_FILES;
			}
			PopUpViewController.ShowMessage(StringAssets.GetString(StringAssets.STRING.ERROR_MESSAGE_TITLE), StringAssets.GetString(message));
			songListViewController.Show();
		}
	}
}
