using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

// Test data made at test time: songs made with sox, featured zips from the analysis stand-in's output, and the
// server stand-in on a free loopback port.
public static class TestSongs
{
	// A song of the given length at path (sox picks the format from the extension); tags as "TITLE=..." pairs.
	public static string Make(string path, int seconds, params string[] tags) { return Make(path, seconds + " square 220 tremolo 2 95", tags); }

	// The same with sox's synth arguments: length and sound ("46 sine 220", a steady tone, has a single note).
	public static string Make(string path, string synth, params string[] tags)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		StringBuilder args = new StringBuilder("-n -r 22050 -c 1");
		foreach (string tag in tags) args.Append(" --add-comment \"" + tag + "\"");
		args.Append(" \"" + path + "\" synth " + synth);
		using (Process p = Process.Start(new ProcessStartInfo("sox", args.ToString()) { UseShellExecute = false, RedirectStandardError = true }))
		{
			string error = p.StandardError.ReadToEnd();
			p.WaitForExit();
			Assert.True(p.ExitCode == 0, "sox: " + error);
		}
		return path;
	}

	[DllImport("libmastercontroller.so", CharSet = CharSet.Unicode)]
	static extern int transcodeAndAnalyze([In, Out] AnalysisInterface.FILEIO fio);

	// Analyses the song with the analysis stand-in and zips what it writes as a featured song: <dir>/<guid>.zip.
	public static string FeaturedZip(string song, string dir, string guid)
	{
		string work = Path.Combine(Path.GetTempPath(), "analysed-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(work);
		AnalysisInterface.FILEIO fio = new AnalysisInterface.FILEIO { inputFilename = song, targetDirectory = work + "/", pathToTools = "" };
		transcodeAndAnalyze(fio);
		Assert.Equal(0u, fio.returnStatus);
		List<string> files = new List<string>(Directory.GetFiles(Path.Combine(work, "song"))) { Path.Combine(work, "song.ogg"), Path.Combine(work, "song.fp") };
		string zip = Zip(Path.Combine(dir, guid + ".zip"), files.ToArray());
		Directory.Delete(work, true);
		return zip;
	}

	// A zip holding the files at its root.
	public static string Zip(string path, params string[] files)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using (ZipOutputStream zip = new ZipOutputStream(File.Create(path)))
			foreach (string file in files)
			{
				zip.PutNextEntry(new ZipEntry(Path.GetFileName(file)));
				byte[] data = File.ReadAllBytes(file);
				zip.Write(data, 0, data.Length);
			}
		return path;
	}

	// The server stand-in (stubs/server) with the zips of featuredDir, keeping its data in state when given; Log holds its request lines.
	public sealed class Server : IDisposable
	{
		readonly Process process;
		readonly StringBuilder log = new StringBuilder();
		public readonly int Port;

		public Server(string featuredDir, string state = null)
		{
			Directory.CreateDirectory(featuredDir);
			string exe = Path.Combine(PlayerRun.RepoRoot, "stubs", "server", "bin", "Debug", "server.exe");
			process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --port 0 --featured \"" + featuredDir + "\"" + (state == null ? "" : " --state \"" + state + "\""))
				{ UseShellExecute = false, RedirectStandardOutput = true });
			string first = process.StandardOutput.ReadLine();
			Assert.True(first != null && first.StartsWith("listening on 127.0.0.1:"), "server: " + first);
			Port = int.Parse(first.Substring(first.LastIndexOf(':') + 1));
			new System.Threading.Thread(() => { string line; while ((line = process.StandardOutput.ReadLine()) != null) lock (log) log.AppendLine(line); }) { IsBackground = true }.Start();
		}

		public string Log { get { lock (log) return log.ToString(); } }

		public void Dispose()
		{
			try { process.Kill(); } catch (InvalidOperationException) { }
			process.WaitForExit(5000);
		}
	}

	// One query's rows on the user's game database, columns joined with '|'; values bind to @0, @1 ... in the SQL.
	public static string[] Query(string home, string sql, params object[] values)
	{
		string data = Path.Combine(home, ".platform-stand-in", "1001", "Data_l", "data");
		List<string> rows = new List<string>();
		using (var connection = new System.Data.SQLite.SQLiteConnection("URI=\"file:" + data + "\""))
		{
			connection.Open();
			using (var command = new System.Data.SQLite.SQLiteCommand(sql, connection))
			{
				for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@" + i, values[i]);
				using (var reader = command.ExecuteReader())
					while (reader.Read())
					{
						string[] row = new string[reader.FieldCount];
						for (int i = 0; i < row.Length; i++) row[i] = reader[i].ToString();
						rows.Add(string.Join("|", row));
					}
			}
		}
		return rows.ToArray();
	}

	// What each `show` (or other) command of a player's run printed, in order.
	public static string[] Shows(string output, string command = "show")
	{
		string[] parts = ("\n" + output).Split(new[] { "\n> " + command + "\n" }, StringSplitOptions.None);
		return parts.Skip(1).Select(p => p.IndexOf("\n> ", StringComparison.Ordinal) < 0 ? p : p.Substring(0, p.IndexOf("\n> ", StringComparison.Ordinal))).ToArray();
	}
}
