/*
 * Runs a pop-up picker for audio files. GetFile shows the browser view and lists the remembered
 * folder; the user then moves through folders, drive roots and a path drop-down until a file is
 * opened or the pop-up is cancelled. Navigation ends in SetFileSystemInfo, which sets
 * CurrentDirectory and pushes the path pieces and listing into the view; the setter rebuilds the
 * listing when the directory changes. A null directory stands for the top level, whose listing is
 * the drive list built in Awake. On both a pick and a cancel the pop-up closes and the stored
 * callback runs, with SelectedFileInfo holding the file or null.
 */
using System.Collections;
using System.IO;
using System;
using UnityEngine;

public class FileBrowserViewController : ViewController {

    private ArrayList driveList;

    private FileBrowserView fileBrowserView;

    /// <summary>
    /// Static, so the last folder browsed survives across instances and pop-ups. Awake sets the
    /// music folder only while this is still null.
    /// </summary>
    private static DirectoryInfo currentDirectory;
    public FileInfo SelectedFileInfo = null;
    private object lastClickedItem = null;
    private float lastClickedAtTime = 0;

    public DirectoryInfo CurrentDirectory {
        get {
            return currentDirectory;
        }
        set {
            // Compares references. Assigning the same DirectoryInfo object skips the rebuild,
            // while a new object for the same path triggers one.
            bool update = currentDirectory != value;
            currentDirectory = value;
            if (update) {
                UpdateDirectoryList();
            }
        }
    }

    /* drive letters A until Z */
    private string driveLetters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    private ArrayList directoryList;
    public ArrayList DirectoryList {
        get {
            return directoryList;
        }
    }

    public void GoUpOneDirectory() {
        GoUpDirectories(1);
    }
   
    public void GoUpDirectories(int count) {
        DirectoryInfo directoryInfo = currentDirectory;
        // Climbs one parent per step. A null start or a root with no Parent breaks out with count
        // still above zero. Example: from C:\Music\Rock, a count of 2 gives C:\. A count of 3
        // reaches C:\ after two steps, breaks with 1 left and so selects the top level.
        for (; count > 0; count--) {
            if (directoryInfo != null && directoryInfo.Parent != null) {
                directoryInfo = directoryInfo.Parent;
            }
            else {
                break;
            }
        }
        if(count == 0) {
            CurrentDirectory = directoryInfo;
        }else{
            CurrentDirectory = null;
        }
    }
   
    private static string COMPUTER = "Computer";
   
    /// <summary>
    /// Returns the top-level label followed by each non-empty segment of the full path. Example:
    /// C:\Music\Rock gives Computer, C:, Music, Rock. The empty segment after the trailing
    /// separator in C:\ is dropped.
    /// </summary>
    public ArrayList GetPathPieces() {
        ArrayList result = new ArrayList();
        result.Add(COMPUTER);
        if (currentDirectory != null) {
            string[] paths = currentDirectory.FullName.Split(Path.DirectorySeparatorChar);
            foreach(string s in paths){
                if(!s.Equals("")){
                    result.Add(s);
                }
            }
        }
        return result;
    }

    /*
     * if currentDir is null, the drivelist is been used for fill the directorylist
     * else directorylist will be updated
     **/
    private void UpdateDirectoryList() {
        if(CurrentDirectory != null){
            directoryList = new ArrayList();
		    try {
                // Both listings are read before anything is added. If either read throws, the list
                // stays empty and the failure is only logged.
                DirectoryInfo[] directories = currentDirectory.GetDirectories();
                FileInfo[] files = currentDirectory.GetFiles();
                foreach (DirectoryInfo dir in directories) {
                    if ((dir.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden) {
                        continue;
                    }
                    directoryList.Add(dir);
                }

                foreach (FileInfo file in files) {
                    if ((file.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden) {
                        continue;
                    }
                    // Both sides are lowercased, so SONG.MP3 matches. None of these extensions
                    // ends another, so each file is added at most once.
                    foreach (string filter in filters) {
                        if (file.Name.ToLower().EndsWith(filter.ToLower())) {
                            directoryList.Add(file);
                        }
                    }
                }
            }
            catch (Exception e) {
			    Util.Debug_Log("Could not update directories:\n" + e.Message);
		    }
        }else{
            // At the top level the listing is the drive list itself, whose entries are path
            // strings rather than DirectoryInfo objects.
            directoryList = driveList;
        }
    }

    private string[] filters = new string[]{".mp3", ".m4a", ".aac", ".flac", ".wav", ".ogg", ".wma"};
	private ViewController.ResultCallBack GetFileResultCallBack;
	
	public void GetFile(ViewController.ResultCallBack callback){
        // Cleared first, so a cancel reports null instead of a file from an earlier pick.
        SelectedFileInfo = null;
		GetFileResultCallBack = callback;
        fileBrowserView = (FileBrowserView)PopUpViewController.ShowPopUp("FileBrowserView");
        
        fileBrowserView.UpButtonLabel = StringAssets.GetString(StringAssets.STRING.BACK);
        fileBrowserView.CancelButtonLabel = StringAssets.GetString(StringAssets.STRING.CANCEL);
        fileBrowserView.OpenButtonLabel = StringAssets.GetString(StringAssets.STRING.OPEN);
        // Replaces the static top-level label with the localized text. GetPathPieces uses it, and
        // so does the string check in SetFileSystemInfo.
        COMPUTER = StringAssets.GetString(StringAssets.STRING.COMPUTER);

		if(!fileBrowserViewInitialized){
			fileBrowserViewInitialized = true;
	    	fileBrowserView.PathDropDownClicked = new View.ActionCallBack(FileBrowserView_PathListClickedCallBack);
            fileBrowserView.FileRendererClicked = new View.ActionCallBack(FileBrowserView_FileRendererClickedCallBack);
            fileBrowserView.OpenButtonPressed = new View.ActionCallBack(FileBrowserView_OpenCallBack);
            fileBrowserView.CancelButtonPressed = new View.ActionCallBack(FileBrowserView_CancelCallBack);
            fileBrowserView.UpButtonPressed = new View.ActionCallBack(FileBrowserView_UpCallBack);
		}
        // If the remembered folder is unchanged, the setter does not rebuild, so the listing
        // computed earlier is shown.
        SetFileSystemInfo(CurrentDirectory);
	}

    void SetFileSystemInfo(object info){
        // Drive entries from the top-level listing arrive as strings and become DirectoryInfo
        // here. The top-level label itself falls through to the last branch.
        if (info is string && !COMPUTER.Equals(info)) {
            Util.Debug_Log(info.ToString());
            info = new DirectoryInfo((string)info);
        }

        if (info is DirectoryInfo) {
            CurrentDirectory = (DirectoryInfo)info;
            SelectedFileInfo = null;
            fileBrowserView.pathDropDownDefinition.DataProvider = GetPathPieces();
            fileBrowserView.pathDropDownDefinition.currentIndex = fileBrowserView.pathDropDownDefinition.DataProvider.Count - 1;
            fileBrowserView.pathDropDownDefinition.scrollPosition.y = 0;
            fileBrowserView.fileListDefinition.scrollPosition.y = 0;
            fileBrowserView.fileListDefinition.DataProvider = DirectoryList;
        } else if (info is FileInfo) {
            Util.Debug_Log("GetFileResultCallBack()");
            SelectedFileInfo = (FileInfo)info;
            // The pop-up closes before the callback runs. The callback takes no arguments, so
            // callers read SelectedFileInfo.
            PopUpViewController.RemovePopUp(fileBrowserView);
            GetFileResultCallBack();
        }else {
            Util.Debug_Log("SetFileSystemInfo - COMPUTER ");
            CurrentDirectory = null;
            SelectedFileInfo = null;
            fileBrowserView.pathDropDownDefinition.DataProvider = GetPathPieces();
            fileBrowserView.pathDropDownDefinition.currentIndex = fileBrowserView.pathDropDownDefinition.DataProvider.Count - 1;
            fileBrowserView.pathDropDownDefinition.scrollPosition.y = 0;
            fileBrowserView.fileListDefinition.scrollPosition.y = 0;
            fileBrowserView.fileListDefinition.DataProvider = DirectoryList;
        }
        // Cleared so that a click made before navigating cannot open anything in the new listing.
        lastClickedItem = null;
    }
    
    private void Awake() {
        driveList = new ArrayList();
        foreach (char c in driveLetters) {
            DirectoryInfo drive = new DirectoryInfo(c + ":\\");
            if (drive.Exists) {
                driveList.Add(drive.FullName);
            }
        }
        // A system without drive letters lists its root instead.
        if (driveList.Count == 0) {
            driveList.Add(Path.DirectorySeparatorChar.ToString());
        }
        if (currentDirectory == null) {
            currentDirectory = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
        }
        // Called directly, because the assignment above writes the field and bypasses the setter's
        // rebuild.
        UpdateDirectoryList();
    }

    private void FileBrowserView_FileRendererClickedCallBack(){
        object item = fileBrowserView.fileListDefinition.GetCurrentItem();
        // A second click on the same item within 0.5 seconds opens it; anything else is recorded
        // as a first click. Example: clicks at 10.0 and 10.3 open the item. A second click at 10.6
        // only restarts the timer.
        if (item != lastClickedItem || Time.time - lastClickedAtTime > 0.5) {
            lastClickedItem = item;
            lastClickedAtTime = Time.time;
        } else {
            SetFileSystemInfo(item);
        }
    }    

    private void FileBrowserView_OpenCallBack(){
        // Acts on the last single-clicked item and does nothing when none is recorded.
        if (lastClickedItem != null) {
            SetFileSystemInfo(lastClickedItem);
        }
    }

	private void FileBrowserView_CancelCallBack(){
        lastClickedItem = null;
        PopUpViewController.RemovePopUp(fileBrowserView);
        // SelectedFileInfo is still null here, because GetFile and every folder change clear it.
        GetFileResultCallBack();
	}
    private void FileBrowserView_UpCallBack() {
        GoUpOneDirectory();
        SetFileSystemInfo(CurrentDirectory);
    
	}
    private void FileBrowserView_PathListClickedCallBack(){
        // Climbs one level for each piece after the chosen one. Example: with pieces Computer, C:,
        // Music, Rock (Count 4), choosing C: at index 1 climbs 2 levels to C:\. Choosing Computer
        // climbs 3, passes the root and selects the top level.
        GoUpDirectories(fileBrowserView.pathDropDownDefinition.DataProvider.Count - fileBrowserView.pathDropDownDefinition.currentIndex - 1);
        SetFileSystemInfo(CurrentDirectory);
    }


	/// <summary>
	/// Set by the first GetFile call, so the view's handlers are attached only once.
	/// </summary>
	private bool fileBrowserViewInitialized = false;
}
