/*
 * Shows a pop-up form filled from a song's title, artist, album and genre under localized labels,
 * and wires its three buttons back to this controller. OK copies the fields into the song and
 * saves it, and delete deletes it; both then close the pop-up, reload the song library controller
 * and pass the saved song or null to the callback. Cancel closes the pop-up and passes back the
 * song unchanged. EditSong has to run first, because every handler uses the song, view and
 * callback it stores.
 */
using UnityEngine;

/// <summary>
/// Edits a song's tags in a pop-up, or deletes the song; the library reloads after either.
/// </summary>
public class SongEditViewController : ViewController
{
	private SongEditView songEditView;
	private Song song;
	private SongResultCallBack callBack;
	
	public void EditSong(Song song, SongResultCallBack callBack)
	{
		this.song = song;
		this.callBack = callBack;
		songEditView = (SongEditView)PopUpViewController.ShowPopUp(typeof(SongEditView));
		songEditView.TitleLabel = StringAssets.GetString(StringAssets.STRING.TITLE);
		songEditView.ArtistLabel = StringAssets.GetString(StringAssets.STRING.ARTIST);
		songEditView.AlbumLabel = StringAssets.GetString(StringAssets.STRING.ALBUM);
		songEditView.GenreLabel = StringAssets.GetString(StringAssets.STRING.GENRE);
		songEditView.OkButtonLabel = StringAssets.GetString(StringAssets.STRING.OK);
		songEditView.CancelButtonLabel = StringAssets.GetString(StringAssets.STRING.CANCEL);
		songEditView.DeleteSongButtonLabel = StringAssets.GetString(StringAssets.STRING.DELETE_SONG);
		// Prefixing "" turns each tag into text, so a null tag shows as an empty field.
		songEditView.Title = "" + song[Song.TITLE];
		songEditView.Artist = "" + song[Song.ARTIST];
		songEditView.Album = "" + song["album"];
		songEditView.Genre = "" + song[Song.GENRE];
		songEditView.OkButtonPressed = SongEditView_OkCallBack;
		songEditView.CancelButtonPressed = SongEditView_CancelCallBack;
		songEditView.DeleteSongButtonPressed = SongEditView_DeleteCallBack;
	}
	
	private void SongEditView_OkCallBack()
	{
		song[Song.TITLE] = songEditView.Title;
		song[Song.ARTIST] = songEditView.Artist;
		song["album"] = songEditView.Album;
		song[Song.GENRE] = songEditView.Genre;
		song.Save(Song_SaveCallBack);
	}
	
	private void Song_SaveCallBack(bool success, object result)
	{
		Finish(song);
	}
	
	private void SongEditView_CancelCallBack()
	{
		PopUpViewController.RemovePopUp(songEditView);
		if (callBack != null) {
			callBack(song);
		}
	}
	
	private void SongEditView_DeleteCallBack()
	{
		song.Delete(Song_DeleteCallBack);
	}
	
	private void Song_DeleteCallBack(bool success, object result)
	{
		Finish(null);
	}
	
	/// <summary>
	/// Shared end of save and delete: the pop-up is closed before the library reload and the
	/// callback.
	/// </summary>
	private void Finish(Song result)
	{
		PopUpViewController.RemovePopUp(songEditView);
		((SongLibraryController)ControllerManager.Singleton.GetController(typeof(SongLibraryController))).Reload();
		if (callBack != null) {
			callBack(result);
		}
	}
}
