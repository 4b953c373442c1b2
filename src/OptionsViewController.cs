/*
 * Builds the options view from localized strings and the stored settings, then waits on three
 * callbacks. OK copies the view's values back into Setting, saves PlayerPrefs, applies quality and
 * resolution, then goes back. Reset only changes what the view shows, so nothing is stored until
 * OK. Cancel goes back without writing anything.
 */
using UnityEngine;

/// <summary>
/// Shows the options; OK stores and applies what the view shows, Cancel drops it and Reset shows
/// the defaults.
/// </summary>
public class OptionsViewController : ViewController
{
	private OptionsView optionsView;
	
	public override void Show()
	{
		optionsView = (OptionsView)AddCurrentView(typeof(OptionsView));
		optionsView.title = StringAssets.GetString(StringAssets.STRING.OPTIONS_TITLE);
		optionsView.TabStrings = new string[] {
			StringAssets.GetString(StringAssets.STRING.GAMEPLAY),
			StringAssets.GetString(StringAssets.STRING.VIDEO),
			StringAssets.GetString(StringAssets.STRING.CONTROLS)
		};
		optionsView.OkButtonLabel = StringAssets.GetString(StringAssets.STRING.OK);
		optionsView.ResetButtonLabel = StringAssets.GetString(StringAssets.STRING.DEFAULT);
		optionsView.CancelButtonLabel = StringAssets.GetString(StringAssets.STRING.CANCEL);
		optionsView.SettingButtonLabel = StringAssets.GetString(StringAssets.STRING.ON);
		optionsView.ControlsMessage = StringAssets.GetString(StringAssets.STRING.CONTROLS_MESSAGE);
		optionsView.HitAnyKeyMessage = StringAssets.GetString(StringAssets.STRING.HIT_ANY_KEY);
		optionsView.QualitySettingsTitle = StringAssets.GetString(StringAssets.STRING.QUALITY_SETTING);
		// Six quality labels come from consecutive STRING values starting at QUALITY_0, so i = 2
		// reads QUALITY_0 + 2.
		string[] qualityStrings = new string[6];
		for (int i = 0; i < qualityStrings.Length; i++) {
			qualityStrings[i] = StringAssets.GetString(StringAssets.STRING.QUALITY_0 + i);
		}
		optionsView.QualityStrings = qualityStrings;
		optionsView.OkButtonPressed = OptionsView_OkCallBack;
		optionsView.CancelButtonPressed = Back;
		optionsView.ResetButtonPressed = OptionsView_ResetCallBack;
		
		// The order must match Setting's indexes and DefaultSettings: six true/false texts at 0-5
		// and the difficulty text at 6. The OK callback reads the array back by the same
		// positions.
		optionsView.Settings = new string[] {
			BoolString(Setting.TextMessages), BoolString(Setting.SoundEffects), BoolString(Setting.FailureWarning),
			BoolString(Setting.QuickPlayNoFail), BoolString(Setting.SongDucking), BoolString(Setting.QuickPlayRandom),
			Setting.QuickPlayDifficulty
		};
		optionsView.KeyCodes = Setting.MappedKeyCodes;
		optionsView.QualityLevel = (int)Setting.Quality;
		optionsView.Resolution = Setting.Resolution;
	}
	
	private static string BoolString(bool value)
	{
		return value ? Setting.TrueString : Setting.FalseString;
	}
	
	private void OptionsView_ResetCallBack()
	{
		// The clones keep the view from editing the shared default arrays in place.
		optionsView.Settings = (string[])Setting.DefaultSettings.Clone();
		optionsView.KeyCodes = (KeyCode[])Setting.DefaultKeyCodes.Clone();
		optionsView.QualityLevel = (int)Setting.DefaultLevel;
		// Resolution 0 is the first entry of the view's resolution list, the same fallback
		// Setting.Resolution uses.
		optionsView.Resolution = 0;
	}
	
	private void OptionsView_OkCallBack()
	{
		string[] settings = optionsView.Settings;
		Setting.TextMessages = settings[0] == Setting.TrueString;
		Setting.SoundEffects = settings[1] == Setting.TrueString;
		Setting.FailureWarning = settings[2] == Setting.TrueString;
		Setting.QuickPlayNoFail = settings[3] == Setting.TrueString;
		Setting.SongDucking = settings[4] == Setting.TrueString;
		Setting.QuickPlayRandom = settings[5] == Setting.TrueString;
		Setting.QuickPlayDifficulty = settings[6];
		Setting.MappedKeyCodes = optionsView.KeyCodes;
		Setting.Quality = (QualityLevel)optionsView.QualityLevel;
		Setting.Resolution = optionsView.Resolution;
		PlayerPrefs.Save();
		
		QualitySettings.currentLevel = Setting.Quality;
		// An entry such as "1280 x 720" splits into "1280 " and " 720", trims to 1280 and 720, and
		// is applied in the current full-screen mode. An entry without exactly one x, or with
		// non-numbers, leaves the screen size as it is.
		string[] size = optionsView.ResolutionStrings[Setting.Resolution].Split('x');
		int width, height;
		if (size.Length == 2 && int.TryParse(size[0].Trim(), out width) && int.TryParse(size[1].Trim(), out height)) {
			Screen.SetResolution(width, height, Screen.fullScreen);
		}
		Back();
	}
}
