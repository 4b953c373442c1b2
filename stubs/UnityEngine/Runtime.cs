// Stand-in for Unity's runtime services (UnityEngine is absent): time, application and scene loading, screen,
// keyboard and mouse input from the host, PlayerPrefs kept in a file, logging, Resources and WWW read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36,
		Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62,
		Question = 63, At = 64, LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadPeriod = 266, KeypadDivide = 267,
		KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272, UpArrow = 273, DownArrow = 274, RightArrow = 275,
		LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		RightApple = 309, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}

	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

	public static partial class Time
	{
		public static float time, deltaTime, timeScale = 1f, fixedDeltaTime = 0.02f;
		public static int frameCount;
	}

	public sealed partial class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
		/// <summary>
		/// Progress is only ever 0 or 1 here, and it flips when World.Frame finishes the load;
		/// Unity reports values in between during an asynchronous load.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		/// <summary>
		/// Nothing in this stub reads this flag, so setting it false does not hold the load back;
		/// in Unity such a load stops at 0.9 progress and the scene is not activated.
		/// </summary>
		public bool allowSceneActivation = true;
	}

	public static partial class Application
	{
		public static string loadedLevelName { get; internal set; }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static int targetFrameRate = -1;
		/// <summary>
		/// Gives the folder holding this assembly, unlike Unity, where the player gives its own
		/// data folder.
		/// </summary>
		public static string dataPath { get { return Path.GetDirectoryName(new Uri(typeof(Application).Assembly.CodeBase).LocalPath); } }
		public static void LoadLevel(string name) { World.RequestLevel(name, null); }
		public static AsyncOperation LoadLevelAsync(string name) { AsyncOperation op = new AsyncOperation(); return World.RequestLevel(name, op) ? op : null; }
		public static void Quit() { World.quitRequested = true; }
		/// <summary>
		/// Only logs the URL; Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
	}

	public static partial class Screen
	{
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		public static bool fullScreen, showCursor = true;
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static partial class QualitySettings
	{
		public static QualityLevel currentLevel = QualityLevel.Good;
	}

	public static partial class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static Vector2 mouse;
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(Key(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Key(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Key(name)); }
		public static bool anyKeyDown { get { return down.Count > 0; } }

		// Unity's key names ("a", "space", "return", "up", "left shift", "[1]" ...) or KeyCode names.
		internal static KeyCode Key(string name)
		{
			string n = name.Trim().ToLowerInvariant();
			switch (n)
			{
				case "up": return KeyCode.UpArrow; case "down": return KeyCode.DownArrow; case "left": return KeyCode.LeftArrow; case "right": return KeyCode.RightArrow;
				case "enter": return KeyCode.KeypadEnter; case "[+]": return KeyCode.KeypadPlus; case "[-]": return KeyCode.KeypadMinus;
				case "left ctrl": return KeyCode.LeftControl; case "right ctrl": return KeyCode.RightControl; case "left cmd": return KeyCode.LeftApple; case "right cmd": return KeyCode.RightApple;
				case "page up": return KeyCode.PageUp; case "page down": return KeyCode.PageDown;
				case "'": return KeyCode.Quote; case ",": return KeyCode.Comma; case ".": return KeyCode.Period; case "/": return KeyCode.Slash; case ";": return KeyCode.Semicolon;
				case "-": return KeyCode.Minus; case "=": return KeyCode.Equals; case "[": return KeyCode.LeftBracket; case "]": return KeyCode.RightBracket; case "\\": return KeyCode.Backslash; case "`": return KeyCode.BackQuote;
			}
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
			if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
			n = n.Replace(" ", "");
			foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) if (k.ToString().ToLowerInvariant() == n) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}

	public static partial class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";
		static Dictionary<string, object> prefs;
		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(FileName))
					foreach (string line in File.ReadAllLines(FileName, Encoding.UTF8))
					{
						string[] p = line.Split(new[] { '\t' }, 3);
						if (p.Length < 3) continue;
						string key = Unescape(p[1]), v = Unescape(p[2]);
						prefs[key] = p[0] == "i" ? (object)int.Parse(v) : p[0] == "f" ? (object)float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : v;
					}
				return prefs;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i]; b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}
		static T Get<T>(string key, T def) { lock (FileName) { object v; return Prefs.TryGetValue(key, out v) && v is T ? (T)v : def; } }
		/// <summary>
		/// Every set rewrites the whole file at once; Unity keeps changes in memory until Save is
		/// called or the application quits.
		/// </summary>
		static void Set(string key, object v) { lock (FileName) { Prefs[key] = v; Save(); } }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		internal static void Reload() { lock (FileName) { prefs = null; prefs = Prefs; } }
		public static void Save()
		{
			lock (FileName)
				File.WriteAllLines(FileName, Prefs.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Escape(p.Key) + "\t"
					+ Escape(p.Value is float ? ((float)p.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : p.Value.ToString())).ToArray());
		}
	}

	public static partial class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		internal static void Line(string s) { lock (Console.Out) { Console.Out.WriteLine(s); Console.Out.Flush(); } }
		public static void Log(object message) { Line(message == null ? "Null" : message.ToString()); }
		/// <summary>
		/// The context object is ignored here; Unity uses it to link the message to that object in
		/// the Editor.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Line("Warning: " + message); }
		public static void LogError(object message) { Line("Error: " + message); }
		public static void LogException(Exception e)
		{
			while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Line("Exception: " + e);
		}
	}

	public static partial class Resources
	{
		static readonly string[] textExt = { ".txt", ".xml", ".bytes", ".json", ".csv", ".html", ".htm", ".yaml" };
		static readonly string[] audioExt = { ".ogg", ".wav" };
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		/// <summary>
		/// Only files with the text or audio extensions listed above become assets here; Unity also
		/// loads textures, prefabs and other asset types, which give null in this stub.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			string full = Path.Combine(Host.ResourcesRoot, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
			{
				if (Path.GetFileNameWithoutExtension(f) != stem) continue;
				Object o = Asset.FromFile(f, File.ReadAllBytes(f));
				if (o != null && systemTypeInstance.IsInstanceOfType(o)) return o;
			}
			return null;
		}

		internal static class Asset
		{
			internal static Object FromFile(string file, byte[] bytes)
			{
				string ext = Path.GetExtension(file).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(file);
				if (textExt.Contains(ext)) return new TextAsset { name = name, content = Text(bytes), data = bytes };
				if (audioExt.Contains(ext)) return Host.Clip(name, bytes, ext);
				return null;
			}
			internal static string Text(byte[] b)
			{
				return b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? Encoding.UTF8.GetString(b, 3, b.Length - 3) : Encoding.UTF8.GetString(b);
			}
		}
	}

	// file:// URLs are read from disk at once; other URLs are fetched on a worker thread.
	public sealed partial class WWW : IDisposable
	{
		byte[] body;
		volatile bool done;
		string err;
		public string url { get; private set; }
		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = Uri.UnescapeDataString(url.Substring(7));
				try { body = File.ReadAllBytes(path); } catch (Exception e) { err = "Couldn't open file " + path + ": " + e.Message; body = new byte[0]; }
				done = true;
				return;
			}
			new System.Threading.Thread(() =>
			{
				try
				{
					using (System.Net.WebClient c = new System.Net.WebClient())
					{
						if (headers != null) foreach (var h in headers) c.Headers[h.Key] = h.Value;
						body = postData == null ? c.DownloadData(url) : c.UploadData(url, postData);
					}
				}
				catch (Exception e) { err = e.Message; body = new byte[0]; }
				done = true;
			}) { IsBackground = true }.Start();
		}
		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done ? body : new byte[0]; } }
		public string text { get { return done ? Resources.Asset.Text(body) : ""; } }
		public string data { get { return text; } }
		public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
		/// <summary>
		/// threeD and stream are ignored here; Unity uses them for the clip's 3D mode and for
		/// streaming.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD, bool stream) { return done && err == null ? Host.Clip(Path.GetFileNameWithoutExtension(url), body, Path.GetExtension(url).ToLowerInvariant()) : null; }
		/// <summary>
		/// Does nothing here, so a fetch already running on its worker thread goes on; Unity's
		/// Dispose aborts a download in progress.
		/// </summary>
		public void Dispose() { }
	}
}
