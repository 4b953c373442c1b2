/*
 * Shows the mode and difficulty view for one song and reports the choice through two callbacks the
 * caller sets: CompleteCallBack after a difficulty is picked, CancelCallBack on cancel. Show
 * starts the view in band mode on the difficulty-only route, and the mode handler is empty.
 * SelectedMode and SelectedDifficulty read the view's current choice, falling back to band and
 * hard before any view exists.
 */
using UnityEngine;

public class ModeDifficultyViewController : ViewController
{
	public ViewController.ResultCallBack CompleteCallBack;	
	public ViewController.ResultCallBack CancelCallBack;
	private ModeDifficultyView modeDifficultyView;
	private Song _song;
	
	public ModeDifficultyViewController ()
	{
	}
	
	public Mode SelectedMode {
		get {
			if(modeDifficultyView != null) {
				return modeDifficultyView.selectedMode;
			}
			return Mode.Band;
		}
	}
	
	public Difficulty SelectedDifficulty {
		get {
			if(modeDifficultyView != null) {
				return modeDifficultyView.selectedDifficulty;
			}
			return Difficulty.Hard;
		}
	}
    
    void Awake () {
    }
	
	/// <summary>
	/// The song can be set before or after Show. Before Show, Show copies its artist and title;
	/// after Show, they are copied here straight into the view.
	/// </summary>
	public void SetSong(Song song) {
		_song = song;
		if(modeDifficultyView != null && _song != null) {
			modeDifficultyView.SongArtist = (string)_song[Song.ARTIST];
			modeDifficultyView.SongTitle = (string)_song[Song.TITLE];
		}
	}

	public override void Show ()
	{
		modeDifficultyView = (ModeDifficultyView)AddCurrentView(typeof(ModeDifficultyView));
		modeDifficultyView.CancelButtonPressed = ModeDifficultyView_CancelCallBack;
		modeDifficultyView.ModeButtonPressed = ModeDifficultyView_ModeCallBack;
		modeDifficultyView.DifficultyButtonPressed= ModeDifficultyView_DifficultyCallBack;
		modeDifficultyView.ModeTitle = StringAssets.GetString(StringAssets.STRING.MODE);
		modeDifficultyView.DifficultyTitle = StringAssets.GetString(StringAssets.STRING.DIFFICULTY);
		if(_song != null) {
			modeDifficultyView.SongArtist = (string)_song[Song.ARTIST];
			modeDifficultyView.SongTitle = (string)_song[Song.TITLE];
		}
		modeDifficultyView.selectedMode = Mode.Band;
		modeDifficultyView.route = ModeDifficultyView.ROUTE.DIFFICULTY_ONLY;
		modeDifficultyView.SetState(ModeDifficultyView.STATE.DIFFICULTY);
	}
	
	public void ModeDifficultyView_CancelCallBack () {
		if(CancelCallBack != null) {
			CancelCallBack();
		}
	}
	
	public void ModeDifficultyView_ModeCallBack () {
		
	}
	
	public void ModeDifficultyView_DifficultyCallBack () {
		// A missing callback makes the difficulty choice do nothing; the caller must set it before
		// the view is used.
		if(CompleteCallBack != null) {
			CompleteCallBack();
		}
	}
}
