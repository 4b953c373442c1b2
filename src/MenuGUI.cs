/*
 * Immediate-mode GUI helpers, meant to be called during OnGUI, for boxes, sort headers, scrolling
 * lists, drop-downs, buttons that run a delegate, and labels that scroll text too wide to fit.
 * List draws the frame and viewport and asks an IListItemRenderer to draw each row. A
 * ListDefinition keeps the selection, scroll offset and data between frames. DropDown draws the
 * current item through HeaderItem next to an arrow toggle and, while open, places a List directly
 * below it.
 */
using UnityEngine;
using System.Collections;
using System;

public static class MenuGUI
{
	private const float ScrollRate = 40f;
	private const float WrapSpace = 40f;

	public static void GUIWindow(Rect position, GUISkin skin)
	{		
		GUIStyle windowStyle = skin.FindStyle("GUIWindow");
		if (windowStyle != null) 
		{
			GUI.Box(position, "", windowStyle);
		}
	}
	
	public static bool ListHeader(Rect rect, bool up, string titleString, MenuGUIAssets assets) {
		return ListHeader(rect, up, titleString, assets.sortToggleStyle, assets.listHeaderTitleStyle);
	}
	
	public static bool ListHeader(Rect rect, bool up, string titleString, GUIStyle toggleStyle, GUIStyle titleStyle) 
	{
		bool result = false;
		//Frame size is the container for the up/down arrow images
		//The container's height will fit inside the height of the banner
		float frameHeight = rect.height - toggleStyle.margin.top - toggleStyle.margin.bottom;
		// The arrow frame fits the banner height less the toggle margins and keeps the texture's
		// aspect ratio. A 40-high banner with margins of 5 gives 30; a 20 by 40 texture then gives
		// a width of 15.
		float frameWidth = toggleStyle.normal.background.width * frameHeight / toggleStyle.normal.background.height;
		
		Rect headerFrame = new Rect(
			rect.x + rect.width - toggleStyle.margin.right - frameWidth, 
			rect.y + toggleStyle.margin.top, 
			frameWidth, 
			frameHeight);
		
		//Track user input
		GUI.Label(rect, titleString, titleStyle);
		// Returns the toggle's new state, which the caller must store and pass back in the next
		// frame for a click to last.
		result = GUI.Toggle(headerFrame, up, "", toggleStyle);
		
		return result;
	}
	
	// renders a dropdown control with the current item displayed and an that when activated render a list
	public static void DropDown(Rect position, DropDownDefinition definition, IDropDownItemRenderer renderer) {
		renderer.HeaderItem(position, definition);
		
		//Frame size is the container for the up/down arrow images
		//The container's height will fit inside the height of the banner
		float frameHeight = position.height - definition.arrowToggleStyle.margin.top - definition.arrowToggleStyle.margin.bottom;
		float frameWidth = definition.arrowToggleStyle.normal.background.width * frameHeight / definition.arrowToggleStyle.normal.background.height;
		
		Rect headerFrame = new Rect(
			position.x + position.width - definition.arrowToggleStyle.margin.right - frameWidth, 
			position.y + definition.arrowToggleStyle.margin.top
			, frameWidth, frameHeight);
		//Track user input
		definition.closed = GUI.Toggle(headerFrame, definition.closed, "", definition.arrowToggleStyle);
		
		if (!definition.closed) {
			Rect rect = new Rect(position);
			// The open list starts just under the header and is widened by the box margins, so its
			// border lines up with the header.
			rect.y = position.y + position.height - renderer.BoxStyle.margin.top;
			rect.x = position.x - renderer.BoxStyle.margin.left;
			rect.width = position.width + renderer.BoxStyle.margin.left + renderer.BoxStyle.margin.right;
			
			//Make sure the rect is tall enough to fit the current data size
			int numItemsInDataProvider = (definition.DataProvider.Count <= definition.maxItemCount) ? definition.DataProvider.Count : definition.maxItemCount;
			rect.height = (numItemsInDataProvider * renderer.RowHeight) 
				+ renderer.BoxStyle.padding.top 
				+ renderer.BoxStyle.padding.bottom;
			
			List(rect, definition, renderer);
		}
	}
	
	/// <summary>
	/// Draws every item inside a vertical scroll view, with one ListItem call per row in content
	/// coordinates. Because DropDown sizes its box to whole RowHeights plus padding, the row
	/// stretching below leaves those rows unchanged.
	/// </summary>
	public static void List(Rect position, ListDefinition definition, IListItemRenderer renderer) {
		
		//Draw Parent Box
		GUI.Box(position, "", renderer.BoxStyle);
		
		//List Calculations
		if (definition.DataProvider == null) {
			return;
		}
		Rect viewRect = new Rect(position.x + renderer.BoxStyle.padding.left,
				position.y + renderer.BoxStyle.padding.top,
				position.width - renderer.BoxStyle.padding.left - renderer.BoxStyle.padding.right,
				position.height - renderer.BoxStyle.padding.top - renderer.BoxStyle.padding.bottom);
		
		//Repop Calculation: the up down arrow is at the top of the search list
		float rowHeight = renderer.RowHeight;
		// Stretches the row height so a whole number of rows fills the view. Example: a 100-high
		// view with rows 30 high gives round(3.33) = 3 rows of 33.3. A view shorter than half a
		// row, e.g. an empty drop-down, still counts one row.
		float rowCount = Mathf.Max(1f, Mathf.Round(viewRect.height/ rowHeight));
		rowHeight = viewRect.height/rowCount;
		
		Rect rowRect = new Rect(renderer.ItemStyle.margin.left, 0f, 0f, rowHeight - renderer.ItemStyle.margin.top - renderer.ItemStyle.margin.bottom);
		//Scroll position Rect to allow the listbox to scroll vertically
		Rect scrollContentRect = 
			new Rect(0f, 0f, 0f,
				definition.DataProvider.Count * rowHeight
				);
		
		//Set List and Row widths, checking if the virualListbox
		float contentWidth;
		// When all the rows fit, no scrollbar is needed; otherwise the width gives up the skin's
		// scrollbar width plus 5.
		if (scrollContentRect.height <= viewRect.height) {
			contentWidth = viewRect.width - 1.0f;
		} else {
			contentWidth = viewRect.width - GUI.skin.verticalScrollbar.fixedWidth - 5.0f;
		}
		scrollContentRect.width = contentWidth;
		rowRect.width = contentWidth - renderer.ItemStyle.margin.left - renderer.ItemStyle.margin.right;

		// A one-shot request: the flag is cleared, and the scroll moves just far enough to show
		// the current row. With rows 30 high, currentIndex 5, a 100-high view and scroll 0, the
		// row spans 150 to 180, so the scroll becomes 80.
		if (definition.CenterOnCurrent) {
			definition.CenterOnCurrent = false;
			float pos = definition.currentIndex * rowHeight;
			float bottomPos = (definition.currentIndex + 1) * rowHeight;
			if (pos < definition.scrollPosition.y) {
				definition.scrollPosition.y = pos;
			} else if (bottomPos > definition.scrollPosition.y + viewRect.height) {
				definition.scrollPosition.y = bottomPos - viewRect.height;
			} 
		}

		//Begin Scrollable ListBox
		Vector2 newScroll = GUI.BeginScrollView(viewRect, definition.scrollPosition, scrollContentRect);
		// The scroll offset is kept on the definition between frames and is written only when it
		// changes.
		if ((definition.scrollPosition.x != newScroll.x) || (definition.scrollPosition.y != newScroll.y)) {
			definition.scrollPosition = newScroll;
		}
		
		//Render Rows
		for (int i=0;i<definition.DataProvider.Count; ++i) {

			//Default Rendering Style
			rowRect.y = (rowHeight * i) + renderer.ItemStyle.margin.top;				
			// Each row is placed at its index times the stretched row height, plus the item
			// style's top margin.
			renderer.ListItem(rowRect, definition, i);
        } //Scroll Row foreach Loop
     
        GUI.EndScrollView();
    }
	
	public static void CallbackButton(Rect position, string label, MulticastDelegate callback) {
		// The overloads default enabled to true and the style to GUI.skin.button.
		CallbackButton(position, label, true, callback);	
	}
	
	public static void CallbackButton(Rect position, string label, bool enabled, MulticastDelegate callback) {
		GUIStyle buttonStyle = GUI.skin.button;
		CallbackButton(position, label, buttonStyle, enabled, callback);	
	}
	
	public static void CallbackButton(Rect position, string label, GUIStyle style, MulticastDelegate callback) {
		CallbackButton(position, label, style, true, callback);	
	}
	
	public static void CallbackButton(Rect position, string label, GUIStyle style, bool enabled, MulticastDelegate callback) {
		// The button is enabled only if both this flag and the current GUI.enabled allow it, and
		// GUI.enabled is restored afterwards. On a click the callback runs at once with no
		// arguments, so it must take none.
		bool wasEnabled = GUI.enabled;
		GUI.enabled = (wasEnabled) ? enabled : false;
		if (GUI.Button(position, label, style)) {
			if (callback != null) {
				callback.DynamicInvoke(new object[] { } );
			}
		}
		GUI.enabled = wasEnabled;
	}

	public static void ScrollingLabel(Rect position, string label, GUIStyle style) {
		ScrollingLabel(position, label, style, 0f);
	}

	public static void ScrollingLabel(Rect position, string label, GUIStyle style, float timeOfStart) {
		GUIContent content = new GUIContent(label);
		Vector2 sizeOfText = style.CalcSize(content);
		// Text wider than the rect moves left at ScrollRate units per second and repeats every
		// text width plus WrapSpace, with a second copy one period to the right filling the gap.
		// For text 200 wide, 3 seconds after timeOfStart, 120 mod 240 puts the first copy at x
		// -120 and the second at 120.
		if (sizeOfText.x > position.width) {
			GUI.BeginGroup(position, style);
			float elapsedTime = Time.time - timeOfStart;
			Rect positionRect = new Rect((-1f * (elapsedTime * ScrollRate % (sizeOfText.x + WrapSpace))), 0, sizeOfText.x, position.height);
			// The copy of the style has no background, so only the group draws it, once.
			GUIStyle textStyle = new GUIStyle(style);
			textStyle.normal.background = null;
			GUI.Label(positionRect, label, textStyle);
			positionRect.x += positionRect.width + WrapSpace;
			GUI.Label(positionRect, label, textStyle);
			GUI.EndGroup();
		} else {
			GUI.Label(position, label, style);
		}
	}

	public static bool ScrollingButton(Rect position, string label, GUIStyle style) {
		return ScrollingButton(position, label, style, 0f);
	}

	public static bool ScrollingButton(Rect position, string label, GUIStyle style, float timeOfStart) {
		GUIContent content = new GUIContent(label);
		Vector2 sizeOfText = style.CalcSize(content);
		bool result = false;
		if (sizeOfText.x > position.width) {
			// The button is drawn without text, so it still takes clicks and shows its background
			// while the moving labels pass over it.
			result = GUI.Button(position, "", style);
			GUI.BeginGroup(position);
			float elapsedTime = Time.time - timeOfStart;
			Rect positionRect = new Rect((-1f * (elapsedTime * ScrollRate % (sizeOfText.x + WrapSpace))), 0, sizeOfText.x, position.height);
			GUIStyle textStyle = new GUIStyle(style);
			textStyle.normal.background = null;
			GUI.Label(positionRect, label, textStyle);
			positionRect.x += positionRect.width + WrapSpace;
			GUI.Label(positionRect, label, textStyle);
			GUI.EndGroup();
		} else {
			result = GUI.Button(position, label, style);
		}
		return result;
	}
	
	public class ListDefinition {
		public int currentIndex;
		public Vector2 scrollPosition;
		private ArrayList dataProvider;
		
		public bool CenterOnCurrent;

		public ArrayList DataProvider {
			get {
				return dataProvider;
			}
			set {
				// Replacing the data keeps the selection by item, not by index. With b selected in
				// [a, b, c], the new list [x, b] selects index 1, and [x, y] selects -1.
				object currentItem = CurrentItem;
				dataProvider = value;
				CurrentItem = currentItem;
			}
		}
		
		public object CurrentItem {
			get {
				if (currentIndex < 0 || dataProvider == null || dataProvider.Count <= currentIndex) {
					return null;
				}
				return dataProvider[currentIndex];
			}
			set {
				// The index comes from IndexOf, so when there are duplicates the first equal item
				// is chosen.
				if (dataProvider != null && dataProvider.Contains(value)) {
					currentIndex = dataProvider.IndexOf(value);
				} else {
					currentIndex = -1;
				}
			}
		}
		
		public object GetCurrentItem() {
			return CurrentItem;
		}

	}
	
	public class DropDownDefinition : ListDefinition {
		public GUIStyle arrowToggleStyle;
		/// <summary>
		/// Toggled by DropDown's arrow; the list is shown while this is false.
		/// </summary>
		public bool closed;
		public int maxItemCount;
	}
	
	public interface IDropDownItemRenderer : IListItemRenderer {
		void HeaderItem(Rect position, ListDefinition definition); // Called to render the topmost item in the list
	}
	
	public interface IListItemRenderer {
		/// <summary>
		/// A nominal height that List stretches so a whole number of rows fills the view.
		/// </summary>
		float RowHeight
		{
			get;
		}
		
		GUIStyle BoxStyle {
			get;
		}
		
		GUIStyle ItemStyle {
			get;
		}
		
		void ListItem(Rect position, ListDefinition definition, int index);
	}
}
