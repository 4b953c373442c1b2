/*
 * Wraps a native library's song-processing calls (CRC, fingerprint, transcode-and-analyze, cancel)
 * behind static methods that run one task at a time on a worker thread. All calls share one
 * marshaled FILEIO record, fio, which Init creates once. The public methods fill its input paths,
 * the native call fills its outputs and status in place, and a completion handler then calls the
 * caller's callback unless returnStatus reports a cancel. dllExecuting marks a running task: a
 * request made while it is set is dropped with no callback, and CancelDllTask clears it.
 */
using System;
using System.IO;


public static class AnalysisInterface{
	
	/// <summary>
	/// Each progress value is a distinct single bit, so several stages can be present in
	/// progressStatus at once and each is tested with a bitwise AND.
	/// </summary>
	public const uint PROGRESS_STATUS_NONE			= 0x0;
	public const uint PROGRESS_STATUS_TRANSCODED_WAV= 0x00000001;
	public const uint PROGRESS_STATUS_FINGERPRINTED = 0x00000002;
	public const uint PROGRESS_STATUS_TRANSCODED_OGG= 0x00000004;
	public const uint PROGRESS_STATUS_SONG_ANALYZED = 0x00000008;
	public const uint PROGRESS_STATUS_GAMEDATA_GENERATED = 0x00000010;
	
	/// <summary>
	/// Return codes are plain values, not bits; the callbacks test returnStatus against
	/// RETURN_STATUS_CANCEL.
	/// </summary>
	public const uint RETURN_STATUS_SUCCESS 		= 0x0;
	public const uint RETURN_STATUS_CANCEL			= 0x00000001;
	public const uint RETURN_STATUS_FAILURE_GENERAL	= 0x00000002;
	
	/// <summary>
	/// Sequential layout makes this field order the memory layout handed to native code, so fields
	/// cannot be reordered, added or removed without a matching native change. Unicode makes every
	/// string UTF-16.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
	public class FILEIO {
		/// <summary>
		/// These first three strings have no MarshalAs, so they are passed as string pointers. They
		/// are inputs set from managed code: pathToTools by Init, the other two per request.
		/// </summary>
		public string inputFilename;
		public string targetDirectory;
		public string pathToTools;
		/// <summary>
		/// ByValTStr embeds a fixed 1028-character buffer inside the struct for the native side to
		/// write a result into; longer text is truncated when marshaled.
		/// </summary>
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst=1028)]
		public string fingerprintFile;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst=1028)]
		public string oggFile;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst=1028)]
		public string gameData;
		
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst=1028)]
		public string artist_tag;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst=1028)]
		public string title_tag;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst=1028)]
		public string album_tag;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst=1028)]
		public string genre_tag;
		
		public uint songDuration_milliseconds;
		
		/// <summary>
		/// Both status fields come back from native code through the [In, Out] marshaling.
		/// returnStatus is also set in managed code when TranscodeAndAnalyze finds no input file.
		/// </summary>
		public uint progressStatus;
		public uint returnStatus;
	}
	
	public delegate void songAnalysisCallbackType();
	/// <summary>
	/// One record is reused for every call, so outputs from one task stay in it until a later
	/// native call overwrites them.
	/// </summary>
	public static FILEIO fio;
	
	[System.Runtime.InteropServices.DllImport ("mastercontroller", 
		CharSet = System.Runtime.InteropServices.CharSet.Auto)]  
	private static extern uint getCRC([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string filename);	

	/// <summary>
	/// [In, Out] on a class parameter makes the marshaler copy the native writes back into fio
	/// after the call; without it the output paths, tags and statuses would never be seen.
	/// </summary>
	[System.Runtime.InteropServices.DllImport ("mastercontroller", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
	private static extern bool fingerprint([System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] FILEIO fio);	

	[System.Runtime.InteropServices.DllImport ("mastercontroller", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
	private static extern bool transcode([System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] FILEIO fio);	

	[System.Runtime.InteropServices.DllImport ("mastercontroller", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
	private static extern bool transcodeAndAnalyze([System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] FILEIO fio);	
	
	[System.Runtime.InteropServices.DllImport ("mastercontroller", 
		CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	private static extern void init();	
	
	[System.Runtime.InteropServices.DllImport ("mastercontroller", 
		CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	private static extern void cancel();	
	
	/// <summary>
	/// Appended to the working directory to form pathToTools, e.g. C:\Game gives C:\Game\tools. It
	/// starts with a Windows separator.
	/// </summary>
	private const string TOOLS_DIR = @"\tools";
	private static bool dllExecuting = false;
	
	/// <summary>
	/// Creates fio only on first use, so pathToTools is fixed to the working directory at that
	/// moment and later directory changes are not picked up.
	/// </summary>
	private static void Init() {
		if(fio == null) {
			fio = new FILEIO();
			
			string workingDir = System.IO.Directory.GetCurrentDirectory();
			Util.Debug_Log("current directory: " + workingDir);
			fio.pathToTools= workingDir + TOOLS_DIR;
		}
	}
	
	private static ThreadController.ThreadContainer dllContainer;
	
	/// <summary>
	/// Does nothing when no task runs. Otherwise it asks native code to stop, cancels the worker
	/// container, and clears the flag so a new request is accepted at once.
	/// </summary>
	public static void CancelDllTask() {
		
		if (dllExecuting)
		{
			Util.Always_Log("aborting");
			cancel();
			dllContainer.Cancel();
			dllExecuting = false;
		}
	}
	
	/// <summary>
	/// Returns 0 when the file is not found; otherwise it returns the native CRC, computed for the
	/// file's short name.
	/// </summary>
	public static uint GetCRC(string file)
	{
		FileInfo fileInfo = new FileInfo(file);
		
		if (fileInfo.Exists)
		{
			return getCRC(LocalFileSystemManager.GetShortName(file));
		}
		else {
			Util.Debug_Log("Error File not found");
			return (0);
		}
		
	}
	
	/// <summary>
	/// While another task runs, the request is dropped and its callback never fires. Paths are
	/// converted to short names, and the target directory gets a trailing backslash before native
	/// code sees it.
	/// </summary>
	public static void Fingerprint(string file, string targetDir, songAnalysisCallbackType callback)
	{
		Init();

		if (!dllExecuting){
			fio.inputFilename = LocalFileSystemManager.GetShortName(file);
			fio.targetDirectory = LocalFileSystemManager.GetShortName(targetDir) + "\\";
			
			dllCallback = callback;
			ThreadController.GenericCallback cb = Fingerprint_CallBack;
			ThreadController.GenericStart start = fingerprint_exec;
			// Set before the thread starts, so a second call arriving during startup is already
			// refused.
			dllExecuting = true;
	        dllContainer = ThreadController.RunOnThread(start, cb);		
		}
	}

	/// <summary>
	/// Completion handler given to RunOnThread. A cancelled task reports nothing, while success and
	/// failure both reach dllCallback, which has to read fio.returnStatus to tell them apart.
	/// </summary>
	private static void Fingerprint_CallBack()
	{
		if (fio.returnStatus != RETURN_STATUS_CANCEL) //The song was not canceled
		{
			dllCallback();
		}
	}
	
	/// <summary>
	/// Blocks the worker thread for the whole native call. dllExecuting is cleared here once that
	/// call returns, which can be before the completion handler runs.
	/// </summary>
	private static void fingerprint_exec()
	{
		bool result = fingerprint(fio);
		
		Util.Always_Log("fingerprint return: " + result + " fingerprint filename: " + fio.fingerprintFile);

		Util.Always_Log("fio.returnStatus: " + fio.returnStatus);
		Util.Always_Log("fio.progressStatus: " + fio.progressStatus);
		
		dllExecuting = false;

	}
	
	private static songAnalysisCallbackType dllCallback;
	
	public static void TranscodeAndAnalyze(string file, string targetDir, songAnalysisCallbackType callback)
	{
		Init();

		if (!dllExecuting){
			fio.inputFilename = LocalFileSystemManager.GetShortName(file);
			fio.targetDirectory = LocalFileSystemManager.GetShortName(targetDir) + "\\";
			
			// The check uses the converted short name. Testing the original path as well lets the
			// log separate a failed name conversion from a missing source file.
			if (!File.Exists(fio.inputFilename))
			{
				Util.Always_Log(String.Format("The parameter inputFilename does not exist: {0}", fio.inputFilename));
				
				if (File.Exists(file))
				{
					Util.Always_Log(String.Format("The source file does exist: {0}", file));
				}
				
				fio.returnStatus = RETURN_STATUS_FAILURE_GENERAL; //That's basically what a file not existing means, and it makes it handleable in the callback
				callback(); //We still want to have our callback called, we just have to make sure we are setup first
				// Returns before dllExecuting is set, so this failure leaves the interface free
				// for the next request; the callback has already run synchronously on the caller's
				// thread.
				return;
			}
			
			dllCallback = callback;
			ThreadController.GenericCallback cb = TranscodeAndAnalyze_CallBack; 
			ThreadController.GenericStart start = transcodeAndAnalyze_exec;
			dllExecuting = true;
        	dllContainer = ThreadController.RunOnThread(start, cb);
			
		}
		
	}
	
	private static void TranscodeAndAnalyze_CallBack()
	{
		if (fio.returnStatus != RETURN_STATUS_CANCEL) //The song was not canceled
		{
			dllCallback();
		}
	}

	/// <summary>
	/// Same pattern as fingerprint_exec, but here the native call also fills the ogg path and the
	/// four tag buffers logged below.
	/// </summary>
	private static void transcodeAndAnalyze_exec()
	{
		bool result = transcodeAndAnalyze(fio);
		
		Util.Always_Log("transcodeAndAnalyze return: " + result);
		Util.Always_Log("fingerprint filename: " + fio.fingerprintFile);
		Util.Always_Log("ogg filename: " + fio.oggFile);
		
		Util.Always_Log("fio.returnStatus: " + fio.returnStatus);
		Util.Always_Log("fio.progressStatus: " + fio.progressStatus);
		
		Util.Always_Log("fio.artist_tag: " + fio.artist_tag);
		Util.Always_Log("fio.title_tag: " + fio.title_tag);
		Util.Always_Log("fio.album_tag: " + fio.album_tag);
		Util.Always_Log("fio.genre_tag: " + fio.genre_tag);
		
		dllExecuting = false;
	}
}
