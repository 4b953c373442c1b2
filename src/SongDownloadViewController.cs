using UnityEngine;
using System.Net;

/// <summary>
/// Downloads a featured song's files behind a loading pop-up; the library reloads when done.
/// </summary>
public class SongDownloadViewController : ViewController
{
	private LoadingView loadingView;
	
	public void DownloadSong(Song song)
	{
		loadingView = (LoadingView)PopUpViewController.ShowPopUp(typeof(LoadingView));
		loadingView.ButtonLabel = "";
		FeaturedSongAssetManager.DownloadAndSetupSong(song, FeaturedSongAssetManager_DownloadCallBack);
	}
	
	private void FeaturedSongAssetManager_DownloadCallBack(bool success, object result)
	{
		PopUpViewController.RemovePopUp(loadingView);
		// Showing the song list again re-reads the current song's ogg flag, so its row turns playable.
		ViewController.CurrentView.Visible = true;
		if (!success) {
			StringAssets.STRING message = (result is WebException) ? StringAssets.STRING.NO_CONNECTION : StringAssets.STRING.DOWNLOAD_FAILURE;
			PopUpViewController.ShowMessage(StringAssets.GetString(StringAssets.STRING.ERROR_MESSAGE_TITLE), StringAssets.GetString(message));
		}
	}
}
