/*
 * A local song record loaded through the database driver, linked to a network record that carries
 * fingerprint-based tags. CreateNetworkRecord reads the fingerprint file in a
 * SaveNetworkuser_songThread and posts it as multipart form data. NetworkModel_SaveCallBack copies
 * the reply into lastfm_ fields, then either applies them as the song's tags or marks them for
 * confirmation. Delete removes the database row in a DeleteSongThread, then the folder holding the
 * ogg file. HasFingerprintedThisSession stops the same object from uploading or updating more than
 * once.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;

using UnityEngine;

public class Song : NetworkModelOwner
{
    public static string ARTIST = "artist";
    public static string GENRE = "genre";
    
    public static string TITLE = "title";
	public bool UseFingerprintTags = false;
	private bool featured = false;
	private bool HasFingerprintedThisSession = false;

    public Song() {

    }

    public static void All(Model.ActionCallBack callBack) {
        Model.All(typeof(Song), DatabaseDriver.Singleton, callBack);
    }
	
	public bool Featured {
		get { return featured; }
	}
	
	public bool HasLastfmTag {
		// True only with a network record and a non-empty lastfm_title.
		get { return HasNetworkRecord && this["lastfm_title"] != null && !this["lastfm_title"].ToString().Equals(""); }
	}
	
	public bool HasOggFile {
		get {
			// Checks the disk on each read, so a stored path whose file is gone gives false.
			if (this["ogg_song_file_path"] != null) {
				FileInfo fileInfo = new FileInfo(LocalFileSystemManager.GetAbsolutePath(this["ogg_song_file_path"].ToString()));
				return fileInfo.Exists;
			}
			return false;
		}
	}
	
	public override void SetData(Hashtable source) {
		base.SetData(source);
		// featured is true only when the data holds the string "1"; an integer 1 or any other
		// value gives false.
		featured = propertyHashtable.ContainsKey("featured") && "1".Equals(propertyHashtable["featured"]);
	}
	
	public void UpdateNetworkRecord()
	{
		// Only the first call on this object sends anything: it saves a Networkuser_song with the
		// network id and routes the reply to NetworkModel_SaveCallBack.
		if (HasNetworkRecord && !HasFingerprintedThisSession) {
			HasFingerprintedThisSession = true;
			Networkuser_song userSong = new Networkuser_song(NetworkRecordId);
			userSong.Save(new Model.ActionCallBack(NetworkModel_SaveCallBack));
		}
	}
	
	public override void CreateNetworkRecord()
	{
		// Set before the upload starts, so a later UpdateNetworkRecord on this object sends
		// nothing even if the upload fails.
		HasFingerprintedThisSession = true;
        ThreadController threadController = (ThreadController)ControllerManager.Singleton.GetController(typeof(ThreadController));
		var thread = (SaveNetworkuser_songThread)threadController.GetThreadContainer(typeof(SaveNetworkuser_songThread));
		
		Networkuser_song networkSong = new Networkuser_song();
		thread.finger_print_file_path = LocalFileSystemManager.GetAbsolutePath((string)this["finger_print_file_path"]);
		// milliseconds may be stored as a string; it is converted and written back as an int so
		// the cast below works. Any other non-int type makes that cast throw.
		if (this["milliseconds"] is string) {
			this["milliseconds"] = Convert.ToInt32(this["milliseconds"]);
		}
		thread.milliseconds = (int)this["milliseconds"];
		
		// Without a current user that has a network record, account_guid stays the empty string.
		if (User.CurrentUser != null && User.CurrentUser.HasNetworkRecord) {
			thread.account_guid = User.CurrentUser.NetworkRecordId; 
		}
		
		thread.model = networkSong;
		thread.driver = networkSong.Driver;
		// The reply goes to this song's save handler, which copies the returned tags.
		thread.CallBack = new Model.ActionCallBack(NetworkModel_SaveCallBack);
		
		//run the thread
		thread.execute();
	}
	
	public class SaveNetworkuser_songThread : Model.ModelThread {
		public Networkuser_song model;
		public int milliseconds;
		public string account_guid = "";
		public string finger_print_file_path = "";
		
		public SaveNetworkuser_songThread () {
		}
		
		/// <summary>
		/// Fingerprint file layout: a 4-byte title length, then the ASCII title, then the raw
		/// fingerprint bytes to the end of the file. Any exception or an error status leaves
		/// success false, and the callback still gets the model.
		/// </summary>
		protected override void thread_exec() {
			success = false;
			FileStream fileStream = null;
			try {
				NetworkModelDriver networkDriver = (NetworkModelDriver) driver;

				byte[] formData = new byte[0];
				fileStream = new FileStream(finger_print_file_path, FileMode.Open);

				//get size of title string
				byte[] buffer = new byte[4];
				fileStream.Read(buffer, 0, 4);
				// BitConverter reads the length in the machine's byte order. A negative length
				// makes the allocation below throw, and the catch leaves success false.
				int size = BitConverter.ToInt32(buffer, 0);

				//get the song title string
				byte[] songTitleBuffer = new byte[size];
				fileStream.Read(songTitleBuffer, 0, size);
				string songTitle = System.Text.Encoding.ASCII.GetString(songTitleBuffer);

				//get the rest of the data
				int remainingLength = (int)fileStream.Length - (int)fileStream.Position;
				byte[] fingerPrint = new byte[remainingLength];
				fileStream.Read(fingerPrint, 0, remainingLength);
				fileStream.Close();

				// Keys and values pair by position; the title string read from the file is sent
				// under url.
				string[] keys = { "account_guid", "url", "fp", "milliseconds" };
				object[] values = { account_guid, songTitle, fingerPrint, milliseconds };

				// The boundary is nine dashes plus ten characters from the builder. It is passed
				// to CreateSong with the body so both use the same one.
				string formDataBoundary = "---------" + MultipartFormDataBuilder.RandomBoundary(10, true);
				formData = MultipartFormDataBuilder.GetMultipartFormData(keys, values, formDataBoundary);

				Hashtable parameters = null;
				ModelDriverStatus status = networkDriver.CreateSong(model.TableName, formData, formDataBoundary, out parameters);

				// On an error status the model keeps no id, so it is not cached below, and success
				// is reported as false.
				if (status != ModelDriverStatus.Error) {
					model.SetData(parameters);
				}

				// Caches the model by type and id unless an entry already exists, in which case
				// the cached instance is kept.
				if (model.Id != null)
				{
					string uniqueHash = Model.CreateUniqueHash(model.GetType(), model.Id);
					if (Model.ModelHashtable[uniqueHash] == null) {
						Model.ModelHashtable[uniqueHash] = model;
					}
				}
				success = status != ModelDriverStatus.Error;
			}
			catch (Exception er) {
				// Closes the stream here too, because an exception can occur after the file opened
				// and before the Close above.
				if (fileStream != null) fileStream.Close();
				Util.Debug_Log(er.Message + "\n" + er.StackTrace);
			}
	
			// The callback reads success from slot 0 and the model from slot 1.
			CallBackParameters = new object[2];
			CallBackParameters[0] = success;
			CallBackParameters[1] = model;
		}
	}
	
	public class DeleteSongThread : Model.ModelThread {
		public Song model;
		
		public DeleteSongThread () {
		}
		
		protected override void thread_exec() {
			success = false;
			try {
				// The song's driver must be a DatabaseDriver; any other type throws, and the catch
				// leaves success false.
				DatabaseDriver databaseDriver = (DatabaseDriver) model.Driver;
				
				ModelDriverStatus status = databaseDriver.Delete(model.TableName, model.Id);
				
				// Files are touched only after the row delete succeeds. The whole folder
				// containing the ogg file is removed, not just the file.
				if (status == ModelDriverStatus.Success && model["ogg_song_file_path"] != null) {
					FileInfo fileInfo = new FileInfo(LocalFileSystemManager.GetAbsolutePath(model["ogg_song_file_path"].ToString()));
					DirectoryInfo dir = fileInfo.Directory;
					if (dir.Exists) {
						RecursiveDelete(dir, 0);
					}
				}
				// Success reflects only the row delete; problems deleting files are logged inside
				// RecursiveDelete.
				success = status == ModelDriverStatus.Success;
			}
			catch (Exception er) {
				Util.Debug_Log(er.Message + "\n" + er.StackTrace);
			}
	
			CallBackParameters = new object[2];
			CallBackParameters[0] = success;
			// The second callback argument is a new empty object, not the song.
			CallBackParameters[1] = new object();
		}
		
		/// <summary>
		/// Files go at every level, but folders are visited and deleted only while recursion is
		/// below 2. From depth 0, a level-2 folder loses its files but stays, so its parent's
		/// Directory.Delete fails on a non-empty folder and is logged. Returns true unless listing
		/// files or folders throws.
		/// </summary>
		public static bool RecursiveDelete(DirectoryInfo directoryInfo, int recursion) {
			bool deleted_all = false;
			try {
				
				foreach (FileInfo file in directoryInfo.GetFiles())
				{
					try { File.Delete(file.FullName); }
					catch (Exception er) { Util.Debug_Log(er.Message); }
				}
				
				if (recursion < 2) {
					foreach (DirectoryInfo dir in directoryInfo.GetDirectories()) {
						RecursiveDelete(dir, recursion + 1);
					}

					try { Directory.Delete(directoryInfo.FullName); }
					catch( Exception er) { Util.Debug_Log(er.Message); }
				}
				deleted_all = true;
			}
			catch (Exception er) { 
				deleted_all = false;
				Util.Debug_Log(er.Message);
			}
			
			return deleted_all;
		}
	}
	
	public void Delete() {
		Delete(Model.InternalActionCallBack);
	}
	
    /// <summary>
    /// Hands this song and its driver to a DeleteSongThread from ThreadController; callBack
    /// receives success and an empty object.
    /// </summary>
    public void Delete(Model.ActionCallBack callBack)
    {
        ThreadController threadController = (ThreadController)ControllerManager.Singleton.GetController(typeof(ThreadController));
        var thread = (DeleteSongThread)threadController.GetThreadContainer(typeof(DeleteSongThread));

        thread.model = this;
        thread.driver = this.Driver;
        thread.CallBack = callBack;

        thread.execute();
    }

	protected override void NetworkModel_SaveCallBack(bool success, object result) {
		// Only a successful reply with a non-empty title updates the lastfm_ fields. The genre is
		// copied only when non-empty, so an earlier one is kept. The base handler runs in every
		// case, after these changes.
		if (success && result is Model) {
			Model networkModel = (Model)result;
			if (networkModel["title"] != null && !networkModel["title"].ToString().Equals("")) {
				this["lastfm_title"] = networkModel["title"];
				this["lastfm_artist"] = networkModel["artist"];
				this["lastfm_album"] = networkModel["album"];
				this["lastfm_url"] = networkModel["url"];
				if (networkModel["genre"] != null && !networkModel["genre"].ToString().Equals("")) {
					this["lastfm_genre"] = networkModel["genre"];
				}
				
				// With UseFingerprintTags, the tags apply once and the flag clears itself.
				// Otherwise they wait, marked by needs_lastfm_confirmation, until
				// SetFingerprintTags applies them and sets it to "0".
				if (UseFingerprintTags) {
					SetTags("lastfm_");
					UseFingerprintTags = false;
				}
				else {
					this["needs_lastfm_confirmation"] = "1";
				}
			}
		}
		
		base.NetworkModel_SaveCallBack(success, result);
	}
	
	private void SetTags(string prefix) {
		// Title, artist and album are copied even when null or empty, but genre only when
		// non-empty, so a song without a prefixed genre keeps its current one.
		this["title"] = this[prefix + "title"];
		this["artist"] = this[prefix + "artist"];
		this["album"] = this[prefix + "album"];
		if (this[prefix + "genre"] != null && !this[prefix + "genre"].ToString().Equals("")) {
			this["genre"] = this[prefix + "genre"];
		}
	}
	
	public void SetFingerprintTags(Model.ActionCallBack callBack) {
		SetTags("lastfm_");
		this["needs_lastfm_confirmation"] = "0";
		Save(callBack);
	}
	
	/// <summary>
	/// Same as SetFingerprintTags but uses the tag_ fields and leaves the confirmation flag as it
	/// is.
	/// </summary>
	public void SetFileTags(Model.ActionCallBack callBack) {
		SetTags("tag_");
		Save(callBack);
	}

}
