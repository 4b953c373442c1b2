using UnityEngine;
using System.Collections;

public class DataGrid : MonoBehaviour {
	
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
			
			if (xEntry.rank == yEntry.rank)
			{
				return 0;
			}
			
			if (Ascending)
			{
				// The equal case returned above, so these comparisons behave as strict < and >.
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
		
		// Example: with height 60, zero margins and padding 5 on each side, the picture is 50×50
		// and each label line is (60-10)/2 = 25 high.
		Rect labelRect = new Rect(
			position.x + rankWidth + picRect.width + rowStyle.margin.left + rowStyle.padding.left,
			position.y + rowStyle.margin.top + rowStyle.padding.top,
			position.width - picRect.width - rankWidth - rowStyle.margin.left - rowStyle.margin.right - rowStyle.padding.left - rowStyle.padding.right,
			(position.height - rowStyle.margin.top - rowStyle.margin.bottom - rowStyle.padding.top - rowStyle.padding.bottom) / 2.0f
			);
		
		//Filler Box with RANK overlay
		GUI.DrawTexture(rankRect, rowStyle.normal.background);
		// A rank of 0 shows a blank cell.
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
		// Moves the label down by one half-height, so the detail line sits below the name.
		labelRect.y += labelRect.height;
		if (entry.detail != null) {
			GUI.Label(labelRect, entry.detail, labelStyle);
		}
    }
	
	public Rect borderRect;
}
