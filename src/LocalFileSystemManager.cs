/*
 * Resolves the game's data folder tree under the user data directory supplied by
 * ThirdPartyCommunityDataInterfaceScript. The tree is a data folder named after the menu
 * environment, with Analysis and Content subfolders. The three relative paths are built and
 * created once, on the first property read, and the root is joined on again at every read. Helpers
 * create missing files and directories, logging errors instead of throwing, convert between
 * absolute and relative paths, and ask kernel32 for Windows short path names.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

public static class LocalFileSystemManager {
    const string DATA_FOLDER_NAME = "Data";
    const string ANALYSIS_FOLDER_NAME = "Analysis";
    const string CONTENT_FOLDER_NAME = "Content";
    /// <summary>
    /// The Win32 extended-length path prefix, which lets the API accept paths longer than the usual
    /// limit.
    /// </summary>
    const string UNICODE_PREFIX = @"\\?\";
    
    /// <summary>
    /// Relative paths starting with a separator, such as "\Data_l\Analysis" on Windows, so that
    /// plain concatenation with the root works.
    /// </summary>
    static string dataDirectory = null;
    static string analysisDirectory = null;
    static string contentDirectory = null;

    /// <summary>
    /// SetLastError lets GetShortName read the failure code through Marshal.GetLastWin32Error.
    /// </summary>
    [DllImport ("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern uint GetShortPathNameW(string lpszLongPath, StringBuilder lpszShortPath, uint cchBuffer);

    private static string getRootDirForDataAndAnalysis() {
        return ThirdPartyCommunityDataInterfaceScript.GetUsersDataDirectory();
    }

    /// <summary>
    /// Reading any one of the three properties for the first time fills all three fields.
    /// </summary>
    public static string DataDirectory {
        get {
            if (dataDirectory == null) {
                EnsureLocalData();
            }
            return getRootDirForDataAndAnalysis() + dataDirectory;
        }
    }
    
    public static string AnalysisDirectory {
        get {
            if (analysisDirectory == null) {
                EnsureLocalData();
            }
            return getRootDirForDataAndAnalysis() + analysisDirectory;
        }
    }

    public static string ContentDirectory {
        get {
            if (contentDirectory == null) {
                EnsureLocalData();
            }
            return getRootDirForDataAndAnalysis() + contentDirectory;
        }
    }

    public static string GetAbsolutePath(string relativePath) {
        // Only checks whether the root appears somewhere in the path. With root R, "\Data" becomes
        // "R\Data", while a path that already contains R is returned unchanged.
        if (relativePath.IndexOf(getRootDirForDataAndAnalysis()) == -1) {
            return getRootDirForDataAndAnalysis() + relativePath;
        }
        return relativePath;
    }
    
    public static string GetRelativePath(string absolutePath) {
        // The root is stripped only when it is a prefix; any other path is returned as given.
        if (absolutePath.IndexOf(getRootDirForDataAndAnalysis()) == 0) {
            return absolutePath.Substring(getRootDirForDataAndAnalysis().Length);
        }
        return absolutePath;
    }
    

    /// <summary>
    /// If an exception stops this part way, the later fields stay null, so the next read of one of
    /// those properties runs this again.
    /// </summary>
    private static void EnsureLocalData() {
        try {
            switch(MenuEnvironment.CurrentEnvironment) {
                case MenuEnvironment.ENVIRONMENT.DEVELOPMENT:
                    dataDirectory = @"" + Path.DirectorySeparatorChar + DATA_FOLDER_NAME;
                    break;
                case MenuEnvironment.ENVIRONMENT.TESTING:
                    dataDirectory = @"" + Path.DirectorySeparatorChar + "Data_s";
                    break;
                default:
                    dataDirectory = @"" + Path.DirectorySeparatorChar + "Data_l";
                    break;
            }
            // Creation errors are caught and logged inside EnsureDirectoryExists, so the later
            // folders are still attempted.
            EnsureRelativeDirectoryExists(dataDirectory);
            analysisDirectory = dataDirectory + Path.DirectorySeparatorChar + ANALYSIS_FOLDER_NAME;
            EnsureRelativeDirectoryExists(analysisDirectory);
            contentDirectory = dataDirectory + Path.DirectorySeparatorChar + CONTENT_FOLDER_NAME;
            EnsureRelativeDirectoryExists(contentDirectory);
        } catch (Exception exception) {
            Util.Always_Log("Error creating local directories:\n" + exception.Message);
        }
    }

    public static void EnsureFileExists(string path) {
        FileInfo fileInfo = new FileInfo(path);
        if (!fileInfo.Exists) {
            try {
                // Closing the returned stream releases the handle and leaves an empty file.
                fileInfo.Create().Close();
                Util.Debug_Log(path + " Created");
            } catch (Exception exception) {
                Util.Always_Log("Error creating file - " + path + ":\n" + exception.Message);
            }
        }
    }
    
    public static void EnsureDirectoryExists(string path) {
        DirectoryInfo dirInfo = new DirectoryInfo(path);
        if (!dirInfo.Exists) {
            try {
                dirInfo.Create();
                Util.Debug_Log(path + " Created");
            } catch (Exception exception) {
                Util.Always_Log("Error creating directory - " + path + ":\n" + exception.Message);
            }
        }
    }

    public static void EnsureRelativeDirectoryExists(string path) {
        EnsureDirectoryExists(getRootDirForDataAndAnalysis() + path);
    }

    /// <summary>
    /// The Unicode prefix is added before the call and removed from the result. On failure the
    /// Win32 error code is logged and the long path is returned unchanged.
    /// </summary>
    public static string GetShortName(string longPath) {
        string prefixedPath = UNICODE_PREFIX + longPath;
        StringBuilder shortNameBuffer = new StringBuilder(255);
        // The buffer has a capacity of 255 characters, so longer short names take the failure
        // branch.
        uint shortPathLength = GetShortPathNameW(prefixedPath, shortNameBuffer, (uint)shortNameBuffer.Capacity);
        // A result as large as the buffer is the size it needs; nothing was written to it.
        if (shortPathLength > 0 && shortPathLength < shortNameBuffer.Capacity) {
            string shortPath = shortNameBuffer.ToString();
            return shortPath.Substring(UNICODE_PREFIX.Length);
        } else {
            int lastError = Marshal.GetLastWin32Error();
            Util.Always_Log(String.Format("Getting short path failed: Error{0}", lastError));
            return longPath;
        }
    }
}
