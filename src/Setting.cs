/*
 * Static properties read and write PlayerPrefs directly, so each get reads the stored value and a
 * missing key yields the default. Nothing is cached here, and saving to disk is left to the
 * caller's PlayerPrefs.Save. Booleans are stored as TrueString or FalseString text, and the key
 * bindings as one comma-separated string of numeric KeyCode values.
 */
using UnityEngine;
using System;

/// <summary>
/// The player's options, kept in PlayerPrefs under GameDataScript.SETTINGS_NAMES. Key bindings:
/// 0-3 the lanes' first keys, 4-7 their second keys, 8 the mix-power key.
/// </summary>
public static class Setting
{
	public static string TrueString = "true";
	public static string FalseString = "false";
	
	private const string MAPPED_KEY_CODES = "MappedKeyCodes";
	
	/// <summary>
	/// Positions 0-5 are the boolean settings and 6 is the quick-play difficulty. The same indexes
	/// pick keys from GameDataScript.SETTINGS_NAMES.
	/// </summary>
	public static readonly string[] DefaultSettings = new string[] {"true", "true", "true", "false", "true", "true", "medium"};
	
	public static readonly KeyCode[] DefaultKeyCodes = new KeyCode[] {
		KeyCode.A, KeyCode.S, KeyCode.D, KeyCode.F,
		KeyCode.H, KeyCode.J, KeyCode.K, KeyCode.L,
		KeyCode.Space
	};
	
	public static KeyCode[] KeyCodes = new KeyCode[] {
		KeyCode.A, KeyCode.B, KeyCode.C, KeyCode.D, KeyCode.E, KeyCode.F, KeyCode.G, KeyCode.H, KeyCode.I,
		KeyCode.J, KeyCode.K, KeyCode.L, KeyCode.M, KeyCode.N, KeyCode.O, KeyCode.P, KeyCode.Q, KeyCode.R,
		KeyCode.S, KeyCode.T, KeyCode.U, KeyCode.V, KeyCode.W, KeyCode.X, KeyCode.Y, KeyCode.Z,
		KeyCode.Alpha0, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4,
		KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9,
		KeyCode.Keypad0, KeyCode.Keypad1, KeyCode.Keypad2, KeyCode.Keypad3, KeyCode.Keypad4,
		KeyCode.Keypad5, KeyCode.Keypad6, KeyCode.Keypad7, KeyCode.Keypad8, KeyCode.Keypad9,
		KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow,
		KeyCode.Space, KeyCode.LeftShift, KeyCode.RightShift, KeyCode.LeftControl, KeyCode.RightControl,
		KeyCode.Comma, KeyCode.Period, KeyCode.Slash, KeyCode.Semicolon, KeyCode.Quote
	};
	
	public static QualityLevel DefaultLevel {
		get { return defaultLevel; }
		set {
			defaultLevel = value;
			// Reapplies the quality, which still prefers a stored value, so a new default takes
			// effect only when no quality has been saved.
			QualitySettings.currentLevel = Quality;
		}
	}
	private static QualityLevel defaultLevel = QualityLevel.Good;
	
	public static bool TextMessages {
		get { return GetBool(0); }
		set { SetBool(0, value); }
	}
	
	public static bool SoundEffects {
		get { return GetBool(1); }
		set { SetBool(1, value); }
	}
	
	public static bool FailureWarning {
		get { return GetBool(2); }
		set { SetBool(2, value); }
	}
	
	public static bool QuickPlayNoFail {
		get { return GetBool(3); }
		set { SetBool(3, value); }
	}
	
	public static bool SongDucking {
		get { return GetBool(4); }
		set { SetBool(4, value); }
	}
	
	public static bool QuickPlayRandom {
		get { return GetBool(5); }
		set { SetBool(5, value); }
	}
	
	public static string QuickPlayDifficulty {
		get { return PlayerPrefs.GetString(GameDataScript.SETTINGS_NAMES[6], DefaultSettings[6]); }
		set { PlayerPrefs.SetString(GameDataScript.SETTINGS_NAMES[6], value); }
	}
	
	public static QualityLevel Quality {
		get { return (QualityLevel)PlayerPrefs.GetInt(GameDataScript.SETTINGS_NAMES[7], (int)defaultLevel); }
		set { PlayerPrefs.SetInt(GameDataScript.SETTINGS_NAMES[7], (int)value); }
	}
	
	public static int Resolution {
		// 0 picks the first entry of the options view's resolution list.
		get { return PlayerPrefs.GetInt(GameDataScript.SETTINGS_NAMES[8], 0); }
		set { PlayerPrefs.SetInt(GameDataScript.SETTINGS_NAMES[8], value); }
	}
	
	public static KeyCode[] MappedKeyCodes {
		get {
			// With nothing stored, the split gives one empty entry. Any count other than the nine
			// defaults returns a copy of the defaults.
			string[] stored = PlayerPrefs.GetString(MAPPED_KEY_CODES, "").Split(',');
			if (stored.Length != DefaultKeyCodes.Length) {
				return (KeyCode[])DefaultKeyCodes.Clone();
			}
			KeyCode[] codes = new KeyCode[stored.Length];
			for (int i = 0; i < stored.Length; i++) {
				codes[i] = (KeyCode)int.Parse(stored[i]);
			}
			return codes;
		}
		set {
			string[] stored = new string[value.Length];
			for (int i = 0; i < value.Length; i++) {
				stored[i] = ((int)value[i]).ToString();
			}
			// Stored as, for example, "97,115" for A and S. Any length is written, but the getter
			// accepts only nine entries.
			PlayerPrefs.SetString(MAPPED_KEY_CODES, string.Join(",", stored));
		}
	}
	
	/// <summary>
	/// Gives short key names for display: None gives an empty string, Alpha3 gives "3", Keypad7
	/// gives "Num 7", UpArrow gives "Up", and other keys give their enum name.
	/// </summary>
	public static string GetStringFromCode(KeyCode code)
	{
		if (code == KeyCode.None) {
			return "";
		}
		if (code >= KeyCode.Alpha0 && code <= KeyCode.Alpha9) {
			return ((int)(code - KeyCode.Alpha0)).ToString();
		}
		if (code >= KeyCode.Keypad0 && code <= KeyCode.Keypad9) {
			return "Num " + (int)(code - KeyCode.Keypad0);
		}
		return code.ToString().Replace("Arrow", "");
	}
	
	private static bool GetBool(int index)
	{
		// A missing key falls back to the default text, and anything other than TrueString reads
		// as false.
		return PlayerPrefs.GetString(GameDataScript.SETTINGS_NAMES[index], DefaultSettings[index]) == TrueString;
	}
	
	private static void SetBool(int index, bool value)
	{
		PlayerPrefs.SetString(GameDataScript.SETTINGS_NAMES[index], value ? TrueString : FalseString);
	}
}
