/*
 * Loads every song through Song.All and turns each one into genre, artist and title SongProperty
 * nodes, linked child to parent (title, then artist, then genre). It hands UI code filtered,
 * sorted ArrayLists of those nodes. Startup must run first, because it creates the lists that
 * Reload's callback fills and that the getters read. Reload is asynchronous: SongAll_CallBack
 * rebuilds the lists and then raises Reloaded, which tells views to query again. Each getter
 * clears, refills and sorts one reused result list and returns that same instance, so a later call
 * changes what an earlier caller holds.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// SongLibraryController caches all songs and sorts them for UI classes
/// </summary>
public class SongLibraryController : IController
{
	public const string ALL = "ALL";

	public const string FEATURED = "FEATURED SONGS";

	public delegate void ReloadedEventHandler(object sender, EventArgs e);

	public event ReloadedEventHandler Reloaded;

	/// <summary>
	/// Sentinel entries that the comparer matches by reference, not by text. ALL_GENRE and
	/// ALL_ARTIST share the text "ALL" but are different objects, and a genre named ALL read from
	/// song data is yet another object that sorts alphabetically.
	/// </summary>
	public static SongLibraryController.SongProperty FEATURED_GENRE = new SongLibraryController.SongProperty(FEATURED);

	public static SongLibraryController.SongProperty ALL_GENRE = new SongLibraryController.SongProperty(ALL);
	
	public static SongLibraryController.SongProperty ALL_ARTIST = new SongLibraryController.SongProperty(ALL);
	
	public enum SORTBY
	{
		ARTIST,
		TITLE
	}
	
	public enum ORDER
	{
		ASCEND,
		DESCEND
	}
	
	/// <summary>
	/// One node of the genre/artist/title tree: parentProperty points from a title to its artist
	/// and from an artist to its genre. The song field is set only on title nodes.
	/// </summary>
	public class SongProperty
	{
		public Song song;

		public bool isFeatured;
		
		public string textValue;

		public SongLibraryController.SongProperty parentProperty;
		
		public SongProperty(string text)
		{
			this.textValue = text;
		}
		
		/// <summary>
		/// Returns the entry whose text matches case-insensitively, or else appends a new one, so
		/// "Rock" and "rock" collapse into one entry that keeps the first spelling seen. The scan
		/// is linear, so building n distinct values costs O(n²) comparisons.
		/// </summary>
		public static SongLibraryController.SongProperty GetSongProperty(string text, ArrayList propertyList)
		{
			for (int i = 0; i < propertyList.Count; i++)
			{
				SongLibraryController.SongProperty songProperty = (SongLibraryController.SongProperty)propertyList[i];
				if (string.Compare(songProperty.textValue, text, true) == 0)
				{
					return songProperty;
				}
			}
			SongLibraryController.SongProperty newProperty = new SongLibraryController.SongProperty(text);
			propertyList.Add(newProperty);
			return newProperty;
		}
		
		public override string ToString()
		{
			return this.textValue;
		}
	}
	
	private class SongPropertyComparer : IComparer
	{
		public SongLibraryController.ORDER Order;
		
		public SongPropertyComparer()
		{
		}
		
		public SongPropertyComparer(SongLibraryController.ORDER order)
		{
			this.Order = order;
		}
		
		/// <summary>
		/// Puts both sentinel kinds ahead of every other entry whatever Order is (ALL before
		/// FEATURED), and only then compares text. Example: ascending on [Rock, FEATURED, ALL,
		/// Jazz] gives ALL, FEATURED, Jazz, Rock, and descending gives ALL, FEATURED, Rock, Jazz.
		/// Null entries sort after non-null ones.
		/// </summary>
		int IComparer.Compare (object x, object y)
		{
			int xFirst = -1;
			int yFirst = 1;
			SongLibraryController.SongProperty xProperty = (SongLibraryController.SongProperty)x;
			SongLibraryController.SongProperty yProperty = (SongLibraryController.SongProperty)y;
			if (xProperty == null && yProperty == null)
			{
				return 0;
			}
			if (xProperty == null && yProperty != null)
			{
				return yFirst;
			}
			if (xProperty != null && yProperty == null)
			{
				return xFirst;
			}
			if (xProperty == SongLibraryController.ALL_GENRE || xProperty == SongLibraryController.ALL_ARTIST)
			{
				return xFirst;
			}
			if (yProperty == SongLibraryController.ALL_GENRE || yProperty == SongLibraryController.ALL_ARTIST)
			{
				return yFirst;
			}
			if (xProperty == SongLibraryController.FEATURED_GENRE)
			{
				return xFirst;
			}
			if (yProperty == SongLibraryController.FEATURED_GENRE)
			{
				return yFirst;
			}
			if (this.Order == SongLibraryController.ORDER.ASCEND)
			{
				return xProperty.textValue.CompareTo(yProperty.textValue);
			}
			return yProperty.textValue.CompareTo(xProperty.textValue);
		}
	}
	
	/// <summary>
	/// Static, so RandomSong reads the list from the most recent successful load.
	/// </summary>
	public static ArrayList songs;
	
	private static SongLibraryController.SongPropertyComparer comparer = null;
	
	private ArrayList _fingerprintedTitleArray;

	private ArrayList _resultGenreArray;
	
	private ArrayList _resultArtistArray;
	
	private ArrayList _resultTitleArray;
	
	private ArrayList _titleList;
	
	private ArrayList _artistList;
	
	private ArrayList _genreList;
	
	private Song _lastSong;
	
	/// <summary>
	/// Each call returns the same comparer instance with its Order overwritten, so one sort must
	/// finish before the next call changes its direction. Passing true means ascending.
	/// </summary>
	public static IComparer GetSongPropertyComparer(bool order)
	{
		if (SongLibraryController.comparer == null)
		{
			SongLibraryController.comparer = new SongLibraryController.SongPropertyComparer();
		}

		SongLibraryController.comparer.Order = (!order ? SongLibraryController.ORDER.DESCEND : SongLibraryController.ORDER.ASCEND);

		return SongLibraryController.comparer;
	}
	
	/// <summary>
	/// Creates the lists before Reload so that SongAll_CallBack and the getters find them already
	/// allocated.
	/// </summary>
	public void Startup()
	{
		this._fingerprintedTitleArray = new ArrayList();
		this._resultGenreArray = new ArrayList();
		this._resultArtistArray = new ArrayList();
		this._resultTitleArray = new ArrayList();
		this._titleList = new ArrayList();
		this._artistList = new ArrayList();
		this._genreList = new ArrayList();
		this.Reload();
	}
	
	public void Refresh()
	{
	}
	
	public void Reload()
	{
		Song.All(new Model.ActionCallBack(this.SongAll_CallBack));
	}
	
	/// <summary>
	/// Picks only among songs that have an ogg file, and draws again while it lands on the song
	/// returned last time. With one playable song that repeat is allowed; with none the result is
	/// null and _lastSong is reset.
	/// </summary>
	public Song RandomSong
	{
		get
		{
			ArrayList playableSongs = new ArrayList();
			
			foreach(Song song in SongLibraryController.songs)
			{
				if(song.HasOggFile)
					playableSongs.Add(song);
			}
			
			Song result = null;
			
			System.Random random = new System.Random();
			
			if(playableSongs.Count > 0)
			{
				do
				{
					result = (Song)playableSongs[random.Next(playableSongs.Count)];
				}
				while(result == this._lastSong && playableSongs.Count > 1);
			}
			
			this._lastSong = result;
			
			return result;
		}
	}
	
	/// <summary>
	/// On success, replaces songs and rebuilds the title, artist and genre lists from scratch; on
	/// failure the previous lists stay as they were. Reloaded fires in both cases, and an exception
	/// thrown by a handler is logged rather than passed back to Song.All.
	/// </summary>
	private void SongAll_CallBack(bool success, object result)
	{
		if(success && result is ArrayList)
		{
			this._titleList.Clear();
			this._artistList.Clear();
			this._genreList.Clear();
			SongLibraryController.songs = (ArrayList)result;

			// Genre and artist nodes are shared through GetSongProperty, but each song gets its
			// own title node. A song with no genre, artist or title falls under the matching
			// localized unknown label.
			foreach(Song song in SongLibraryController.songs)
			{
				SongLibraryController.SongProperty genreProperty;
				
				if(song[Song.GENRE] != null)
					genreProperty = SongLibraryController.SongProperty.GetSongProperty((string)song[Song.GENRE], this._genreList);
				else
					genreProperty = SongLibraryController.SongProperty.GetSongProperty(StringAssets.GetString(StringAssets.STRING.UNKNOWN_GENRE), this._genreList);
				
				SongLibraryController.SongProperty artistProperty;
				if(song[Song.ARTIST] != null)
					artistProperty = SongLibraryController.SongProperty.GetSongProperty((string)song[Song.ARTIST], this._artistList);
				else
					artistProperty = SongLibraryController.SongProperty.GetSongProperty(StringAssets.GetString(StringAssets.STRING.UNKNOWN_ARTIST), this._artistList);
				
				// An artist counts as featured if any one of its songs is featured.
				if(song.Featured)
					artistProperty.isFeatured = true;
				
				// Shared artist nodes have this overwritten for each song, so an artist appears
				// under the genre of its last song in the list.
				artistProperty.parentProperty = genreProperty;
				SongLibraryController.SongProperty titleProperty;
				if(song[Song.TITLE] != null)
					titleProperty = new SongLibraryController.SongProperty((string)song[Song.TITLE]);
				else
					titleProperty = new SongLibraryController.SongProperty(StringAssets.GetString(StringAssets.STRING.UNKNOWN_TITLE));
				titleProperty.parentProperty = artistProperty;
				titleProperty.song = song;
				
				if(song.Featured)
					titleProperty.isFeatured = true;
				
				this._titleList.Add(titleProperty);
			}
		}
		
		if(this.Reloaded != null)
		{
			try
			{
				this.Reloaded(this, EventArgs.Empty);
			}
			catch(Exception ex)
			{
				string message = string.Format("EXCEPTION IN EVENT CALLBACK:\n{0}\n{1}", ex.Message, ex.StackTrace);
				Debug.Log(message);
			}
		}
	}
	
	public void Shutdown()
	{
	}
	
	/// <summary>
	/// ALL and FEATURED are added even when no song is featured, and the comparer keeps them at the
	/// top.
	/// </summary>
	public ArrayList GetGenreArray(bool ascending)
	{
		this._resultGenreArray.Clear();
		
		this._resultGenreArray.Add(SongLibraryController.ALL_GENRE);
		this._resultGenreArray.Add(SongLibraryController.FEATURED_GENRE);

		for (int i=0; i<this._genreList.Count; i++)
		{
			this._resultGenreArray.Add(this._genreList[i]);
		}
		
		this._resultGenreArray.Sort(SongLibraryController.GetSongPropertyComparer(ascending));
		
		return this._resultGenreArray;
	}
	
	public ArrayList GetArtistArray(bool ascending, string genreProperty)
	{
		this._resultArtistArray.Clear();
		
		this._resultArtistArray.Add(SongLibraryController.ALL_ARTIST);
		
		for(int i=0; i<this._artistList.Count; i++)
		{
			SongLibraryController.SongProperty songProperty = (SongLibraryController.SongProperty)this._artistList[i];
			
			// && binds tighter than ||, so an artist passes when the genre is ALL or null, or when
			// it is FEATURED and the artist has a featured song. It also passes when its parent
			// genre's text equals the argument exactly, case-sensitively.
			if(SongLibraryController.ALL_GENRE.ToString().Equals(genreProperty) || 
			   SongLibraryController.FEATURED_GENRE.ToString().Equals(genreProperty) && songProperty.isFeatured || 
			   genreProperty == null || 
			   songProperty.parentProperty.ToString().Equals(genreProperty))
			{
				this._resultArtistArray.Add(songProperty);
			}
		}
		
		this._resultArtistArray.Sort(SongLibraryController.GetSongPropertyComparer(ascending));
		return this._resultArtistArray;
	}
	
	/// <summary>
	/// Keeps titles whose artist text matches, or all titles when the artist is ALL or null. The
	/// genre test reads the grandparent node's text, or accepts featured songs when the genre is
	/// FEATURED, or accepts all when it is ALL or null. No sentinel row is added here.
	/// </summary>
	public ArrayList GetTitleArray(bool ascending, string genreProperty, string artistProperty)
	{
		this._resultTitleArray.Clear();
		
		for(int i=0; i<this._titleList.Count; i++)
		{
			SongLibraryController.SongProperty songProperty = (SongLibraryController.SongProperty)this._titleList[i];
			bool artistMatches = songProperty.parentProperty.ToString().Equals(artistProperty);
			bool anyArtist = SongLibraryController.ALL_ARTIST.ToString().Equals(artistProperty) || artistProperty == null;
			bool genreMatches = songProperty.parentProperty.parentProperty.ToString().Equals(genreProperty) || (SongLibraryController.FEATURED_GENRE.ToString().Equals(genreProperty) && songProperty.isFeatured);
			bool anyGenre = genreProperty == null || SongLibraryController.ALL_GENRE.ToString().Equals(genreProperty);
			if((artistMatches || anyArtist) && (genreMatches || anyGenre))
				this._resultTitleArray.Add(songProperty);
			
		}
		
		this._resultTitleArray.Sort(SongLibraryController.GetSongPropertyComparer(ascending));
		return this._resultTitleArray;
	}
	
	public ArrayList GetTitleArray()
	{
		return this.GetTitleArray(true, SongLibraryController.ALL_GENRE.ToString(), SongLibraryController.ALL_ARTIST.ToString());
	}
	
	/// <summary>
	/// Keeps titles whose song has a network record and a lastfm_title value, or is featured,
	/// always sorted ascending.
	/// </summary>
	public ArrayList GetFingerprintedTitleArray()
	{
		this._fingerprintedTitleArray.Clear();
		
		for(int i=0; i<this._titleList.Count; i++)
		{
			SongLibraryController.SongProperty songProperty = (SongLibraryController.SongProperty)this._titleList[i];
			if(songProperty.song.HasNetworkRecord && songProperty.song["lastfm_title"] != null || songProperty.song.Featured){
				this._fingerprintedTitleArray.Add(songProperty);
			}
		}
		
		this._fingerprintedTitleArray.Sort(SongLibraryController.GetSongPropertyComparer(true));
		return this._fingerprintedTitleArray;
	}
}
