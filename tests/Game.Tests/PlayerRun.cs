using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// Runs the player (mono player.exe) as a new user would: its own HOME, the working folder <home>/work, commands
// on stdin. Passing the same home again is a restart of the same user on the same machine.
public static class PlayerRun
{
	public class Result
	{
		public string Output;
		public int ExitCode;
		public bool TimedOut;
		public string WorkDir;
		public override string ToString() { return Output; }
	}

	// In-process: the engine is reset, the test's builder makes the scene, then the given number of frames run.
	public static void Scene(Action build, int frames)
	{
		Host.Reset();
		Host.RegisterScene("InProcess", build);
		Host.Start("InProcess");
		Host.RunFrames(frames);
	}

	public static string RepoRoot
	{
		get
		{
			string dir = Path.GetDirectoryName(new Uri(typeof(PlayerRun).Assembly.CodeBase).LocalPath);
			while (dir != null && !File.Exists(Path.Combine(dir, "Game.slnx"))) dir = Path.GetDirectoryName(dir);
			if (dir == null) throw new InvalidOperationException("Game.slnx not found above " + typeof(PlayerRun).Assembly.CodeBase);
			return dir;
		}
	}

	public static string PlayerExe { get { return Path.Combine(RepoRoot, "player", "bin", "Debug", "player.exe"); } }

	public static string NewHome()
	{
		string home = Path.Combine(Path.GetTempPath(), "player-home-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(home);
		return home;
	}

	public static Result Start(string home, params string[] commands) { return Run(home, null, 0, 120, commands); }

	// env: extra variables (PLATFORM_USER_ID, PLATFORM_USER_NAME, PLATFORM_DATA_DIR ...); proxyPort: the server stand-in's port.
	public static Result Run(string home, IDictionary<string, string> env, int proxyPort, int timeoutSeconds, params string[] commands)
	{
		string work = Path.Combine(home, "work");
		Directory.CreateDirectory(work);
		ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + PlayerExe + "\"")
		{
			WorkingDirectory = work, UseShellExecute = false, RedirectStandardInput = true,
			RedirectStandardOutput = true, RedirectStandardError = true,
			StandardOutputEncoding = Encoding.UTF8, StandardErrorEncoding = Encoding.UTF8
		};
		psi.EnvironmentVariables["HOME"] = home;
		psi.EnvironmentVariables["LD_LIBRARY_PATH"] = Path.Combine(RepoRoot, "stubs", "native");
		foreach (string v in new[] { "http_proxy", "HTTP_PROXY", "https_proxy", "HTTPS_PROXY", "PLATFORM_USER_ID", "PLATFORM_USER_NAME", "PLATFORM_DATA_DIR" })
			psi.EnvironmentVariables.Remove(v);
		if (proxyPort > 0) psi.EnvironmentVariables["http_proxy"] = "http://127.0.0.1:" + proxyPort;
		if (env != null) foreach (var e in env) psi.EnvironmentVariables[e.Key] = e.Value;

		StringBuilder output = new StringBuilder();
		using (Process p = new Process { StartInfo = psi })
		{
			DataReceivedEventHandler add = (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
			p.OutputDataReceived += add;
			p.ErrorDataReceived += add;
			p.Start();
			p.BeginOutputReadLine();
			p.BeginErrorReadLine();
			try
			{
				foreach (string c in commands) p.StandardInput.WriteLine(c);
				p.StandardInput.Close();
			}
			catch (IOException) { }
			bool exited = p.WaitForExit(timeoutSeconds * 1000);
			if (!exited) { try { p.Kill(); } catch (InvalidOperationException) { } p.WaitForExit(5000); }
			else p.WaitForExit();
			lock (output) return new Result { Output = output.ToString(), ExitCode = exited ? p.ExitCode : -1, TimedOut = !exited, WorkDir = work };
		}
	}

	// The output from the command up to the next one (or the end).
	public static string Between(string output, string command, string next)
	{
		int at = output.IndexOf("> " + command, StringComparison.Ordinal);
		Assert.True(at >= 0, "no " + command + " in:\n" + output);
		int end = next == null ? -1 : output.IndexOf("> " + next, at + 2, StringComparison.Ordinal);
		return end < 0 ? output.Substring(at) : output.Substring(at, end - at);
	}
}
