/*
 * Drives adding a song to the library: AddSong asks the file browser for a file, rejects files
 * already imported, starts AnalysisController and shows an analyzing popup. On success the library
 * is reloaded, the popup switches to a completion state and stats are updated for songs over the
 * minimum length; on error the popup closes and a message appears. The popup button cancels during
 * analysis. Afterwards it either hands the song to the stored callback or first asks whether to
 * apply the file's own tags.
 */
using UnityEngine;
using System.Net.NetworkInformation;


public class AnalyzingViewController : ViewController {
	
	private AnalyzingView analyzingView;
	private SongResultCallBack callBack;
	private Song newSong;
	
	public void AddSong(SongResultCallBack callback)
	{
		this.callBack = callback;
		
		FileBrowserViewController fileBrowserController = MainMenuManager.GetViewController(typeof(FileBrowserViewController)) as FileBrowserViewController;
		fileBrowserController.GetFile(FileBrowserViewController_GetFileCallBack);
	
	}
	
	/// <summary>
	/// With no SelectedFileInfo nothing happens, and the caller's callback is not invoked.
	/// </summary>
	private void FileBrowserViewController_GetFileCallBack()
	{
		FileBrowserViewController browserController = MainMenuManager.GetViewController(typeof(FileBrowserViewController)) as FileBrowserViewController;
		if(browserController.SelectedFileInfo != null)
		{
			if(AnalysisController.CheckForExistingFile(SongLibraryController.songs, browserController.SelectedFileInfo.FullName))
			{
				PopUpViewController.ShowMessage(StringAssets.GetString(StringAssets.STRING.ERROR_MESSAGE_TITLE), StringAssets.GetString(StringAssets.STRING.NO_DUPLICATE_SONGS));
			}
			else 
			{
				AnalysisController.Analyze(browserController.SelectedFileInfo, AnalysisController_SongResultCallBack, AnalysisController_ErrorCallBack);
				analyzingView = ShowAnalyzingView();
				SetInAnalysisViewState();
			}
		}
	}
	
	private void AnalysisController_ErrorCallBack(string message)
	{
		HideAnalyzingView();
		
		PopUpViewController.ShowMessage(StringAssets.GetString(StringAssets.STRING.ERROR_MESSAGE_TITLE), message);
	}
	
	private void AnalysisController_SongResultCallBack(Song song)
	{
		newSong = song;
		
		SongLibraryController controller = (SongLibraryController)(ControllerManager.Singleton.GetController(typeof(SongLibraryController)));
		controller.Reload();
		
		SetPostAnalysisViewState();
		
		// Stats are counted only for songs longer than the minimum duration; a shorter song has
		// already been saved and reloaded, and only gets a message.
		if(ThirdPartyCommunityDataInterfaceScript.DurationLongerThanMinimum(newSong["milliseconds"]))
		{
			UpdateStats();
		}
		else 
		{
			PopUpViewController.ShowMessage("", StringAssets.GetString(StringAssets.STRING.SONG_TOO_SHORT));
		}
	}
	
	private void PickTag_ButtonCallBack(DialogView.DIALOG_BUTTON button)
	{
		// YES writes the file tags and defers the callback until the library reload finishes; any
		// other answer, or a null song, calls back at once.
		if(newSong != null && button == DialogView.DIALOG_BUTTON.YES)
		{
			newSong.SetFileTags(Song_SaveCallBack);
		} else if(callBack != null)
		{
			callBack(newSong);
		}
		PopUpViewController.RemoveCurrentPopUp();
	}
	
	private void Song_SaveCallBack(bool success, object result)
	{
		SongLibraryController controller = (SongLibraryController)(ControllerManager.Singleton.GetController(typeof(SongLibraryController)));
		// Subscribing before Reload ensures the Reloaded event raised by this reload is caught.
		controller.Reloaded += SongLibraryController_ReloadedCallBack;
		
		controller.Reload();
	}
	
	private void SongLibraryController_ReloadedCallBack(object sender, System.EventArgs e)
	{
		// The handler unsubscribes itself and clears newSong, so the callback runs once even if
		// the library reloads again.
		if(callBack != null && newSong != null)
		{
			(sender as SongLibraryController).Reloaded -= SongLibraryController_ReloadedCallBack;
			
			callBack(newSong);
			
			newSong = null;
		}
	}
	

	
	/*UI CONTROLS*/
	
	private void AnalyzingView_ButtonCallBack()
	{
		// During analysis the button cancels. After analysis, a song without HasLastfmTag gets a
		// YES/NO dialog about its file tags, and otherwise the callback receives the song; the
		// popup is hidden in each case.
		if(analyzingView.State == AnalyzingView.STATE.ANALYZING)
		{
			AnalysisController.Cancel();
		}
		else if(newSong != null && !newSong.HasLastfmTag) {
			
			string format = StringAssets.GetString(StringAssets.STRING.USE_ID3_TAGS);
			string message = string.Format(format, newSong["title"], newSong["tag_title"], newSong["tag_artist"], newSong["tag_album"], newSong["tag_genre"]);
			PopUpViewController.ShowDialog(StringAssets.GetString(StringAssets.STRING.NEW_TAGS_TITLE), 
					message, 
					DialogView.DIALOG_BUTTON.YES_NO,
					PickTag_ButtonCallBack,
					500, 330);
		} 
		else if(callBack != null)
		{
			callBack(newSong);
		}
		
		HideAnalyzingView();
	}
	
	private AnalyzingView ShowAnalyzingView()
	{
		// The frame rate is held at 10 while the popup is up; HideAnalyzingView sets -1, which
		// returns to the platform's default rate.
		Application.targetFrameRate = 10;
		return (AnalyzingView)PopUpViewController.ShowPopUp(typeof(AnalyzingView));
	}
	
	private void HideAnalyzingView()
	{
		Application.targetFrameRate = -1;
		PopUpViewController.RemovePopUp(analyzingView);
	}
	
	private void SetInAnalysisViewState()
	{
		analyzingView.title = StringAssets.GetString(StringAssets.STRING.ANALYZING_TITLE);
		analyzingView.ButtonLabel = StringAssets.GetString(StringAssets.STRING.CANCEL);
		analyzingView.State = AnalyzingView.STATE.ANALYZING;
		analyzingView.ButtonPressed = AnalyzingView_ButtonCallBack;
	}
	
	private void SetPostAnalysisViewState()
	{
		if(newSong.HasLastfmTag)
		{
			string format = StringAssets.GetString(StringAssets.STRING.LASTFM_SUCCESSFUL);
			// The placeholders {0} to {3} of the format string receive title, artist, album and
			// genre, in that order.
			string completionMessage = string.Format(format, newSong["title"],newSong["artist"],newSong["album"],newSong["genre"]);
			analyzingView.CompletionMessage = completionMessage;
			
			analyzingView.State = AnalyzingView.STATE.FINGERPRINTED;
		} 
		else
		{
			analyzingView.CompletionMessage = StringAssets.GetString(StringAssets.STRING.ANALYSIS_COMPLETE_NO_FINGERPRINT);
			analyzingView.State = AnalyzingView.STATE.NONFINGERPRINTED;
		}
		analyzingView.title = StringAssets.GetString(StringAssets.STRING.ANALYZING_COMPLETE_TITLE);
		analyzingView.ButtonLabel = StringAssets.GetString(StringAssets.STRING.OK);
	}

	private void UpdateStats() 
	{
		StatUpdateScript statUpdateScript = (StatUpdateScript)FindObjectOfType(typeof(StatUpdateScript));
		// ARTISTS_ADDED is incremented only for a tagged song whose artist matches no other song
		// in the library, compared case-insensitively; ReferenceEquals keeps the new song from
		// matching itself. With an existing artist Foo, a new song by foo adds no artist.
		if (newSong.HasLastfmTag) 
		{
			bool artistFound = false;
			
			foreach(Song aSong in SongLibraryController.songs) 
			{
				if(!Song.ReferenceEquals(newSong, aSong))
				{
					if(string.Compare((string)aSong["artist"], (string)newSong["artist"], true) == 0) 
					{
						artistFound = true;
					}
				}

			}
			
			if (!artistFound) 
			{
				statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.ARTISTS_ADDED, StatUpdateScript.ACTION.INCREMENT, 1, false);
			}
		}
		
		// Total songs and experience points are incremented on every call, tagged or not.
		statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.TOTAL_SONGS_ADDED, StatUpdateScript.ACTION.INCREMENT, 1, false);

		statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.EXPERIENCE_POINTS, StatUpdateScript.ACTION.INCREMENT, ThirdPartyCommunityDataInterfaceScript.EXPERIENCE_POINTS_FOR_ADDING_SONG, false);
	}
}
