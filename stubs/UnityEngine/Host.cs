// Stand-in engine's host API (not part of Unity): the player program and the tests drive the stand-in loop
// through it: scene builders, frames, keys, clicks, the mouse wheel, typing, and what the last repaint and the scene show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Host
	{
		const float FrameTime = 1f / 30f;
		static readonly List<KeyValuePair<KeyCode, bool>> keyOps = new List<KeyValuePair<KeyCode, bool>>();
		static string resourcesRoot;
		static DateTime lastFrame = DateTime.MinValue;

		public static void RegisterScene(string name, Action build) { World.scenes[name] = build; if (!World.sceneNames.Contains(name)) World.sceneNames.Add(name); }
		public static void Start(string firstScene) { if (World.RequestLevel(firstScene, null)) { World.pendingLevel = null; World.LoadNow(firstScene); } }
		public static bool QuitRequested { get { return World.quitRequested; } }
		// Frames follow real time (the player); otherwise RunFrames steps 1/30 s per frame as fast as it can.
		public static bool RealTime;
		public static string ResourcesRoot
		{
			get { return resourcesRoot ?? Path.Combine(Application.dataPath, "Resources"); }
			set { resourcesRoot = value; }
		}

		static void OneFrame()
		{
			float dt = FrameTime;
			if (RealTime)
			{
				DateTime now = DateTime.UtcNow;
				if (lastFrame != DateTime.MinValue)
				{
					double wait = FrameTime - (now - lastFrame).TotalSeconds;
					if (wait > 0) { System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait)); now = DateTime.UtcNow; }
					dt = (float)Math.Min((now - lastFrame).TotalSeconds, 1f / 3f);
				}
				lastFrame = now;
			}
			World.Frame(dt);
		}
		public static void RunFor(float seconds)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			bool real = RealTime; RealTime = true;
			try { do OneFrame(); while (DateTime.UtcNow < end && !World.quitDone); }
			finally { RealTime = real; }
		}
		public static void RunFrames(int n) { for (int i = 0; i < n && !World.quitDone; i++) OneFrame(); }

		static char Char(KeyCode k)
		{
			if (k >= KeyCode.A && k <= KeyCode.Z) return (char)('a' + (k - KeyCode.A));
			if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) return (char)('0' + (k - KeyCode.Alpha0));
			if (k == KeyCode.Space) return ' ';
			if (k == KeyCode.Return || k == KeyCode.KeypadEnter) return '\n';
			return (int)k >= 32 && (int)k < 127 ? (char)(int)k : '\0';
		}
		static void Queue(Event e) { e.screenMouse = Input.mouse; lock (World.events) World.events.Add(e); }
		public static void KeyDown(KeyCode k) { lock (keyOps) keyOps.Add(new KeyValuePair<KeyCode, bool>(k, true)); Queue(new Event { type = EventType.KeyDown, keyCode = k, character = Char(k) }); }
		public static void KeyUp(KeyCode k) { lock (keyOps) keyOps.Add(new KeyValuePair<KeyCode, bool>(k, false)); Queue(new Event { type = EventType.KeyUp, keyCode = k }); }
		public static void Press(KeyCode k) { KeyDown(k); RunFrames(1); KeyUp(k); }
		internal static void ApplyInput()
		{
			Input.down.Clear(); Input.up.Clear();
			lock (keyOps)
			{
				foreach (var op in keyOps)
					if (op.Value) { if (Input.held.Add(op.Key)) Input.down.Add(op.Key); }
					else if (Input.held.Remove(op.Key)) Input.up.Add(op.Key);
				keyOps.Clear();
			}
		}

		// Clicks the first control of the last repaint drawn with that text (enabled buttons and toggles first), else with that image.
		public static bool Click(string text)
		{
			GUIRecord r = World.lastRepaint.Where(c => c.text == text).Concat(World.lastRepaint.Where(c => c.image == text))
				.OrderBy(c => c.text == text ? 0 : 2).ThenBy(c => c.kind == "Button" || c.kind == "Toggle" || c.kind == "TextField" ? 0 : 1).ThenBy(c => c.enabled ? 0 : 1).FirstOrDefault();
			if (r == null) return false;
			ClickAt(r.rect.center.x, r.rect.center.y);
			return true;
		}
		public static void ClickAt(float x, float y)
		{
			Input.mouse = new Vector2(x, y);
			lock (keyOps) keyOps.Add(new KeyValuePair<KeyCode, bool>(KeyCode.Mouse0, true));
			Queue(new Event { type = EventType.MouseDown, clickCount = 1 });
			RunFrames(1);
			lock (keyOps) keyOps.Add(new KeyValuePair<KeyCode, bool>(KeyCode.Mouse0, false));
			Queue(new Event { type = EventType.MouseUp, clickCount = 1 });
			RunFrames(1);
		}
		// N notches of the mouse wheel at a screen point (positive scrolls down), 3 lines a notch as the engine reports.
		public static void Wheel(float x, float y, int notches)
		{
			Input.mouse = new Vector2(x, y);
			Queue(new Event { type = EventType.ScrollWheel, delta = new Vector2(0, 3f * notches) });
			RunFrames(1);
		}
		public static void Type(string text)
		{
			foreach (char c in text) Queue(new Event { type = EventType.KeyDown, character = c, keyCode = c >= 'a' && c <= 'z' ? KeyCode.A + (c - 'a') : c >= 'A' && c <= 'Z' ? KeyCode.A + (c - 'A') : (KeyCode)(c < 128 ? c : 0) });
			RunFrames(1);
		}
		public static List<string> Show() { return World.lastRepaint.Select(r => r.ToString()).ToList(); }
		public static List<string> SceneList()
		{
			return World.objects.Where(g => !g.destroyed && g.activeSelf && g.components.OfType<Renderer>().Any(r => r.enabled && !r.destroyed))
				.Select(g => g.name + " " + g.transform.position).ToList();
		}
		// For in-process tests: drops every object (kept ones too) and starts the clock, input and quit state afresh.
		public static void Reset()
		{
			foreach (GameObject g in World.objects.ToArray()) if (g.transform.parentT == null) World.DestroyNow(g);
			World.Clear();
			lock (keyOps) keyOps.Clear();
			Input.held.Clear(); Input.down.Clear(); Input.up.Clear();
			Time.time = Time.deltaTime = 0; Time.frameCount = 0; Time.timeScale = 1f;
			GUIUtility.hotControl = GUIUtility.keyboardControl = 0;
			PlayerPrefs.Reload();
		}
		public static GameObject Prefab(string name)
		{
			World.makingPrefab = true;
			try { return new GameObject(name); }
			finally { World.makingPrefab = false; }
		}

		// An audio clip with the file's real length: Ogg Vorbis (last page's granule position / sample rate) or WAV (data size / block size).
		internal static AudioClip Clip(string name, byte[] b, string ext)
		{
			AudioClip c = new AudioClip { name = name };
			if (b.Length > 58 && Encoding.ASCII.GetString(b, 0, 4) == "OggS")
			{
				int seg = b[26], p = 27 + seg;
				if (b[p] == 1 && Encoding.ASCII.GetString(b, p + 1, 6) == "vorbis")
				{
					c.chans = b[p + 11]; c.freq = BitConverter.ToInt32(b, p + 12);
					for (int i = b.Length - 27; i >= 0; i--)
						if (b[i] == 'O' && b[i + 1] == 'g' && b[i + 2] == 'g' && b[i + 3] == 'S') { c.seconds = BitConverter.ToInt64(b, i + 6) / (float)c.freq; break; }
					return c;
				}
			}
			if (b.Length > 44 && Encoding.ASCII.GetString(b, 0, 4) == "RIFF" && Encoding.ASCII.GetString(b, 8, 4) == "WAVE")
			{
				int block = 0;
				for (int i = 12; i + 8 <= b.Length;)
				{
					string id = Encoding.ASCII.GetString(b, i, 4); int size = BitConverter.ToInt32(b, i + 4);
					if (id == "fmt ") { c.chans = BitConverter.ToInt16(b, i + 10); c.freq = BitConverter.ToInt32(b, i + 12); block = BitConverter.ToInt16(b, i + 20); }
					else if (id == "data" && block > 0) { c.seconds = Math.Min(size, b.Length - i - 8) / (float)block / c.freq; return c; }
					i += 8 + size + (size & 1);
				}
			}
			Debug.LogError("Audio file '" + name + ext + "' could not be read (only Ogg Vorbis and WAV are)");
			return null;
		}
	}
}
