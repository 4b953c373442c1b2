/*
 * Draws list and drop-down items as their ToString text: the current item as a scrolling button
 * and the others as plain buttons that select on click.
 */
using UnityEngine;

public class StringListItemRenderer : MenuGUI.IDropDownItemRenderer {
	public GUIStyle boxStyle;
	public GUIStyle itemStyle;
	public GUIStyle currentItemStyle;
	protected float TimeOfClick;

	public bool selectedNew = false;

	public float RowHeight {
		get {
			// itemStyle needs a background texture; its height plus the vertical margins gives the
			// row height.
			return itemStyle.normal.background.height + itemStyle.margin.top + itemStyle.margin.bottom;
		}
	}

	public GUIStyle BoxStyle {
		get {
			return boxStyle;
		}
	}
	
	public GUIStyle ItemStyle {
		get {
			return itemStyle;
		}
	}
	
	public virtual void ListItem(Rect rowRect, MenuGUI.ListDefinition definition, int index) {
		string text;
		if (definition.DataProvider[index] == null) {
			text = "";
		} else {
			text = definition.DataProvider[index].ToString();
		}
		// Clicking the current item only sets selectedNew. Clicking another item also moves
		// currentIndex and restarts the marquee through TimeOfClick.
		if (index == definition.currentIndex) {
			if (MenuGUI.ScrollingButton(rowRect, text, currentItemStyle, TimeOfClick)) {
				selectedNew = true;
			}
		} else {
			if (GUI.Button(rowRect, text, itemStyle)) {
				selectedNew = true;
				definition.currentIndex = index;
				TimeOfClick = Time.time;
			}
		}
	}
	
	public void HeaderItem(Rect rowRect, MenuGUI.ListDefinition definition) {
		string text;
		if (definition.CurrentItem == null) {
			text = "";
		} else {
			text = definition.CurrentItem.ToString();
		}
		GUI.Label(rowRect, text, itemStyle);
	}
}
