/*
 * Keeps pop-up views in a list used as a stack, newest last. Showing a pop-up moves it to the top
 * and disables the current view. Removing one hides it and re-enables the current view once no
 * pop-up remains. The message helpers show a DialogView pop-up whose OK button closes the top
 * pop-up.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Shows pop-up views over the current view, the newest on top; the view below is disabled until
/// the last pop-up is removed.
/// </summary>
public static class PopUpViewController
{
	private static ArrayList popUps = new ArrayList();
	
	public static bool HasPopUp {
		get {
			// Walks backward so that removals do not shift entries not yet checked; entries that
			// now compare equal to null are dropped.
			for (int i = popUps.Count - 1; i >= 0; i--) {
				if ((View)popUps[i] == null) {
					popUps.RemoveAt(i);
				}
			}
			return popUps.Count > 0;
		}
	}
	
	public static View ShowPopUp(string viewTypeName)
	{
		return ShowPopUp(Type.GetType(viewTypeName));
	}
	
	public static View ShowPopUp(Type viewType)
	{
		View view = View.GetSingletonViewOfType(MainMenuManager.MainMenuGameObject, viewType);
		// Removing the view first means a view shown again moves to the top instead of appearing
		// twice.
		popUps.Remove(view);
		popUps.Add(view);
		// Each newer pop-up gets a more negative depth: with three in the list, the third gets -3.
		view.Depth = -popUps.Count;
		view.NeedsLayout = true;
		view.Enabled = true;
		view.Visible = true;
		if (ViewController.CurrentView != null) {
			ViewController.CurrentView.Enabled = false;
		}
		return view;
	}
	
	public static void RemovePopUp(View view)
	{
		if (view == null) {
			return;
		}
		popUps.Remove(view);
		view.Visible = false;
		if (!HasPopUp && ViewController.CurrentView != null) {
			ViewController.CurrentView.Enabled = true;
		}
	}
	
	public static void RemoveCurrentPopUp()
	{
		if (HasPopUp) {
			RemovePopUp((View)popUps[popUps.Count - 1]);
		}
	}
	
	public static void ShowMessage(string title, string message)
	{
		ShowDialog(title, message, DialogView.DIALOG_BUTTON.OK, new DialogView.DialogButtonPressCallBackDelegate(Message_CallBack), DialogView.DialogWidth, DialogView.DialogHeight);
	}
	
	private static void Message_CallBack(DialogView.DIALOG_BUTTON button)
	{
		RemoveCurrentPopUp();
	}
	
	public static void ShowDialog(string title, string message, DialogView.DialogButtonPressCallBackDelegate callBack)
	{
		ShowDialog(title, message, DialogView.DIALOG_BUTTON.OK, callBack, DialogView.DialogWidth, DialogView.DialogHeight);
	}
	
	public static void ShowDialog(string title, string message, DialogView.DIALOG_BUTTON buttons, DialogView.DialogButtonPressCallBackDelegate callBack, int width, int height)
	{
		DialogView dialogView = (DialogView)ShowPopUp(typeof(DialogView));
		dialogView.SetSize(width, height);
		dialogView.DialogTitle = title;
		dialogView.DialogMessage = message;
		dialogView.DialogButton = buttons;
		dialogView.DialogButtonPressCallBack = callBack;
	}
}
