// The host program: registers a builder for each scene of ConstValue, loads the first scene and runs the
// stand-in engine's loop, taking commands typed on stdin (wait, key, down, up, click, wheel, type, show, scene, quit).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds every registered scene through reflection and starts at the RZ splash level. It then
/// replays commands from stdin. A reader thread feeds a queue while the main loop keeps advancing
/// frames. Every command runs on the main thread between frames.
/// </summary>
public static class Program
{
	/// <summary>
	/// Each pair maps a level-name constant to the name of a static class in this assembly whose
	/// public parameterless static Build method creates that scene's objects.
	/// </summary>
	static readonly string[][] Scenes = {
		new[] { ConstValue.RZ_SPLASH_LEVEL, "Scene_RZ_Splash" }, new[] { ConstValue.EULA, "Scene_Eula" },
		new[] { ConstValue.SONIC_SPLASH, "Scene_SonicSplash" }, new[] { ConstValue.MENU_LEVEL, "Scene_MainMenu" },
		new[] { ConstValue.TRANSIT_LEVEL, "Scene_Transit" }, new[] { ConstValue.GAME_LEVEL, "Scene_GameLevel" } };

	public static int Main(string[] args)
	{
		Host.RealTime = true;
		foreach (string[] s in Scenes)
		{
			// A class name not found in the assembly gives null, and that scene is simply not
			// registered.
			Type t = typeof(Program).Assembly.GetType(s[1]);
			// Build must be public, static, void and parameterless to bind to Action.
			if (t != null) Host.RegisterScene(s[0], (Action)Delegate.CreateDelegate(typeof(Action), t.GetMethod("Build")));
		}
		Host.Start(ConstValue.RZ_SPLASH_LEVEL);
		Host.RunFor(0.5f);
		// Commands are read beside the loop, which keeps running frames between them as the engine does.
		var lines = new System.Collections.Concurrent.BlockingCollection<string>();
		// ReadLine blocks on this thread, not the loop. At end of input CompleteAdding lets
		// IsCompleted turn true once the queue is drained. As a background thread it does not keep
		// the process alive.
		new System.Threading.Thread(() => { string l; while ((l = Console.In.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
		string line;
		while (!Host.QuitRequested && !lines.IsCompleted)
		{
			// With no command waiting, one frame runs per pass, so the game keeps moving while
			// input is idle.
			if (!lines.TryTake(out line)) { Host.RunFrames(1); continue; }
			line = line.Trim();
			if (line.Length == 0) continue;
			Debug.Log("> " + line);
			// Bad arguments, such as "wait abc" throwing FormatException or "wheel 1 2" indexing
			// past the array, are logged and the loop goes on.
			try { Run(line); }
			catch (Exception e) { Debug.Log("Command failed: " + e.Message); }
		}
		// When input ends without a quit, the same Quit plus one frame as the "quit" command is
		// run.
		if (!Host.QuitRequested) { Application.Quit(); Host.RunFrames(1); }
		Console.Out.Flush();
		Environment.Exit(0);
		return 0;
	}

	static void Run(string line)
	{
		// The line splits only at the first space: "click QUICK PLAY" gives verb "click" and
		// argument "QUICK PLAY".
		string[] p = line.Split(new[] { ' ' }, 2);
		string arg = p.Length > 1 ? p[1].Trim() : "";
		float x, y;
		switch (p[0])
		{
			case "wait": Host.RunFor(float.Parse(arg, CultureInfo.InvariantCulture)); break;
			// Each key action is followed by one frame so the game sees the change before the next
			// command.
			case "key": Host.Press(Key(arg)); Host.RunFrames(1); break;
			case "down": Host.KeyDown(Key(arg)); Host.RunFrames(1); break;
			case "up": Host.KeyUp(Key(arg)); Host.RunFrames(1); break;
			case "click":
				string[] xy = arg.Split(' ');
				// Exactly two numbers click at a position ("click 100 200"); anything else is
				// matched as control text.
				if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) Host.ClickAt(x, y);
				else if (!Host.Click(arg)) Debug.Log("No control drawn with the text \"" + arg + "\"");
				break;
			case "wheel":
				string[] w = arg.Split(' ');
				Host.Wheel(float.Parse(w[0], CultureInfo.InvariantCulture), float.Parse(w[1], CultureInfo.InvariantCulture), int.Parse(w[2], CultureInfo.InvariantCulture));
				break;
			case "type": Host.Type(arg); break;
			case "show": foreach (string s in Host.Show()) Debug.Log(s); break;
			case "scene": Debug.Log("Level: " + Application.loadedLevelName); foreach (string s in Host.SceneList()) Debug.Log(s); break;
			case "quit": Application.Quit(); Host.RunFrames(1); break;
			default: Debug.Log("Unknown command: " + p[0] + " (wait S, key K, down K, up K, click TEXT, click X Y, wheel X Y N, type TEXT, show, scene, quit)"); break;
		}
	}

	static KeyCode Key(string name)
	{
		KeyCode k;
		// Enum.TryParse also accepts numeric strings, so IsDefined rejects numbers that name no
		// KeyCode. Names are matched case-insensitively.
		if (Enum.TryParse(name, true, out k) && Enum.IsDefined(typeof(KeyCode), k)) return k;
		// Names that are not KeyCode members fall through to Input's non-public static
		// Key(string), called by reflection.
		return (KeyCode)typeof(Input).GetMethod("Key", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, new object[] { name });
	}
}
