/*
 * Builds a song library straight through the Song model in platform user 1001's folder, then
 * starts the player on that home. The run follows a single script through the song list. The text
 * printed after each "show" is sliced out by the command that follows it and checked for the
 * expected names, together with the analysis folders left on disk.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

// Issue 6 through the player: browse the song list, edit a song's title (OK keeps it, CANCEL drops it), delete a
// song with its analysis folder, and go back to the main menu.
[Collection("game")]
public class SongListPlayerTests
{
	// Songs written through the game's Song model into the platform user's data folder, each with an ogg file.
	static string Library(string home, params string[] titleArtistGenre)
	{
		// Under this folder the game database lies at Data_l/data, the same path TestSongs.Query
		// reads.
		string root = Path.Combine(home, ".platform-stand-in", "1001");
		Directory.CreateDirectory(Path.Combine(root, "Data_l"));
		string cwd = Directory.GetCurrentDirectory();
		// EnsureDatabase and Save run with the current directory set to root; the old directory is
		// restored afterwards for later code.
		Directory.SetCurrentDirectory(root);
		DatabaseDriver.Singleton.EnsureDatabase();
		if (ControllerManager.Singleton == null)
			new GameObject("GlobalObject").AddComponent<ControllerManager>();
		// Arguments come in threes: title, artist, genre.
		for (int i = 0; i < titleArtistGenre.Length; i += 3)
		{
			string folder = "/Data_l/Analysis/" + titleArtistGenre[i];
			Directory.CreateDirectory(root + folder);
			// An empty ogg file is enough to give each song a folder that the delete check can
			// look for.
			File.WriteAllText(root + folder + "/song.ogg", "");
			Song song = new Song();
			song[Song.TITLE] = titleArtistGenre[i];
			song[Song.ARTIST] = titleArtistGenre[i + 1];
			song[Song.GENRE] = titleArtistGenre[i + 2];
			song["album"] = "Album";
			// The stored path starts with "/Data_l", the same form used to build the folder above.
			song["ogg_song_file_path"] = folder + "/song.ogg";
			song.Save();
		}
		Directory.SetCurrentDirectory(cwd);
		return root;
	}

	[Fact]
	public void BrowseEditAndDeleteSongs()
	{
		string home = PlayerRun.NewHome();
		// Moon by Zed in Rock, plus Sun and Rain by Abe in Jazz.
		string root = Library(home, "Moon", "Zed", "Rock", "Sun", "Abe", "Jazz", "Rain", "Abe", "Jazz");
		PlayerRun.Result run = PlayerRun.Start(home, "click I Accept", "wait 8", "key Return", "wait 2",
			"click PLAY", "wait 1", "click MY SONGS", "wait 3", "show",
			"click Jazz", "wait 1", "click Abe", "wait 1", "click 932 146", "wait 1", "show",
			"click Rain", "wait 1", "click EDIT", "wait 1", "click Rain", "type Drizzle", "click OK", "wait 2", "show",
			"click Sun", "wait 1", "click EDIT", "wait 1", "click Sun", "type ny", "click CANCEL", "wait 2", "show",
			"click EDIT", "wait 1", "click DELETE SONG", "wait 2", "click ALL", "wait 1", "show",
			"click BACK", "wait 2", "quit");
		string output = run.Output;
		Assert.DoesNotContain("\nException:", "\n" + output);
		string all = PlayerRun.Between(output, "show", "click Jazz");
		foreach (string name in new[] { "ALL", "FEATURED SONGS", "Jazz", "Rock", "Abe", "Zed", "Moon", "Sun", "Rain" })
			Assert.Contains("\"" + name + "\"", all);
		// After Jazz then Abe are chosen, only Sun and Rain are listed, with Sun first.
		string abe = PlayerRun.Between(output, "click 932 146", "click Rain");
		Assert.DoesNotContain("\"Moon\"", abe);
		Assert.DoesNotContain("\"Zed\"", abe);
		Assert.True(abe.IndexOf("\"Sun\"", StringComparison.Ordinal) < abe.IndexOf("\"Rain\"", StringComparison.Ordinal));
		// The typed text is appended to the existing title, so "Rain" becomes "RainDrizzle" once
		// OK is clicked.
		Assert.Contains("\"RainDrizzle\"", PlayerRun.Between(output, "click OK", "click Sun"));
		string cancelled = PlayerRun.Between(output, "click CANCEL", "click EDIT");
		Assert.Contains("\"Sun\"", cancelled);
		Assert.DoesNotContain("\"Sunny\"", cancelled);
		string deleted = PlayerRun.Between(output, "click DELETE SONG", "click BACK");
		Assert.DoesNotContain("\"Sun\"", deleted);
		Assert.Contains("\"Moon\"", deleted);
		// Deleting Sun removes its analysis folder, while Moon's folder stays.
		Assert.False(Directory.Exists(root + "/Data_l/Analysis/Sun"));
		Assert.True(Directory.Exists(root + "/Data_l/Analysis/Moon"));
		Assert.Contains("MAIN_MENU", PlayerRun.Between(output, "click BACK", "quit"));
	}
}
