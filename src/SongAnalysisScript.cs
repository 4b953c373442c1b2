/*
 * Drives a native analysis library from a Unity component. Start must run first: it initialises
 * the native side, logs a CRC for the stored file path and builds the single shared FILEIO record
 * with the tools path. The fingerprint and transcodeAndAnalyze wrappers write the input fields of
 * that record and store the callback. They then run the matching native call on one worker thread.
 * The worker logs the values the native code wrote back, clears the busy flag and calls the
 * callback unless the call was cancelled. The test buttons in OnGUI call AnalysisInterface's
 * static methods rather than these wrappers.
 */
using System.Runtime.InteropServices;
using System.Security;
using System.IO;
using System.Threading;
using UnityEngine;

public class SongAnalysisScript : MonoBehaviour 
{
	// from analysisStatus
	public const uint PROGRESS_STATUS_NONE					= 0;
	/// <summary>
	/// The progress values are distinct powers of two, so progressStatus can combine finished
	/// stages; for example 1 | 2 = 3 means transcoded to WAV and fingerprinted.
	/// </summary>
	public const uint PROGRESS_STATUS_TRANSCODED_WAV		= 1;
	public const uint PROGRESS_STATUS_FINGERPRINTED			= 2;
	public const uint PROGRESS_STATUS_TRANSCODED_OGG		= 4;
	public const uint PROGRESS_STATUS_SONG_ANALYZED			= 8;
	public const uint PROGRESS_STATUS_GAMEDATA_GENERATED	= 16;

	// from analysisExitStatus
	public const uint RETURN_STATUS_SUCCESS					= 0;
	private const string TOOLS_DIR							= @"\tools"; // need '/' on OSX

	/// <summary>
	/// The return values are plain codes, not flags; the worker methods compare returnStatus with
	/// RETURN_STATUS_CANCEL for equality.
	/// </summary>
	public const uint RETURN_STATUS_CANCEL					= 1;
	public const uint RETURN_STATUS_FAILURE_GENERAL			= 2;

	string file = @"D:\source\octagon\unity\POC2\brother.mp3";

	public delegate void songAnalysisCallbackType();
	
	[DllImport ("mastercontroller", CharSet = CharSet.Auto)] 
	extern static uint getCRC([MarshalAs(UnmanagedType.LPWStr)] string filename);

	/// <summary>
	/// [In, Out] makes the marshaller copy the fields the native code writes back into this same
	/// managed object after the call.
	/// </summary>
	[DllImport ("mastercontroller", CharSet = CharSet.Unicode)]
	extern static bool fingerprint([In, Out] FILEIO fio);

	[DllImport ("mastercontroller", CharSet = CharSet.Unicode)]
	extern static bool transcodeAndAnalyze([In, Out] FILEIO fio);

	[DllImport ("mastercontroller", CharSet = CharSet.Auto)] 
	extern static void init();

	[DllImport ("mastercontroller", CharSet = CharSet.Auto)]
	extern static void cancel();

	public FILEIO fio;

	/// <summary>
	/// Field order and types must match the native structure exactly. The ByValTStr fields are
	/// fixed inline buffers of 1028 characters that the native side fills.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public class FILEIO
	{
		// "IN" params
		public string inputFilename;
		public string targetDirectory;
		public string pathToTools;

		// "OUT" params
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=1028)]
		public string fingerprintFile;
		
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=1028)]
		public string oggFile;
		
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=1028)]
		public string gameData;
		
		// "OUT/IN/OUT" params (songs tag info)
		
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=1028)]
		public string artist_tag;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=1028)]
		public string title_tag;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=1028)]
		public string album_tag;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=1028)]
		public string genre_tag;

		
		/// <summary>
		/// Written by the native call: progressStatus combines the PROGRESS_STATUS flags and
		/// returnStatus holds one RETURN_STATUS code.
		/// </summary>
		public uint songDuration_milliseconds;
		public uint progressStatus;
		public uint returnStatus;
	};

	/// <summary>
	/// There is only one shared fio and one dllCallback, so this flag keeps a second task from
	/// overwriting them while a worker is still running.
	/// </summary>
	bool dllExecuting = false;
	Thread dllThread;
	songAnalysisCallbackType dllCallback;

	void Start () 
	{
		init();

		// get CRC - This will check that the client and mastercontroller are playing nice
		Debug.Log("getting CRC for: " + file);
		uint crc = getCRC(file);
		Debug.Log("CRC results: " + crc);		

		// test fingerprint
		Debug.Log("fingerprinting file" );
		fio = new FILEIO();

		string toolsPath = Directory.GetCurrentDirectory();
		Debug.Log ("current directory: " + toolsPath);

		fio.pathToTools = toolsPath + TOOLS_DIR;
	}

	void Update () 
	{
	}

	// ***** called from main thread

	void cancelDllTask()
	{
		// If no thread was started or the worker has already finished, nothing is cancelled and
		// the flag is left unchanged.
		if ( dllThread != null && dllThread.IsAlive )
		{
			Debug.Log("aborting");
			// cancel DLL, let it return control to the dllThread logic so that
			// it can properly exit
			cancel();
			// kill the dll thread
			dllThread.Abort();
			// just to be sure
			dllExecuting = false;
		}
	}

	/// <summary>
	/// This overload differs from the native fingerprint(FILEIO) only in its parameters. A request
	/// made while a task is running is dropped without notice, not queued.
	/// </summary>
	void fingerprint( string file, string targetDir, songAnalysisCallbackType callback )
	{
		if ( !dllExecuting )
		{
			// set params & save for async method
			fio.inputFilename = file;
			fio.targetDirectory = targetDir;
			dllCallback = callback;
			
			dllExecuting = true;
			dllThread = new Thread( fingerprint_exec );
			dllThread.Start();
		}
	}
	
	// this is called from the dllThread above
	void fingerprint_exec()
	{
		// This blocks the worker thread until the native call returns; only then are the output
		// fields of fio filled in.
		bool result = fingerprint( fio );
		Debug.Log( "fingerprint return: " + result + " fingerprint filename: " + fio.fingerprintFile );
		Debug.Log( "fio.returnStatus: " + fio.returnStatus );
		Debug.Log( "fio.progressStatus: " + fio.progressStatus );
		
		// The flag is cleared before the callback runs, so a callback that starts the next task is
		// not rejected by the guard.
		dllExecuting = false;

		// The callback runs on the worker thread, not on Unity's main thread, and a cancelled task
		// gets no callback.
		if ( fio.returnStatus != RETURN_STATUS_CANCEL )
		{
			dllCallback();
		}
	}

	/// <summary>
	/// Follows the same pattern as fingerprint, but the native call also fills oggFile, gameData
	/// and the tag fields.
	/// </summary>
	void transcodeAndAnalyze( string file, string targetDir, songAnalysisCallbackType callback )
	{
		if ( !dllExecuting )
		{
			// set params & save for async method
			fio.inputFilename = file;
			fio.targetDirectory = targetDir;
			dllCallback = callback;

			dllExecuting = true;
			dllThread = new Thread( transcodeAndAnalyze_exec );
			dllThread.Start();
		}
	}
	
	// this is called from the dllThread above
	void transcodeAndAnalyze_exec()
	{
		// The tag fields logged below come from the native call.
		bool result = transcodeAndAnalyze( fio );
		Debug.Log( "transcodeAndAnalyze return: " + result );
		Debug.Log( "fingerprint filename: " + fio.fingerprintFile );
		Debug.Log( "ogg filename: " + fio.oggFile );
		
		Debug.Log( "fio.returnStatus: " + fio.returnStatus );
		Debug.Log( "fio.progressStatus: " + fio.progressStatus );
		
		Debug.Log( "fio.artist_tag: " + fio.artist_tag );
		Debug.Log( "fio.title_tag: " + fio.title_tag );
		Debug.Log( "fio.album_tag: " + fio.album_tag );
		Debug.Log( "fio.genre_tag: " + fio.genre_tag );
		
		dllExecuting = false;
		if ( fio.returnStatus != RETURN_STATUS_CANCEL )
		{
			dllCallback();
		}
	}

	void OnGUI() 
	{
		// The buttons are stacked at y = 10, 120 and 230, with a 10-pixel gap under each
		// 100-pixel-tall button. This first button only prints a message.
		Rect fpButtonRect = new Rect( 10, 10, 150, 100 );
		if ( GUI.Button( fpButtonRect, "test dll - fingerprint" ) )
		{
			print("fingerprinting file");
		}
	
		Rect tcaButtonRect = new Rect( 10, 120, 250, 100 );
		if (GUI.Button(tcaButtonRect, "test dll - transcode and analyze"))
		{
			print("fingerprinting file" );
			// make async call to the analysis interface
			AnalysisInterface.TranscodeAndAnalyze( file, @"D:\source\octagon\", new AnalysisInterface.songAnalysisCallbackType( testCallback ) );
		}
		
		Rect cancelButtonRect = new Rect(10, 230, 150, 100);
		if (GUI.Button(cancelButtonRect, "cancel"))
		{
			AnalysisInterface.CancelDllTask();
		}
	}

	void testCallback()
	{
		Debug.Log("callback fired");
	}
}
