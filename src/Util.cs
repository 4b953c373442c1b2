/*
 * Provides static logging helpers. Debug_Log writes only in debug builds and Always_Log always
 * writes. Assert and Exception_Log use a framed "loud" message that also appears only in debug
 * builds. Exception_Log can post the text as multipart form data from a delegate handed to
 * ThreadController. If the post fails, it falls back to the loud local log.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;

public static class Util
{
	public static void Debug_Log(string str)
	{
		if (UnityEngine.Debug.isDebugBuild)			
		{
			UnityEngine.Debug.Log(str);
		}
	}

	public static void Debug_Log(string str, UnityEngine.Object context)
	{
		if (UnityEngine.Debug.isDebugBuild)
		{
			UnityEngine.Debug.Log(str, context);
		}
	}

	public static void Always_Log(string str)
	{
		UnityEngine.Debug.Log(str);
	}

	public static void Always_Log(string str, UnityEngine.Object context)
	{
		UnityEngine.Debug.Log(str, context);
	}
	
	private static void Debug_LoudLog(string message)
	{
		// The message is framed above and below by a line of 50 '&' characters. In a release build
		// nothing is written, so failed asserts are silent there.
		string marks = new string('&', 50) + "\n";
		if (UnityEngine.Debug.isDebugBuild)
		{
			UnityEngine.Debug.Log(marks + message + "\n" + marks);
		}
	}

	public static void Assert(bool shouldBeTrue, string assertionMessage)
	{
		if (!shouldBeTrue)
		{
			string message = "ASSERTION FALSE:\n" + assertionMessage;
			Debug_LoudLog(message);
		}
	}

	public static void Exception_Log(Exception exception)
	{
		// By default the exception text is posted only when the menu environment is DEVELOPMENT.
		bool logToServer = MenuEnvironment.CurrentEnvironment == MenuEnvironment.ENVIRONMENT.DEVELOPMENT;
		Exception_Log(exception, logToServer);
	}

	public static void Exception_Log(Exception exception, bool logToServer)
	{
		string log = "EXCEPTION: " + exception.GetType().Name + "\n" + exception.Message + "\n" + exception.StackTrace;
		Debug_LoudLog(log);

		if (logToServer)
		{
			// The formatted log text is passed as the delegate's single argument in an object
			// array.
			SendExceptionDelegate backgroundTask = SendException;
			ThreadController.RunOnThread(
                backgroundTask, 
                null, 
                new object[] { log });
		}
	}

	delegate void SendExceptionDelegate(string exceptionContents);

	private const string LOG_URL = "http://exception-log.example/rzone_logger/log.php";
	private const string USER_AGENT = "Exception Logger";


	static void SendException(string exceptionContents)
	{
		try
		{
			byte[] multipartFormData;

			string[] keys = new string[] { "exception" };
			object[] objs = new object[] { exceptionContents };

			// The same boundary must appear in the Content-Type header and in the body the builder
			// produces, or the server cannot split the parts.
			string boundary = MultipartFormDataBuilder.RandomBoundary( 10, true );
			string contentType = string.Format(@"multipart/form-data; boundary={0}", boundary);
			multipartFormData = MultipartFormDataBuilder.GetMultipartFormData(keys, objs, boundary);

			HttpWebRequest request = WebRequest.Create(LOG_URL) as HttpWebRequest;
			// The as-cast yields null for a request that is not HTTP; the exception is then
			// dropped without posting.
			if (request == null)
			{
				return;
			}

			request.Method = "POST";
			request.CookieContainer = new CookieContainer();
			request.UserAgent = USER_AGENT;
			// ContentLength is set to the exact byte count of the body before the request stream
			// is opened.
			request.ContentLength = multipartFormData.Length;
			request.ContentType = contentType;


			using (Stream requestStream = request.GetRequestStream())
			{
				try
				{
					requestStream.Write(multipartFormData, 0, multipartFormData.Length);
					requestStream.Close();
				}
				finally
				{
				}
			}
			// The post completes only once its response is asked for; closing it frees the connection.
			request.GetResponse().Close();
		}
		catch
		{
			// Any failure while building or sending ends here, so no exception escapes the posting
			// code, and the text still reaches the local log in debug builds.
			Debug_LoudLog(exceptionContents);
		}
	}

}
