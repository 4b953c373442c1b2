/*
 * Keeps one static error: ShowError stores the message and the menu state it belongs to, sets the
 * flag and fades back to the menu scene; ResetError clears all three fields.
 */
using UnityEngine;

public static class ErrorManager{
	public static string errorMessage;
	public static MainMenuManager.MENU_STATE errorLocale;
	private static bool hasError;
	
	public static void ShowError(string message, MainMenuManager.MENU_STATE locale){
		errorLocale=locale;
		errorMessage=message;
		hasError=true;
		FadeLevelScript.FadeAndLoadLevel(ConstValue.MENU_LEVEL,null,1);
	}
	
	public static bool HasError(){
		return hasError;
	}
	
	public static void ResetError(){
		hasError=false;
		errorLocale=MainMenuManager.MENU_STATE.NONE;
		errorMessage=null;
	}
}
