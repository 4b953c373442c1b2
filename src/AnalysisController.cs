/*
 * Runs one audio file through AnalysisInterface's transcode-and-analyze step and turns the output
 * into a saved Song. Analyze stores the caller's callbacks and file on the lazily created
 * singleton. StartAnalysis fills in placeholder fields and creates a fresh output directory, and
 * AnalysisCallBack reads the AnalysisInterface.fio results to finish the record. A static Status
 * lets Cancel make the next callback discard its result, and a finished song reaches
 * CompleteCallBack, in some cases after a network record is created for it.
 */
using System;
using System.Collections;
using System.Net.NetworkInformation;

using System.IO;

using ICSharpCode.SharpZipLib.Zip;

using UnityEngine;

public class AnalysisController : IController 
{
	private static AnalysisController singleton;
	
	public ViewController.SongResultCallBack AnalysisSongResultCallBack;
	public ViewController.ErrorCallBack AnalysisErrorCallBack;
	
	static AnalysisStatus Status = AnalysisStatus.None;
	
	public FileInfo fileInfo;
	private uint fileCRC;
	private Song song;
	private string analysisBaseDir;
	
	public static AnalysisController Singleton {
		get {
			// First access registers the controller with ControllerManager and caches the instance
			// it hands back.
			if(singleton == null) {
				ControllerManager.Singleton.AddController(typeof(AnalysisController));
				singleton = (AnalysisController)ControllerManager.Singleton.GetController(typeof(AnalysisController));
			}
			return singleton;
		}
	}
	
	/// <summary>
	/// Treats a file as already imported when any song's stored CRC or stored source path matches,
	/// and skips songs missing either field. The CRC is compared as decimal text, the same form
	/// StartAnalysis stores, so 305419896 matches the string "305419896".
	/// </summary>
	public static bool CheckForExistingFile(ArrayList songs, string filePath) {
		uint filecrc = AnalysisInterface.GetCRC(filePath);
		string crcString = String.Format("{0}", filecrc);

		foreach(Song song in songs) {
			if (song != null && song["source_song_crc"] != null && song["source_song_file_path"] != null) {
				if (crcString.Equals(song["source_song_crc"].ToString()))
				{
					return true;
				}
				else if (filePath.Equals(song["source_song_file_path"]))
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	private enum AnalysisStatus
	{
		None = 0,
		Running = 1,
		Cancelled = 2
	}
	
	public static void Analyze(FileInfo info, ViewController.SongResultCallBack callBack, ViewController.ErrorCallBack errorCallBack)
	{
		// A file that no longer exists is ignored: Status is unchanged and neither callback runs.
		if(info.Exists)
		{
			Status = AnalysisStatus.Running;
			
			Singleton.AnalysisErrorCallBack = errorCallBack;
			
			Singleton.AnalysisSongResultCallBack = callBack;
			
			Singleton.fileInfo = info;
			Singleton.StartAnalysis();
		}
	}
	
	public void Startup() { }
	
	public void Shutdown() { }

	public void Refresh() { }
	
	public static void Cancel()
	{
		Status = AnalysisStatus.Cancelled;
		AnalysisInterface.CancelDllTask();
	}
	
	private void StartAnalysis()
	{
		fileCRC = AnalysisInterface.GetCRC(this.fileInfo.FullName);

		song = new Song();
		song["source_song_file_path"] = this.fileInfo.FullName;
		song["source_song_crc"] = this.fileCRC.ToString();
		song[Song.ARTIST] = StringAssets.GetString(StringAssets.STRING.UNKNOWN_ARTIST);
		song[Song.TITLE] = this.fileInfo.Name;
		song[Song.GENRE] = StringAssets.GetString(StringAssets.STRING.UNKNOWN_GENRE);
		song["album"] = StringAssets.GetString(StringAssets.STRING.UNKNOWN_ALBUM);
		
		
		// The folder name joins the CRC and the current file time with no separator, so CRC 1234
		// at file time 5678 gives a folder named 12345678, and a later run of the same file gets a
		// different folder.
		analysisBaseDir = LocalFileSystemManager.AnalysisDirectory + Path.DirectorySeparatorChar + this.fileCRC + DateTime.Now.ToFileTime();
		LocalFileSystemManager.EnsureDirectoryExists(analysisBaseDir);
		
		AnalysisInterface.songAnalysisCallbackType completedCallback = AnalysisCallBack;
		AnalysisInterface.TranscodeAndAnalyze(this.fileInfo.FullName, analysisBaseDir, completedCallback);
	}
	
	private void AssignTag(Song song, string field, string tag, StringAssets.STRING alternate)
	{
		// A null or empty tag falls back to the localized unknown text, so every tag field ends up
		// set.
		if(tag != null && !"".Equals(tag))
		{
			song[field] = tag;
		}
		else
		{
			song[field] = StringAssets.GetString(alternate);
		}
	}
	
	private void AnalysisCallBack()
	{
		// After Cancel the result is discarded whatever it is, and Status is reset so the next
		// Analyze starts from idle.
		if(Status == AnalysisStatus.Cancelled)
		{
			if(AnalysisInterface.fio.returnStatus == AnalysisInterface.RETURN_STATUS_FAILURE_GENERAL)
			{
				Util.Always_Log("Received Failure Message On Cancel");
			}
			Status = AnalysisStatus.None;
			return;
		}
		else if(AnalysisInterface.fio.returnStatus == AnalysisInterface.RETURN_STATUS_FAILURE_GENERAL)
		{
			Util.Debug_Log("AnalysisCallBack AnalysisInterface.RETURN_STATUS_FAILURE_GENERAL");
			
			if(AnalysisErrorCallBack != null)
			{
				AnalysisErrorCallBack(StringAssets.GetString(StringAssets.STRING.ANALYSIS_FAILURE));
			}
			
			Status = AnalysisStatus.None;
			return;
		}	

		
		try
		{
			DirectoryInfo dirInfo = new DirectoryInfo(analysisBaseDir);
			DirectoryInfo[] directoryInfos = dirInfo.GetDirectories();
			
			if(directoryInfos.Length == 0) {
				
				Util.Debug_Log("AnalysisCallBack directoryInfos.Length == 0");
				if(AnalysisErrorCallBack != null)
				{
					AnalysisErrorCallBack(StringAssets.GetString(StringAssets.STRING.ANALYSIS_FAILURE));
				}
				
				return;
			}
			// The output folder is chosen by the ogg name up to its first dot, so "track.ogg" in
			// quotes becomes track. If no folder has that name, the first one is used, and a name
			// with no dot throws into the catch below.
			string analysisOggFile = AnalysisInterface.fio.oggFile.Trim('"');
			analysisOggFile = analysisOggFile.Substring(0, analysisOggFile.IndexOf("."));
			
			DirectoryInfo analysisDirInfo = directoryInfos[0];
			
			foreach(DirectoryInfo dir in directoryInfos)
			{
				if(dir.Name.Equals(analysisOggFile))
				{
					analysisDirInfo = dir;
				}
			}
			
			if(!SongAssetManager.DirectoryHasFiles(analysisDirInfo)) {

				Util.Debug_Log("REQUIRED FILES NOT FOUND");
				
				if(AnalysisErrorCallBack != null)
				{
					AnalysisErrorCallBack(StringAssets.GetString(StringAssets.STRING.ANALYSIS_FAILURE));
				}
				
				return;
			}
			
			Util.Debug_Log("CALLED BACK");
			string fingerprintFile = AnalysisInterface.fio.fingerprintFile.Trim('"');
			// Paths are saved in relative form and are turned back into absolute ones with
			// GetAbsolutePath before use, as done below for the fingerprint.
			string reducedDir=LocalFileSystemManager.GetRelativePath (analysisBaseDir);
			
			song["finger_print_file_path"] = reducedDir + Path.DirectorySeparatorChar + fingerprintFile;
			song["ogg_song_file_path"] = reducedDir + Path.DirectorySeparatorChar + AnalysisInterface.fio.oggFile.Trim('"');
			song["milliseconds"] = (int)(AnalysisInterface.fio.songDuration_milliseconds);
			//Tag Overwrites as previously determined.
			AssignTag(song, "tag_artist", AnalysisInterface.fio.artist_tag, StringAssets.STRING.UNKNOWN_ARTIST);
			AssignTag(song, "tag_genre", AnalysisInterface.fio.genre_tag, StringAssets.STRING.UNKNOWN_GENRE);
			AssignTag(song, "tag_title", AnalysisInterface.fio.title_tag, StringAssets.STRING.UNKNOWN_TITLE);
			AssignTag(song, "tag_album", AnalysisInterface.fio.album_tag, StringAssets.STRING.UNKNOWN_ALBUM);

			
			// The song is saved before its files are attached, and any exception in this block
			// reports the generic analysis failure instead of a result.
			song.Save();
			SongAssetManager.AddFilesToSong(song, analysisDirInfo);
		}
		catch(Exception e)
		{
			if(AnalysisErrorCallBack != null)
			{
				AnalysisErrorCallBack(StringAssets.GetString(StringAssets.STRING.ANALYSIS_FAILURE));
			}
			
			Util.Debug_Log("Error Occurred while finalizing models:\n\n" + e.Message + "\n\n" + e.StackTrace);
			return;
		}
		
		string fingerprint = (string)song["finger_print_file_path"];
		FileInfo fpfile = new FileInfo(LocalFileSystemManager.GetAbsolutePath( fingerprint ));
		// A network record is created only when the fingerprint file exists and a network is
		// available; its outcome is ignored, and both branches reach CompleteCallBack.
		if(fpfile.Exists && NetworkInterface.GetIsNetworkAvailable())
		{
			song.UseFingerprintTags = true;
			song.CreateNetworkRecord(Song_CreateNetworkRecordBack);
		} else
		{
			CompleteCallBack();
		}
	}
	
	private void Song_CreateNetworkRecordBack(bool success, object result)
	{
		CompleteCallBack();
	}
	
	private void CompleteCallBack()
	{
		if(AnalysisSongResultCallBack != null)
		{
			AnalysisSongResultCallBack(song);
		}

		// Resetting Status last returns the controller to idle after the result has been handed
		// over.
		Status = AnalysisStatus.None;
	}
}
