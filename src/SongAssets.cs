/*
 * Bundles one song with its chosen game data file and its low, high and volume curve files, and
 * exposes their absolute paths and contents. The constructor sorts the curve files into slots by
 * their type field. Paths resolve through LocalFileSystemManager, and contents are read from disk
 * on every access.
 */
using System;
using System.IO;

public class SongAssets
{
	
	private Song _song;
	
	private CurveFile _highCurveFile;
	
	private CurveFile _lowCurveFile;
	
	private CurveFile _volumeCurveFile;

	private GameDataFile _gameDataFile;
	
	public SongAssets(Song song, GameDataFile gameDataFile, CurveFile[] curveFiles)
	{
		SetSong(song);
		SetGameDataFile(gameDataFile);
		foreach(CurveFile curveFile in curveFiles)
		{
			AddCurveFile(curveFile);
		}
	}
	
	public GameDataFile TargetGameDataFile
	{
		get {return(_gameDataFile);}
	}
	
	public Song TargetSong
	{
		get {return(_song);}
	}
	
	public Difficulty Difficulty
	{
		get
		{
			// With no game data file, the difficulty falls back to Hard, as DifficultyString does
			// below.
			return(_gameDataFile == null? Difficulty.Hard : _gameDataFile.Difficulty); 
		}
	}

	public string DifficultyString
	{
		get
		{
			return(_gameDataFile == null? "hard" : (string)(_gameDataFile["difficulty"])); 
		}
	}

	public int ModeIndex
	{
		get
		{
			// Band maps to 0, melody to 1 and drum to 2; any other text also maps to 1.
			if("band".Equals(this.Mode))
				return 0;
			else if("melody".Equals(this.Mode))
				return 1;
			else if("drum".Equals(this.Mode))
				return 2;
			else
				return 1;
		}
	}
	
	public string Mode
	{
		get
		{
			return((string)_gameDataFile["mode"]);
		}
	}
	
	public string OggFilePath
	{
		get
		{
			return(LocalFileSystemManager.GetAbsolutePath((string)_song["ogg_song_file_path"]));
		}
	}
	
	public string HighCurveFilePath
	{
		get
		{
			// Each curve path reads the slot that AddCurveFile fills, and a slot stays null when
			// no curve file of that type was supplied.
			return(LocalFileSystemManager.GetAbsolutePath((string)_highCurveFile["file_path"]));
		}
	}
	
	public string HighCurveDataString
	{
		get
		{
			return(GetFileContents(HighCurveFilePath));
		}
	}
	
	public string LowCurveFilePath
	{
		get
		{
			return(LocalFileSystemManager.GetAbsolutePath((string)_lowCurveFile["file_path"]));
		}
	}
	
	public string LowCurveDataString
	{
		get
		{
			return(GetFileContents(LowCurveFilePath));
		}
	}
	
	public string VolumeCurveFilePath
	{
		get
		{
			return(LocalFileSystemManager.GetAbsolutePath((string)_volumeCurveFile["file_path"]));
		}
	}
	
	public string VolumeCurveDataString
	{
		get
		{
			return(GetFileContents(VolumeCurveFilePath));
		}
	}
	
	public string GameDataFilePath
	{
		get
		{
			return(LocalFileSystemManager.GetAbsolutePath((string)_gameDataFile["file_path"]));
		}
	}
	
	public string GameDataXmlString
	{
		get
		{
			return(GetFileContents(GameDataFilePath));
		}
	}

    private string GetFileContents(string filePath)
    {
    	// A null path or a missing file returns null instead of throwing.
    	if(filePath == null)
    	{
    		return(null);
    	}
    	
		FileInfo file = new FileInfo(filePath);
		if(file.Exists)
		{
			return(File.ReadAllText(filePath));
		}
		return(null);
    }
    
    public void SetSong(Song song)
    {
    	_song = song;
    }
    
    public void SetGameDataFile(GameDataFile gameDataFile)
    {
    	_gameDataFile = gameDataFile;
    }
    
    public void AddCurveFile(CurveFile curveFile)
    {
    	// These are independent checks against the whole type string. A later file of the same
    	// type replaces the earlier one, and a file that matches no constant is ignored.
    	if(CurveFile.LOW_TYPE.Equals(curveFile["type"]))
    	{
    		_lowCurveFile = curveFile;
    	}
    	if(CurveFile.HIGH_TYPE.Equals(curveFile["type"]))
    	{
    		_highCurveFile = curveFile;
    	}
    	if(CurveFile.VOLUME_TYPE.Equals(curveFile["type"]))
    	{
    		_volumeCurveFile = curveFile;
    	}
    }
}
