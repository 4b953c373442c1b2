/*
 * Tests the SQLite song store directly through DatabaseDriver and through Song models, whose All
 * and Delete answer by callback. Each test first calls FreshDatabase, which points the working
 * directory at a new empty temp folder and builds the schema there. Async results arrive only when
 * ControllerManager.Update is pumped, so tests call Update a bounded number of times. Count opens
 * its own connection to read the file the driver wrote.
 */
using System;
using System.Collections;
using System.Data.SQLite;
using System.IO;
using UnityEngine;
using Xunit;

// The local song database: DatabaseDriver over SQLite, Model.Save and Song.All through the controllers.
[Collection("game")]
public class DatabaseTests
{
	/// <summary>
	/// A GUID-named root gives every call a separate empty database. EnsureDatabase runs only after
	/// the file's folder exists.
	/// </summary>
	static DatabaseDriver FreshDatabase()
	{
		string root = Path.Combine(Path.GetTempPath(), "db-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(root);
		Directory.SetCurrentDirectory(root);
		// The game makes its data folders once per run; each test here starts a new root.
		Directory.CreateDirectory(Path.GetDirectoryName(DatabaseDriver.Singleton.DataBaseFilePath));
		DatabaseDriver.Singleton.EnsureDatabase();
		return DatabaseDriver.Singleton;
	}

	/// <summary>
	/// This uses a separate connection on the same file path, so counts show what was committed
	/// rather than driver state. ExecuteScalar's result is converted to long, and tests compare it
	/// with long literals.
	/// </summary>
	static long Count(string sql)
	{
		using (var connection = new SQLiteConnection("URI=\"file:" + DatabaseDriver.Singleton.DataBaseFilePath + "\""))
		{
			connection.Open();
			using (var command = connection.CreateCommand())
			{
				command.CommandText = sql;
				return Convert.ToInt64(command.ExecuteScalar());
			}
		}
	}

	[Fact]
	public void SavedSongComesBackFromAllThroughTheControllers()
	{
		FreshDatabase();
		if (ControllerManager.Singleton == null)
			new GameObject("GlobalObject").AddComponent<ControllerManager>();
		Song song = new Song();
		song["title"] = "Night Drive";
		song["artist"] = "The Testers";
		song["milliseconds"] = "61000";
		song.Save();
		ArrayList found = null;
		Song.All((success, result) => { Assert.True(success); found = (ArrayList)result; });
		// Song.All reports through its callback only while the controller manager is updated, so
		// up to ten updates are pumped until found is set.
		for (int i = 0; i < 10 && found == null; i++)
			ControllerManager.Singleton.Update();
		Assert.NotNull(found);
		Song back = (Song)Assert.Single(found);
		Assert.Equal(song.Id, back.Id);
		Assert.Equal("Night Drive", back["title"]);
		Assert.Equal("61000", back["milliseconds"]);
		Assert.True(File.Exists(DatabaseDriver.Singleton.DataBaseFilePath));
	}

	[Fact]
	public void MigrationsAreAppliedOnce()
	{
		DatabaseDriver driver = FreshDatabase();
		// One migrations row per defined migration. A second EnsureDatabase must add none and must
		// not create a second Song table.
		long applied = Count("SELECT COUNT(*) FROM migrations");
		Assert.Equal(Migrations.GetMigrations().Count, (int)applied);
		driver.EnsureDatabase();
		Assert.Equal(applied, Count("SELECT COUNT(*) FROM migrations"));
		Assert.Equal(1L, Count("SELECT COUNT(*) FROM sqlite_master WHERE name='Song'"));
	}

	[Fact]
	public void CreateWritesOnlyRealColumnsAndUpdateChangesTheRow()
	{
		DatabaseDriver driver = FreshDatabase();
		Hashtable row = new Hashtable { { "title", "First" }, { "no_such_column", "x" } };
		// Create writes the new id back into the passed Hashtable. no_such_column is dropped
		// rather than failing the insert.
		Assert.Equal(ModelDriverStatus.Saved, driver.Create("Song", false, row));
		string id = (string)row["id"];
		Assert.False(string.IsNullOrEmpty(id));
		// The "id" entry in the update is ignored: the row keeps its original id, as the later
		// check on shown["id"] shows.
		Assert.Equal(ModelDriverStatus.Success, driver.Update("Song", id, new Hashtable { { "title", "Second" }, { "id", "999" } }));
		ArrayList rows;
		driver.All("Song", out rows);
		Hashtable shown = (Hashtable)Assert.Single(rows);
		Assert.Equal("Second", shown["title"]);
		Assert.Equal(id, shown["id"]);
		Assert.False(shown.ContainsKey("no_such_column"));
	}

	[Fact]
	public void AllWithAConditionReturnsOnlyMatchingRows()
	{
		DatabaseDriver driver = FreshDatabase();
		driver.Create("Song", true, new Hashtable { { "artist", "A" } });
		driver.Create("Song", true, new Hashtable { { "artist", "B" } });
		ArrayList records;
		// The condition is passed as a raw SQL fragment, so one of the two rows matches. The
		// unfiltered call then returns both.
		driver.All("Song", "artist = 'B'", out records);
		Assert.Equal("B", ((Hashtable)Assert.Single(records))["artist"]);
		driver.All("Song", out records);
		Assert.Equal(2, records.Count);
	}

	[Fact]
	public void DeletingASongRemovesItsRowAndFolderAndReportsSuccess()
	{
		FreshDatabase();
		if (ControllerManager.Singleton == null)
			new GameObject("GlobalObject").AddComponent<ControllerManager>();
		string folder = Path.Combine(LocalFileSystemManager.AnalysisDirectory, "tune");
		Directory.CreateDirectory(folder);
		string ogg = Path.Combine(folder, "song.ogg");
		LocalFileSystemManager.EnsureFileExists(ogg);
		File.WriteAllText(ogg, "ogg");
		Song song = new Song();
		song["title"] = "Gone Soon";
		song["ogg_song_file_path"] = LocalFileSystemManager.GetRelativePath(ogg);
		song.Save();
		bool? deleted = null;
		// The deletion must remove the song's analysis folder, found through its relative ogg
		// path, as well as its database row.
		song.Delete((success, result) => deleted = success);
		for (int i = 0; i < 10 && deleted == null; i++)
			ControllerManager.Singleton.Update();
		Assert.True(deleted);
		Assert.False(Directory.Exists(folder));
		Assert.Equal(0L, Count("SELECT COUNT(*) FROM Song"));
	}

	[Fact]
	public void AFeaturedIdListedTwiceMakesOneLocalSong()
	{
		FreshDatabase();
		ControllerManager manager = new GameObject("GlobalObject").AddComponent<ControllerManager>();
		Assert.False(manager.HasController(typeof(SongLibraryController)));
		Directory.CreateDirectory(LocalFileSystemManager.AnalysisDirectory);
		StartupController startup = new StartupController();
		startup.Startup();
		// Startup registers the controllers that the first assert showed missing. Ten updates let
		// its start-up work finish before the featured list is delivered.
		for (int i = 0; i < 10; i++)
			manager.Update();
		Hashtable row = new Hashtable { { "song_guid", "f1" }, { "title", "Twice" }, { "timestamp", "5" }, { "zipfile", "/f1.zip" } };
		Networkfeatured_song first = new Networkfeatured_song(), second = new Networkfeatured_song();
		first.SetData(row);
		second.SetData(row);
		// The callback is called directly with two records sharing song_guid "f1". Only one local
		// Song may be created for that network_record_id.
		startup.Networkfeatured_song_AllCallback(true, new ArrayList { first, second });
		Assert.Equal(1L, Count("SELECT COUNT(*) FROM Song WHERE network_record_id = 'f1'"));
	}
}
