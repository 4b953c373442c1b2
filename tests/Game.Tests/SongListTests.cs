/*
 * Checks SongLibraryController's sorting and filtering over songs saved into a fresh temporary
 * database. Library builds that database, saves the songs and starts the controller. It then pumps
 * ControllerManager until the Reloaded event fires, after which each test reads the genre, artist
 * and title lists as plain texts.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Issue 6: the song list's rules (SongLibraryController sorting and filtering) over the local database.
[Collection("game")]
public class SongListTests
{
	/// <summary>
	/// Each call makes a new temporary folder and switches the current directory into it, so no
	/// songs carry over between tests.
	/// </summary>
	static SongLibraryController Library(params string[] titleArtistGenre)
	{
		string root = Path.Combine(Path.GetTempPath(), "songlist-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(root, "Data_l"));
		Directory.SetCurrentDirectory(root);
		DatabaseDriver.Singleton.EnsureDatabase();
		if (ControllerManager.Singleton == null)
			new GameObject("GlobalObject").AddComponent<ControllerManager>();
		for (int i = 0; i < titleArtistGenre.Length; i += 3)
		{
			Song song = new Song();
			song[Song.TITLE] = titleArtistGenre[i];
			song[Song.ARTIST] = titleArtistGenre[i + 1];
			song[Song.GENRE] = titleArtistGenre[i + 2];
			song.Save();
		}
		SongLibraryController library = new SongLibraryController();
		bool reloaded = false;
		library.Reloaded += (sender, e) => reloaded = true;
		library.Startup();
		// Reloading can take several updates; the loop stops at 20, and the assertion fails if
		// Reloaded never fired.
		for (int i = 0; i < 20 && !reloaded; i++)
			ControllerManager.Singleton.Update();
		Assert.True(reloaded);
		return library;
	}

	static string[] Texts(ArrayList properties)
	{
		return properties.Cast<SongLibraryController.SongProperty>().Select(p => p.textValue).ToArray();
	}

	[Fact]
	public void GenresListAllAndFeaturedFirstThenSortedAndReversed()
	{
		// "Rock" and "rock" are listed once, as "Rock".
		SongLibraryController library = Library("Moon", "Zed", "Rock", "Sun", "Abe", "Jazz", "Rain", "Abe", "rock");
		Assert.Equal(new[] { "ALL", "FEATURED SONGS", "Jazz", "Rock" }, Texts(library.GetGenreArray(true)));
		// The false argument reverses only the genres; ALL and FEATURED SONGS stay first.
		Assert.Equal(new[] { "ALL", "FEATURED SONGS", "Rock", "Jazz" }, Texts(library.GetGenreArray(false)));
	}

	[Fact]
	public void ArtistsAndTitlesFollowTheChosenGenreAndArtist()
	{
		SongLibraryController library = Library("Moon", "Zed", "Rock", "Sun", "Abe", "Jazz", "Rain", "Abe", "Jazz", "Cloud", "Cy", "Jazz");
		Assert.Equal(new[] { "ALL", "Abe", "Cy" }, Texts(library.GetArtistArray(true, "Jazz")));
		Assert.Equal(new[] { "ALL", "Abe", "Cy", "Zed" }, Texts(library.GetArtistArray(true, "ALL")));
		Assert.Equal(new[] { "Rain", "Sun" }, Texts(library.GetTitleArray(true, "Jazz", "Abe")));
		// With the false argument and ALL/ALL, every title is listed in descending order.
		Assert.Equal(new[] { "Sun", "Rain", "Moon", "Cloud" }, Texts(library.GetTitleArray(false, "ALL", "ALL")));
		Assert.Equal(new[] { "Moon" }, Texts(library.GetTitleArray(true, "Rock", "ALL")));
	}
}
