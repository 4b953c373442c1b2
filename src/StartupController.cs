/*
 * Runs at startup: it makes sure the database exists, records the current quality level as the
 * default, deletes leftover .wav, .error and .debug files, then loads local songs.
 * Song_AllCallBack ensures the embedded featured song has a record and audio, then requests the
 * remote featured-song list. Networkfeatured_song_AllCallback merges that list into local records.
 * initialSongs carries the loaded songs between the two callbacks. The chain ends by reloading
 * SongLibraryController when one is registered.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

/// <summary>
/// Prepares the database, removes temporary files and loads the songs.
/// If the embedded song is not found, inject fusion.bin to list of songs.
/// </summary>
public class StartupController : IController
{
	const bool SHOULD_EMBED = true;
	
	public void Startup()
	{
		DatabaseDriver.Singleton.EnsureDatabase();
		
		Setting.DefaultLevel = QualitySettings.currentLevel;

		DeleteUnusedWavs();
		DeleteAddSongErrorLogs();
		
		Song.All(new Model.ActionCallBack(this.Song_AllCallBack));
	}

	/// <summary>
	/// Goes only one level deep: it deletes .wav files inside each subdirectory of the analysis
	/// directory, not those directly in it or further down. The extension test is case-sensitive.
	/// </summary>
	private void DeleteUnusedWavs ()
	{
		string path = LocalFileSystemManager.AnalysisDirectory;
		
		DirectoryInfo dirInfo = new DirectoryInfo(path);
		DirectoryInfo[] songDirArray = dirInfo.GetDirectories();
		foreach(DirectoryInfo directory in songDirArray)
		{
			FileInfo[] fileArray = directory.GetFiles();
			foreach(FileInfo file in fileArray)
			{
				if(file.Extension.Equals(WAV_EXTENSION))
					file.Delete();
			}
		}
	}

	/// <summary>
	/// Scans only the process's current working directory, not its subdirectories.
	/// </summary>
	private void DeleteAddSongErrorLogs ()
	{
		string path = System.IO.Directory.GetCurrentDirectory();
		Util.Debug_Log("rootDirectory: " + path);
		DirectoryInfo dirInfo = new DirectoryInfo(path);
		FileInfo[] fileArray = dirInfo.GetFiles();
		foreach(FileInfo file in fileArray)
		{
			Util.Debug_Log("extension: " + file.Extension);
			if(file.Extension.Equals(ERROR_EXTENSION) || file.Extension.Equals(DEBUG_EXTENSION))
				file.Delete();
		}
	}

	/// <summary>
	/// On failure, initialSongs becomes an empty list so that the next callback can still iterate
	/// it. The embedded song is matched by its fixed network record id. If it is missing, it is
	/// created and saved, and its audio is set up from the bundled zip whenever it has no ogg file.
	/// </summary>
	private void Song_AllCallBack(bool success, object result)
	{
		if (success && (result is ArrayList))
		{
			this.initialSongs = result as ArrayList;
			
			Song foundSong = null;
			foreach (Song song in (result as ArrayList))
			{
				if (song.HasNetworkRecord && song.NetworkRecordId.Equals(EmbeddedSongNetworkRecordId))
				{
					foundSong = song;
					break;
				}
			}
			if (foundSong == null)
			{
				foundSong = new Song();
				this.AssignEmbeddedSongProperties(foundSong);
				foundSong.Save();
				this.initialSongs.Add(foundSong);
			}

			if(!foundSong.HasOggFile)
			{
				FeaturedSongAssetManager.SetupSong(foundSong, EmbeddedSongZipPath);
			}
		}
		else
		{
			this.initialSongs = new ArrayList();
		}

		Networkfeatured_song.All(new Model.ActionCallBack(this.Networkfeatured_song_AllCallback));
	}

	public void Networkfeatured_song_AllCallback(bool success, object result)
	{
		//If there is a remote song record and no local record, then create a local record.
		if(success && result is ArrayList)
		{
			ArrayList networkfeaturedSongList = result as ArrayList;
			
			// Keyed by remote Id; when an Id repeats, the last record wins.
			Hashtable uniqueNetworkIdHashTable = new Hashtable();
			foreach(Networkfeatured_song featuredSong in networkfeaturedSongList)
			{
				uniqueNetworkIdHashTable[featuredSong.Id] = featuredSong;
			}

			int matchCount = 0;
			Hashtable featuredSongHashTable = new Hashtable();
			
			// A local featured song found remotely is updated when its featured_timestamp is
			// numerically lower. For example, 5 against 12 triggers an update even though "5"
			// sorts after "12" as text, and a missing value converts to 0. A featured song absent
			// remotely is deleted unless it already has an ogg file.
			foreach(Song song in this.initialSongs)
			{
				if(song.Featured)
				{
					featuredSongHashTable[song.NetworkRecordId] = song;

					if(uniqueNetworkIdHashTable.ContainsKey(song.NetworkRecordId))
					{
						matchCount ++;
						
						Networkfeatured_song featuredSong = (Networkfeatured_song)uniqueNetworkIdHashTable[song.NetworkRecordId];

						if(Convert.ToInt32(song["featured_timestamp"]) < Convert.ToInt32(featuredSong["timestamp"]))
						{
							this.SetProperties(featuredSong, song);
							song.Save();
						}
					}
					else if(!song.HasOggFile)
					{
						song.Delete();
					}
				}
			}

			//if there downloaded songs with the same NetworkRecordId do not attempt to create local record.
			foreach(Networkfeatured_song featuredSong in networkfeaturedSongList)
			{
				// The key set includes songs deleted above and those created here, so a remote id
				// is never recreated, nor created twice, within the same sync.
				if(!featuredSongHashTable.ContainsKey(featuredSong.Id))
				{
					Song song = new Song();
					this.SetProperties(featuredSong, song);
					song.Save();
					featuredSongHashTable[featuredSong.Id] = song;
				}
			}
		}

		// Runs whether or not the remote request succeeded, so the library reloads once this sync
		// step ends.
		if(ControllerManager.Singleton.HasController(typeof(SongLibraryController)))
		{
			SongLibraryController songLibraryController = (SongLibraryController)ControllerManager.Singleton.GetController(typeof(SongLibraryController));
			songLibraryController.Reload();
		}
	}

	/// <summary>
	/// Copies the remote fields onto the local song and marks it as featured and as having a
	/// network record. lastfm_url is overwritten only when the remote url is non-null.
	/// </summary>
	private void SetProperties(Model featuredSong, Song song)
	{
		song["genre"] = featuredSong["genre"];
		song["artist"] = featuredSong["artist"];
		song["title"] = featuredSong["title"];
		song["album"] = featuredSong["album"];
		song["zipfile"] = featuredSong["zipfile"];
		if(featuredSong["url"] != null)
			song["lastfm_url"] = featuredSong["url"];
		song["featured_timestamp"] = featuredSong["timestamp"];
		song["featured"] = "1";
		song["network_record_created"] = "1";
		song.NetworkRecordId = featuredSong.Id;
	}
	
	public void Refresh()
	{
	}
	
	public void Shutdown()
	{
	}

	/// <summary>
	/// The embedded record gets featured_timestamp 0, so any positive remote timestamp for the same
	/// id replaces these fields during sync.
	/// </summary>
	private void AssignEmbeddedSongProperties(Song embeddedSong)
	{
		embeddedSong["genre"] = "fusion";
		embeddedSong["artist"] = "Cool Cavemen";
		embeddedSong["title"] = "Fusion";
		embeddedSong["album"] = "All Cool Hits";
		embeddedSong["featured_timestamp"] = "0";
		embeddedSong["featured"] = "1";
		embeddedSong["network_record_created"] = "1";
		embeddedSong.NetworkRecordId = EmbeddedSongNetworkRecordId;
	}
	
	ArrayList initialSongs;
	
	const string EmbeddedSongNetworkRecordId = "370d2c30-62c1-012d-f2d8-000f4b11c8d9";
	
	const string EmbeddedSongZipPath = "local//fusion.bin";

	const string WAV_EXTENSION = ".wav";
	const string ERROR_EXTENSION = ".error";
	const string DEBUG_EXTENSION = ".debug";
}
