/*
 * Downloads a featured song's zip archive on a worker thread and installs it into a content folder
 * named by the song's NetworkRecordId, with '-' replaced by '_'. DownloadAndSetupSong starts the
 * thread. thread_exec downloads the zip, calls SetupSong to extract and register the files,
 * deletes the zip, and puts the outcome in CallBackParameters for the result callback. When
 * extraction throws for a song that already has an ogg path, SetupSong replaces the record with a
 * fresh copy and deletes the old one. The song library reloads after every download attempt and
 * after that delete.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;

//Library dependencies
using UnityEngine;

public static class FeaturedSongAssetManager {
    
    private class FeaturedSongDownloadThread : ThreadController.ThreadContainer {
       public Song song;
       
       public void thread_exec() {
            // Index 0 is the success flag and index 1 holds the song on success or an exception
            // otherwise. Both start as failure, so any early exit reports one.
            CallBackParameters = new object[2];
            CallBackParameters[0] = false;
            CallBackParameters[1] = null;
            try {
                string contentFolderPath = LocalFileSystemManager.ContentDirectory + Path.DirectorySeparatorChar + song.NetworkRecordId.Replace("-", "_");
                LocalFileSystemManager.EnsureDirectoryExists(contentFolderPath);
                string filePath = DownloadZipFile(song["zipfile"] as string, contentFolderPath);

                bool extracted = FeaturedSongAssetManager.SetupSong(song, filePath);
                // The zip is removed whether or not extraction succeeded.
                File.Delete(filePath);
                if(extracted) {
                    CallBackParameters[0] = true;
                    CallBackParameters[1] = song;
                }
                else {
                    CallBackParameters[1] = new Exception();
                }
            } catch(Exception e) {
                if(e is WebException) {
                    CallBackParameters[1] = e; //This is the exception we are looking for so that we let the user know that there is not internet
                } else
                    CallBackParameters[1] = new Exception();
            }
            
            // The reload runs on this worker thread after both outcomes.
            SongLibraryController songLibraryController = (SongLibraryController)ControllerManager.Singleton.GetController(typeof(SongLibraryController));
            songLibraryController.Reload();
        }
         
        private string DownloadZipFile(string zipUrl, string folder) {
            // Drops the first character of zipUrl before joining, e.g. "/songs/a.zip" becomes
            // BaseUrl + "songs/a.zip". An empty zipUrl throws and is reported as a plain
            // Exception.
            string url = NetworkModelDriver.BaseUrl + zipUrl.Substring(1);
            
            string filePath;
            System.Random randomizer = new System.Random();
            // The file is named with a random non-negative integer, e.g. folder/52731.zip.
            filePath = folder + Path.DirectorySeparatorChar + randomizer.Next() + ".zip";
            System.Net.WebClient webClient = new WebClient();
            webClient.DownloadFile(url, filePath);

            return filePath;
        }
    }

    /// <summary>
    /// Takes a container from ThreadController, sets its song, entry point and callback, then
    /// starts it; the returned container is the caller's handle to the running download.
    /// </summary>
    public static ThreadController.ThreadContainer DownloadAndSetupSong(Song song, ThreadController.ResultCallBack callback) {
        ThreadController controller = (ThreadController)ControllerManager.Singleton.GetController(typeof(ThreadController));
        
        FeaturedSongDownloadThread thread = (FeaturedSongDownloadThread)controller.GetThreadContainer(typeof(FeaturedSongDownloadThread));
        thread.song = song;
        thread.start = new ThreadStart(thread.thread_exec);
        thread.CallBack = callback;
        
        thread.execute();
        return thread;
    }
    
    private static void UnZipFile(string filePath, string destinationFolder, out string oggFileName) {
        // A static SharpZipLib setting, so it affects every later zip read in the process.
        ZipConstants.DefaultCodePage = 0;
        oggFileName = null;
        
        // Full destination path with exactly one trailing separator, so the prefix test below
        // cannot match a sibling folder such as name_2 when the root is name.
        string destinationRoot = Path.GetFullPath(destinationFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        
        using(ZipInputStream zipStream = new ZipInputStream(File.OpenRead(filePath))) {
            ZipEntry theEntry;

            while ((theEntry = zipStream.GetNextEntry()) != null) {
                string completeFileName = destinationFolder + Path.DirectorySeparatorChar + theEntry.Name;
                Console.WriteLine(completeFileName);
                // Entries whose resolved path lies outside the destination, e.g. "../x.ogg", are
                // skipped without being read.
                if (!Path.GetFullPath(completeFileName).StartsWith(destinationRoot, StringComparison.Ordinal))
                    continue;
                string directoryName = Path.GetDirectoryName(completeFileName);
                string fileName = Path.GetFileName(completeFileName);

                // Directories are created for every entry inside the root, even when its file is
                // then not written.
                if (directoryName.Length > 0)
                    Directory.CreateDirectory(directoryName);

                bool hasName = fileName != String.Empty;
                
                // Extensions are compared case-sensitively, so .OGG is not extracted. If there are
                // several .ogg entries, oggFileName ends as the last one.
                bool validExtension = (Path.GetExtension(completeFileName).Equals(".xml") || Path.GetExtension(completeFileName).Equals(".curve") || Path.GetExtension(completeFileName).Equals(".ogg")); // These extensions may change.
                
                if (hasName) {
                    if (validExtension) {
                        if(Path.GetExtension(completeFileName).Equals(".ogg")) {
                            oggFileName = completeFileName;
                        }
                        using (FileStream streamWriter = File.Create(completeFileName)) {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            // Copies the current entry in 2048-byte chunks. Read returns 0 at the
                            // end of that entry, not at the end of the archive.
                            while (true) {
                                size = zipStream.Read(data, 0, data.Length);
                                if (size > 0) {
                                    streamWriter.Write(data, 0, size);
                                } else {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Returns true only when an ogg file was extracted and its folder has files. With no ogg
    /// entry, oggFile stays null, FileInfo throws, and the catch path runs.
    /// </summary>
    public static bool SetupSong(Song song, string zipFilePath) {
        try {
            string contentFolderPath = LocalFileSystemManager.ContentDirectory + Path.DirectorySeparatorChar + song.NetworkRecordId.Replace("-", "_");
            LocalFileSystemManager.EnsureDirectoryExists(contentFolderPath);
            
            string oggFile = null;

            UnZipFile(zipFilePath, contentFolderPath, out oggFile);
            
            FileInfo file = new FileInfo(oggFile);
            if(file.Exists && SongAssetManager.DirectoryHasFiles(file.Directory)) {
                song["ogg_song_file_path"] = LocalFileSystemManager.GetRelativePath(oggFile);
                song.Save();
                SongAssetManager.AddFilesToSong(song, new DirectoryInfo(contentFolderPath));
                return true;
            }
        }
        catch {
            // Runs only for a song that already had an ogg path. A new record copies its catalog
            // fields, sets featured and network_record_created to "1" and keeps the same
            // NetworkRecordId; then the old record is deleted and the library reloads when the
            // delete completes.
            if(song["ogg_song_file_path"] != null) {
                Song song_copy = new Song();
                song_copy["genre"] = song["genre"];
                song_copy["artist"] = song["artist"];
                song_copy["title"] = song["title"];
                song_copy["album"] = song["album"];
                song_copy["zipfile"] = song["zipfile"];
                if(song["lastfm_url"] != null)
                {
                    song_copy["lastfm_url"] = song["lastfm_url"];
                }
                song_copy["featured_timestamp"] = song["featured_timestamp"];
                song_copy["featured"] = "1";
                song_copy["network_record_created"] = "1";
                song_copy.NetworkRecordId = song.NetworkRecordId;
                song_copy.Save();
                song.Delete(Song_DeleteCallBack);
            }
        }
        return false;
    }
    
    /// <summary>
    /// Ignores success and result; the reload happens either way.
    /// </summary>
    private static void Song_DeleteCallBack(bool success, object result) {
        SongLibraryController songLibraryController = (SongLibraryController)ControllerManager.Singleton.GetController(typeof(SongLibraryController));
        songLibraryController.Reload();
    }
}
