/*
 * Shows players as a ranked list: a header row over a bordered box that scrolls and is sized for
 * six visible rows. Callers assign Entries, which drops null rows, sorts the rest by rank and
 * resets the scroll. They then call Draw from each OnGUI pass, with rect already set. Draw lays
 * out the header and the box, and hands each entry to the static RankPlayerRow, which splits the
 * row into a rank cell and a player cell with a square picture and two stacked text lines.
 */
using UnityEngine;
using System.Collections;

public class DataGrid : MonoBehaviour {
	
	/// <summary>
	/// Draw divides the inner box height by this count, so a 300-high view gives rows 50 high, and
	/// any entries past six scroll.
	/// </summary>
	const int displayRows = 6;

	private MenuGUIAssets guiAssets;
	public Rect rect;
	
	private string RankLabel = "";
	private string PlayerLabel = "";
	private Texture2D[] playerImageTextures;
	private WWW[] playerImageWWWs;
	private string[] details;
	private string[] names;
	private string[] urls;
	
	// custom IComparer incase we want to implement sorting
    public class NameCompararer : System.Collections.IComparer
    {
		/// <summary>
		/// Names are compared without regard to case; clearing Ascending swaps the arguments, which
		/// reverses the order.
		/// </summary>
		public bool Ascending = true;
        private System.Collections.CaseInsensitiveComparer caseInsensitiveComparer = new System.Collections.CaseInsensitiveComparer();

        int System.Collections.IComparer.Compare(object x, object y)
        {
            RowEntry xEntry = (RowEntry)x;
            RowEntry yEntry = (RowEntry)y;
			
			if (Ascending)
			{
				return caseInsensitiveComparer.Compare(xEntry.name, yEntry.name);
			}
			else
			{
				return caseInsensitiveComparer.Compare(yEntry.name, xEntry.name);
			}
        }
    }
	
    public class RankCompararer : System.Collections.IComparer
    {
   		public bool Ascending = true;
		
        int System.Collections.IComparer.Compare(object x, object y)
        {
            RowEntry xEntry = (RowEntry)x;
            RowEntry yEntry = (RowEntry)y;
			
			// Equal ranks compare as 0 in both directions, so the tests below only decide unequal
			// ranks. Ascending, ranks 3 and 7 give -1; descending, they give 1.
			if (xEntry.rank == yEntry.rank)
			{
				return 0;
			}
			
			if (Ascending)
			{
				return xEntry.rank <= yEntry.rank ? -1 : 1;
			}
			else
			{
				return xEntry.rank >= yEntry.rank ? -1 : 1;	
			}
        }
    }
    // sorting implementation for names
    private NameCompararer nameComparer;
    // sorting implementation for ranks
    private RankCompararer rankComparer;
	
	private Vector2 scrollPosition;
	
	// Row class to keep attribute to display in scrollview
    public class RowEntry
    {
		public Texture2D image;
		public int rank;
        public string detail = "";
        public string name = "";
    }
	
    private RowEntry[] entries;
	
	/// <summary>
	/// Assigning the rows drops null entries, sorts the rest by rank ascending, and copies names,
	/// details and images into parallel arrays. A null value gives an empty grid. Tied ranks may
	/// not keep their input order, because ArrayList.Sort is not stable.
	/// </summary>
	public RowEntry[] Entries {
		set {
			ArrayList rows = new ArrayList();
			if (value != null) {
				foreach (RowEntry entry in value) {
					if (entry != null) {
						rows.Add(entry);
					}
				}
			}
			if (rankComparer == null) {
				rankComparer = new RankCompararer();
			}
			rows.Sort(rankComparer);
			entries = (RowEntry[])rows.ToArray(typeof(RowEntry));
			names = new string[entries.Length];
			details = new string[entries.Length];
			playerImageTextures = new Texture2D[entries.Length];
			for (int i = 0; i < entries.Length; i++) {
				names[i] = entries[i].name;
				details[i] = entries[i].detail;
				playerImageTextures[i] = entries[i].image;
			}
			scrollPosition = Vector2.zero;
		}
	}
	
	public void Draw() {
		// Assets and header captions are fetched only on the first Draw, so
		// MenuGUIAssets.Singleton must exist by then.
		if (guiAssets == null) {
			guiAssets = MenuGUIAssets.Singleton;
			RankLabel = StringAssets.GetString(StringAssets.STRING.RANK);
			PlayerLabel = StringAssets.GetString(StringAssets.STRING.PLAYER);
		}
		float headerHeight = guiAssets.listHeaderHeight;
		float padding = guiAssets.listHeaderPadding;
		GUI.Label(new Rect(rect.x, rect.y, guiAssets.rankColumnWidth, headerHeight), RankLabel, guiAssets.listHeaderTitleStyle);
		GUI.Label(new Rect(rect.x + guiAssets.rankColumnWidth, rect.y, rect.width - guiAssets.rankColumnWidth, headerHeight), PlayerLabel, guiAssets.listHeaderTitleStyle);
		
		// The box fills rect below the header and is stored in the public borderRect field on
		// every Draw.
		borderRect = new Rect(rect.x, rect.y + headerHeight, rect.width, rect.height - headerHeight);
		GUI.Box(borderRect, "");
		// With no entries, only the header and the empty box are drawn.
		if (entries == null || entries.Length == 0) {
			return;
		}
		
		Rect viewRect = new Rect(borderRect.x + padding, borderRect.y + padding, borderRect.width - 2 * padding, borderRect.height - 2 * padding);
		float rowHeight = viewRect.height / displayRows;
		// Past six entries a scrollbar appears, so 20 units come off the row width to make room
		// for it.
		float rowWidth = entries.Length > displayRows ? viewRect.width - 20 : viewRect.width;
		// Content height is rowHeight times the entry count. For example, 10 rows of 50 give 500
		// inside a 300-high view, which leaves 200 to scroll.
		scrollPosition = GUI.BeginScrollView(viewRect, scrollPosition, new Rect(0, 0, rowWidth, rowHeight * entries.Length));
		for (int i = 0; i < entries.Length; i++) {
			RankPlayerRow(new Rect(0, i * rowHeight, rowWidth, rowHeight), entries[i], guiAssets.rankColumnWidth, guiAssets.rowStyle, guiAssets.labelStyle);
		}
		GUI.EndScrollView();
	}
	
    // Render DataGrid Row
    public static void RankPlayerRow(Rect position, RowEntry entry, float rankWidth, GUIStyle rowStyle, GUIStyle labelStyle) {
		if (entry == null) {
			return;
		}
		Rect rankRect = new Rect(
			position.x + rowStyle.margin.left,
			position.y + rowStyle.margin.top,
			rankWidth - rowStyle.margin.left - rowStyle.margin.right,
			position.height - rowStyle.margin.top - rowStyle.margin.bottom);
		
		Rect playerBox = new Rect(
			position.x + rowStyle.margin.left + rankWidth,
			position.y + rowStyle.margin.top,
			position.width - rankWidth - rowStyle.margin.left - rowStyle.margin.right,
			position.height - rowStyle.margin.top - rowStyle.margin.bottom);
		
		Rect picRect = new Rect(
			playerBox.x + rowStyle.padding.left,
			playerBox.y + rowStyle.padding.top,
			playerBox.height - rowStyle.padding.top - rowStyle.padding.bottom,
			playerBox.height - rowStyle.padding.top - rowStyle.padding.bottom
			);
		
		Rect labelRect = new Rect(
			position.x + rankWidth + picRect.width + rowStyle.margin.left + rowStyle.padding.left,
			position.y + rowStyle.margin.top + rowStyle.padding.top,
			position.width - picRect.width - rankWidth - rowStyle.margin.left - rowStyle.margin.right - rowStyle.padding.left - rowStyle.padding.right,
			(position.height - rowStyle.margin.top - rowStyle.margin.bottom - rowStyle.padding.top - rowStyle.padding.bottom) / 2.0f
			);
		
		//Filler Box with RANK overlay
		GUI.DrawTexture(rankRect, rowStyle.normal.background);
		// A rank of 0 leaves the cell empty.
		string rankText = entry.rank == 0 ? "" : StringAssets.CommaFormatNumber(entry.rank);
		GUI.Label( rankRect, rankText, labelStyle);
		
		//Data Box with Overlaying details
		GUI.DrawTexture(playerBox, rowStyle.normal.background);
		if (entry.image != null) {
			GUI.DrawTexture(picRect, entry.image);
		}
		
		if (entry.name != null) {
			GUI.Label(labelRect, entry.name, labelStyle);
		}
		// Moves down one line so the detail is drawn under the name.
		labelRect.y += labelRect.height;
		if (entry.detail != null) {
			GUI.Label(labelRect, entry.detail, labelStyle);
		}
    }
	
	public Rect borderRect;
}
