/*
 * Connects SongListView to SongLibraryController. Awake fetches the library controller and
 * subscribes to its Reloaded event. Show builds the view, wires its button callbacks, sets its
 * localized labels and fills its genre, artist and title lists. Each library reload and each sort
 * change in the view queries the library again with the view's current artist and genre. Play and
 * Back return control to the owner through CompleteCallBack and CancelCallBack, and CurrentSong
 * holds the song chosen at Play.
 */
using UnityEngine;

/// <summary>
/// Song list view controller.
/// This controller ties SongListView to the song library.
/// </summary>
public class SongListViewController : ViewController
{
	/// <summary>
	/// Invoked after Play, once CurrentSong has been set; it may be left null.
	/// </summary>
	public ViewController.ResultCallBack CompleteCallBack;
	
	public ViewController.ResultCallBack CancelCallBack;
	
	private SongListView songListView;
	
	private SongLibraryController songLibraryController;
	
	private Song song;
	
	/// <summary>
	/// Looks up the library controller once and subscribes, so that each later reload refreshes the
	/// lists.
	/// </summary>
	private void Awake()
	{
		this.songLibraryController = (SongLibraryController)ControllerManager.Singleton.GetController(typeof(SongLibraryController));
		this.songLibraryController.Reloaded += new SongLibraryController.ReloadedEventHandler(this.SongLibraryController_ReloadedCallBack);
	}
	
	public Song CurrentSong
	{
		get{return this.song;}
	}
	
	public override void Show()
	{
		this.songListView = (SongListView)base.AddCurrentView(typeof(SongListView));
		this.songListView.EditButtonPressed = new View.ActionCallBack(this.SongListView_EditCallBack);
		this.songListView.BackButtonPressed = new View.ActionCallBack(this.SongListView_BackCallBack);
		this.songListView.PlayButtonPressed = new View.ActionCallBack(this.SongListView_PlayCallBack);
		this.songListView.ChallengeButtonPressed = new View.ActionCallBack(this.SongListView_ChallengeCallBack);
		this.songListView.AddSongButtonPressed = new View.ActionCallBack(this.SongListView_AddSongCallBack);
		this.songListView.LastfmButtonPressed = new ViewController.SongResultCallBack(this.SongListView_LastfmCallBack);
		this.songListView.SortListDefinitionsImp = new View.ActionCallBack(this.SongListView_SortListDefinitionsCallBack);
		this.songListView.QuickPlay = false;
		this.songListView.ListDownloadButtonLabel = StringAssets.GetString(StringAssets.STRING.DOWNLOAD);
		this.songListView.ListEditButtonLabel = StringAssets.GetString(StringAssets.STRING.EDIT);
		this.songListView.title = StringAssets.GetString(StringAssets.STRING.SONG_LIST_TITLE);
		this.songListView.LastfmButtonLabel = StringAssets.GetString(StringAssets.STRING.LASTFM);
		this.songListView.AddSongButtonLabel = StringAssets.GetString(StringAssets.STRING.ADD_SONG);
		this.songListView.StartButtonLabel = StringAssets.GetString(StringAssets.STRING.START);
		this.songListView.BackButtonLabel = StringAssets.GetString(StringAssets.STRING.BACK);
		this.songListView.TitleHeaderLabel = StringAssets.GetString(StringAssets.STRING.TITLE);
		this.songListView.ArtistHeaderLabel = StringAssets.GetString(StringAssets.STRING.ARTIST);
		this.songListView.GenreHeaderLabel = StringAssets.GetString(StringAssets.STRING.GENRE);
		// Fills the lists from whatever the library holds now; later reloads refill them through
		// Reloaded.
		this.SongListView_SortListDefinitionsCallBack();
	}

	private void SongListView_PlayCallBack()
	{
		this.song = this.songListView.CurrentSong;
		if (this.CompleteCallBack != null)
		{
			this.CompleteCallBack();
		}
	}
	
	private void SongListView_BackCallBack()
	{
		if (this.CancelCallBack != null)
		{
			this.CancelCallBack();
		}
	}
	
	/// <summary>
	/// A featured song without an audio file goes to the download controller, and a featured song
	/// with one is only logged. Any other song opens in the edit controller.
	/// </summary>
	private void SongListView_EditCallBack()
	{
		Song song = this.songListView.CurrentSong;
		
		if(song.Featured)
		{
			if(!song.HasOggFile)
			{
				SongDownloadViewController songDownloadViewController = (SongDownloadViewController)MainMenuManager.GetViewController(typeof(SongDownloadViewController));
				songDownloadViewController.DownloadSong(song);
			}
			else
				Debug.Log("SongListView_EditCallBack");
		}
		else
		{
			SongEditViewController songEditViewController = (SongEditViewController)MainMenuManager.GetViewController(typeof(SongEditViewController));
			songEditViewController.EditSong(song, new ViewController.SongResultCallBack(this.SongEditViewController_EditSongCallBack));
		}
	}
	
	/// <summary>
	/// A null result from the editor clears the view's selection; a non-null song leaves the
	/// selection unchanged.
	/// </summary>
	private void SongEditViewController_EditSongCallBack(Song song)
	{
		if (song == null)
		{
			this.songListView.CurrentSong = null;
		}
	}

	private void SongListView_LastfmCallBack(Song song)
	{
		Debug.Log("SongListView_LastfmCallBack - " + (string)song["lastfm_url"]);
		ThirdPartyCommunityDataInterfaceScript.launchBrowser((string)song["lastfm_url"]);
	}

	private void SongListView_AddSongCallBack()
	{
		AnalyzingViewController analyzingViewController = (AnalyzingViewController)MainMenuManager.GetViewController(typeof(AnalyzingViewController));
		analyzingViewController.AddSong(new ViewController.SongResultCallBack(this.AnalyzingViewController_AddSongCallBack));
	}

	/// <summary>
	/// Rebuilds all three lists with null filters, which the library treats as all genres and all
	/// artists, then selects the song just added.
	/// </summary>
	private void AnalyzingViewController_AddSongCallBack(Song song)
	{
		this.SetSongPropertyLists(null, null);
		this.songListView.CurrentSong = song;
	}
	
	private void SongListView_ChallengeCallBack()
	{
	}

	private void SongLibraryController_ReloadedCallBack(object sender, System.EventArgs e)
	{
		this.RefreshSongPropertyLists();
	}

	private void SongListView_SortListDefinitionsCallBack()
	{
		this.RefreshSongPropertyLists();
	}

	private void RefreshSongPropertyLists()
	{
		this.SetSongPropertyLists(this.songListView.CurrentArtist, this.songListView.CurrentGenre);
	}

	/// <summary>
	/// Parameters come artist first, while the library's GetTitleArray takes genre before artist.
	/// The returned ArrayLists are the library's reused instances, so the view's data providers
	/// change whenever the library is queried again.
	/// </summary>
	private void SetSongPropertyLists(string artist, string genre)
	{
		if (this.songListView != null && this.songLibraryController != null)
		{
			this.songListView.genreListDefinition.DataProvider = this.songLibraryController.GetGenreArray(this.songListView.genreAscendOrder);
			this.songListView.artistListDefinition.DataProvider = this.songLibraryController.GetArtistArray(this.songListView.artistAscendOrder, genre);
			this.songListView.titleListDefinition.DataProvider = this.songLibraryController.GetTitleArray(this.songListView.titleAscendOrder, genre, artist);
		}
		else
		{
			Util.Always_Log("songListView or songLibraryController are null.");
		}
	}
}
