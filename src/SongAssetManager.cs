/*
 * Loads, checks and imports the game data and curve files that belong to a song. LoadAssets starts
 * two queries whose callbacks may finish in either order. The first to finish only records its
 * list in _CurrentStatus, and the second computes the final status and calls the caller. The check
 * needs at least three curve files, band game data files for easy, medium, hard and expert, and a
 * stored CRC that matches each file on disk.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using UnityEngine;

public class SongAssetManager
{

	public delegate void AssetsLoadedCallBack(bool success, object result);


	private Song _song;
	
	private ArrayList _gameDataFiles;
	
	private ArrayList _curveFiles;
	
	private AssetsLoadedCallBack _CallBack;

	private LoadingStatus _CurrentStatus;

	public SongAssetManager()
	{}
	
	public Song CurrentSong
	{
		get {return _song;}
	}
	
	public void UpdateStatus()
	{
		_CurrentStatus = GetStatusOfFiles();
	}
	
	/// <summary>
	/// LoadedCurveFiles and LoadedGameDataFiles mean that only one of the two queries has returned
	/// so far.
	/// </summary>
	public enum LoadingStatus
	{
		None,
		LoadedCurveFiles,
		LoadedGameDataFiles,
		Ready,
		FilesMissing,
		FilesTamperedWith,
		UnknownError
	};
	
	public LoadingStatus CurrentStatus
	{
		get {return _CurrentStatus;}
	}	
	
	/// <summary>
	/// Both lists are read without null checks, so this belongs after loading completes. When
	/// several game data files match, the last one is used; when none match, SongAssets receives
	/// null.
	/// </summary>
	public SongAssets GetSongAssets(Mode mode, Difficulty difficulty)
	{
		CurveFile[] curveFiles = new CurveFile[_curveFiles.Count];
		int index = 0;
		foreach(CurveFile curveFile in _curveFiles)
		{
			curveFiles[index] = curveFile;
			++index;
		}
		GameDataFile gameDataFile = null;
		foreach(GameDataFile gdf in _gameDataFiles)
		{
			if(gdf.Mode == mode && gdf.Difficulty == difficulty)
			{
				gameDataFile = gdf;
			}
		}
		
		SongAssets songAssets = new SongAssets(_song, gameDataFile, curveFiles);
		
		return(songAssets);
	}
	
    public void LoadAssets(Song song, AssetsLoadedCallBack callBack)
    {
    	_CurrentStatus = LoadingStatus.None;
    	
		_song = song;
		_CallBack = callBack;
		
		GameDataFile.AllWithSongId(_song.Id, GameDataFile_AllCallBack);
		CurveFile.AllWithSongId(_song.Id, CurveFile_AllCallBack);
		
    }
    
    private void GameDataFile_AllCallBack(bool success, object result)
    {
    	if(success && result is ArrayList)
    	{
    		_gameDataFiles = result as ArrayList;
    		
    		// None means the curve query has not returned yet, so this callback only records its
    		// progress and leaves the final check to CurveFile_AllCallBack.
    		if(_CurrentStatus == SongAssetManager.LoadingStatus.None)
    		{
    			_CurrentStatus = SongAssetManager.LoadingStatus.LoadedGameDataFiles;
    		}
    		else // the CurveFiles have been loaded
    		{
    			// This is the second arrival. The caller gets success only when the status is
    			// Ready, and receives this manager as the result.
    			_CurrentStatus = GetStatusOfFiles();
    			
    			if(_CallBack != null)
    			{
    				_CallBack(_CurrentStatus == SongAssetManager.LoadingStatus.Ready, this);
    			}
    		}
    	}
    	else
    	{
    		// No callback is made on failure. If the other query then succeeds, it finds a status
    		// other than None and runs the check and the callback itself.
    		_CurrentStatus = SongAssetManager.LoadingStatus.UnknownError;
    	}
    }
    
    private void CurveFile_AllCallBack(bool success, object result)
    {    	
    	if(success && result is ArrayList)
    	{
    		_curveFiles = result as ArrayList;
    		
    		if(_CurrentStatus == SongAssetManager.LoadingStatus.None)
    		{
    			_CurrentStatus = SongAssetManager.LoadingStatus.LoadedCurveFiles;
    		}
    		else // the GameDataFiles have been loaded
    		{
    			_CurrentStatus = GetStatusOfFiles();
    			if(_CallBack != null)
    			{
    				_CallBack(_CurrentStatus == SongAssetManager.LoadingStatus.Ready, this);
    			}
    		}
    
	    }
    	else
    	{
    		_CurrentStatus = SongAssetManager.LoadingStatus.UnknownError;
    	}
    }

    private SongAssetManager.LoadingStatus GetStatusOfFiles()
    {
    	// Fewer than three curve files or four game data files, or a list that is not loaded,
    	// counts as FilesMissing.
    	if(_curveFiles == null || _gameDataFiles == null || _curveFiles.Count < 3 || _gameDataFiles.Count < 4)
    	{
    		return(SongAssetManager.LoadingStatus.FilesMissing);
    	}
    	// Any file status other than Ready overwrites this, so the last failing file decides which
    	// failure is reported. For example, a missing curve file followed by a tampered game data
    	// file gives FilesTamperedWith.
    	SongAssetManager.LoadingStatus totalStatus = SongAssetManager.LoadingStatus.Ready;
    	
    	foreach(CurveFile curveFile in _curveFiles)
    	{
    		SongAssetManager.LoadingStatus status = GetFileStatus(curveFile["file_path"], curveFile["hash"]);
    		
    		if(status != SongAssetManager.LoadingStatus.Ready)
    		{
    			totalStatus = status;
    		}
    	}

		bool hasEasyGameFile = false;
		bool hasMediumGameFile = false;
		bool hasHardGameFile = false;
		bool hasExpertGameFile = false;
		
    	foreach(GameDataFile gameDataFile in _gameDataFiles)
    	{
    		// Only band files count toward the four required difficulties, though drum and melody
    		// files are still hash-checked below.
    		if("band".Equals(gameDataFile["mode"]))
    		{
    			string difficulty = gameDataFile["difficulty"].ToString();
    			if("easy".Equals(difficulty))
    			{
    				hasEasyGameFile = true;
    			}
    			else if("medium".Equals(difficulty))
    			{
    				hasMediumGameFile = true;
    			}
    			else if("hard".Equals(difficulty))
    			{
    				hasHardGameFile = true;
    			}
    			else if("expert".Equals(difficulty))
    			{
    				hasExpertGameFile = true;
    			}
    		}
    		SongAssetManager.LoadingStatus status = GetFileStatus(gameDataFile["file_path"], gameDataFile["hash"]);
    		
    		if(status != SongAssetManager.LoadingStatus.Ready)
    		{
    			totalStatus = status;
    		}
    	}


    	// A missing band difficulty replaces any other status with FilesMissing.
    	if(!hasEasyGameFile || !hasMediumGameFile || !hasHardGameFile || !hasExpertGameFile)
    	{
    		totalStatus = SongAssetManager.LoadingStatus.FilesMissing;
    	}
    	
    	return(totalStatus);
    }
    
    static private SongAssetManager.LoadingStatus GetFileStatus(object filePath, object hash)
    {
    	// A record without a path or a hash cannot be checked and reports UnknownError.
    	if(filePath == null || hash == null)
		{
			return(SongAssetManager.LoadingStatus.UnknownError);
		}
		
		// Stored paths are relative, as AddFilesToSong writes them, and are resolved here before
		// the disk check.
		string absolutePath = LocalFileSystemManager.GetAbsolutePath(filePath.ToString());
		
		if(!File.Exists(absolutePath))
		{
			return(SongAssetManager.LoadingStatus.FilesMissing);
		}
		
		if(!FileDoesMatchHash(absolutePath, hash))
		{
			return(SongAssetManager.LoadingStatus.FilesTamperedWith);
		}
		
		return(SongAssetManager.LoadingStatus.Ready);
    }
    
    static private bool FileDoesMatchHash(string filePath, object hash)
    {
    	bool matches = false;
		// Convert.ToUInt32 throws if the stored text is not a valid unsigned 32-bit number, for
		// example a negative value.
		uint expected_crc = System.Convert.ToUInt32(hash.ToString());
		uint actual_crc = AnalysisInterface.GetCRC(filePath);
		Console.WriteLine(String.Format("{0} == {1}", expected_crc, actual_crc));
		matches = expected_crc == actual_crc;
		
		return(matches);
    }
    
    static public void AddFilesToSong(Song song, DirectoryInfo dataDirInfo)
    {
    	try
		{
			if(!SongAssetManager.DirectoryHasFiles(dataDirInfo))
			{
				throw(new Exception("Mandatory files not found"));
			}
			
			// The saves are issued between BeginTransaction and CommitTransaction. On any
			// exception the commit is skipped and a generic exception is thrown.
			DatabaseDriver.Singleton.BeginTransaction();
			FileInfo[] fileReferences = dataDirInfo.GetFiles();
			foreach(FileInfo fileInfo in fileReferences)
			{
				// Create and save either a GameDataFile of a CurveFile to database
				if(fileInfo.Extension.Equals(".xml"))
		    	{
		    		GameDataFile gameDataFile = new GameDataFile();
					gameDataFile.Song = song;
					gameDataFile["file_path"] = LocalFileSystemManager.GetRelativePath(fileInfo.FullName);
					gameDataFile["hash"] = AnalysisInterface.GetCRC(fileInfo.FullName).ToString();
					// Mode is taken from the file name, checking drum, then melody, else band;
					// song_melody_hard.xml gives melody and hard.
					if(fileInfo.Name.Contains("drum"))
						gameDataFile["mode"] = "drum";
					else if(fileInfo.Name.Contains("melody"))
						gameDataFile["mode"] = "melody";
					else
						gameDataFile["mode"] = "band";
					// Difficulty is checked in the order easy, medium, hard, expert, with insane
					// also meaning expert; a name containing both easy and hard gets easy.
					if(fileInfo.Name.Contains("easy"))
						gameDataFile["difficulty"] = "easy";
					else if(fileInfo.Name.Contains("medium"))
						gameDataFile["difficulty"] = "medium";
					else if(fileInfo.Name.Contains("hard"))
						gameDataFile["difficulty"] = "hard";
					else if(fileInfo.Name.Contains("insane") || fileInfo.Name.Contains("expert"))
						gameDataFile["difficulty"] = "expert";
					// An xml file whose name contains no difficulty is skipped and not saved.
					if(gameDataFile["difficulty"] != null)
						gameDataFile.Save();
		    	}
		    	else if(fileInfo.Extension.Equals(".curve"))
		    	{
		    		CurveFile curveFile = new CurveFile();
					curveFile.Song = song;
					curveFile["file_path"] = LocalFileSystemManager.GetRelativePath(fileInfo.FullName);
					curveFile["hash"] = AnalysisInterface.GetCRC(fileInfo.FullName).ToString();
					// The full file name becomes the type, so SongAssets.AddCurveFile recognises
					// only files named exactly low.curve, high.curve or volume.curve.
					curveFile["type"] = fileInfo.Name;
					curveFile.Save();
		    	}
			}
			DatabaseDriver.Singleton.CommitTransaction();
		}
		catch(Exception e)
		{
			Util.Debug_Log("Error Occurred while saving support files:\n\n" + e.Message + "\n\n" + e.StackTrace);
			throw(new Exception("Could not save all supporting files"));
		}
    }
    
    /// <summary>
    /// Applies the same name rules as AddFilesToSong without touching the database: at least three
    /// curve files and band xml files for all four difficulties.
    /// </summary>
    static public bool DirectoryHasFiles(DirectoryInfo dataDirInfo)
    {
    	try
    	{
			FileInfo[] fileReferences = dataDirInfo.GetFiles();
			if(fileReferences.Length == 0)
			{
				return(false);
			}
			
			int curveCount = 0;
			bool hasEasyGameFile = false;
			bool hasMediumGameFile = false;
			bool hasHardGameFile = false;
			bool hasExpertGameFile = false;
			foreach(FileInfo fileInfo in fileReferences)
			{
				// Count the band GameDataFiles per difficulty and the CurveFiles
				if(fileInfo.Extension.Contains(".xml"))
		    	{
		    		if(!fileInfo.Name.Contains("drum") && !fileInfo.Name.Contains("melody"))
		    		{
			    		if(fileInfo.Name.Contains("easy"))
				       	{
				       		hasEasyGameFile = true;
				       	}
				    	else if(fileInfo.Name.Contains("medium"))
				    	{
				    		hasMediumGameFile = true;
				    	}
				    	else if(fileInfo.Name.Contains("hard"))
				    	{
				    		hasHardGameFile = true;
				    	}
				    	else if(fileInfo.Name.Contains("insane") || fileInfo.Name.Contains("expert"))
				    	{
				    		hasExpertGameFile = true;
				    	}
		    		}
		    	}
		    	else if(fileInfo.Extension.Contains(".curve"))
		    	{
		    		++curveCount;
		    	}
			}
			
			// Only the number of curve files is checked here, not their names.
			if(curveCount < 3)
				return(false);
			
			if(!hasEasyGameFile || !hasMediumGameFile || !hasHardGameFile|| !hasExpertGameFile)
				return(false);
			
			return(true);
		}
		catch(Exception e)
		{
			Util.Debug_Log("Error Occurred while checking files support files:\n\n" + e.Message + "\n\n" + e.StackTrace);
		}
		return(false);
    }
}
