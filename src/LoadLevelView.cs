/*
 * Finds the scene's GameDataScript, or creates one on a new object, when the view starts, and each
 * frame copies the first nine settings names into a local array.
 */
using UnityEngine;

public class LoadLevelView : MonoBehaviour 
{
	public GUISkin 	guiSkin;
	private Rect 	WindowRec;
	public GUIStyle bigFontStyles;
	public GUIStyle smallFontStyles;	
	public Texture2D buttonImage;
	private GameDataScript gameDataScript;
	public Texture2D bgImage;
	private int count = 0;
	private float nativeVerticalResolution = 800;
	private int windowWidth = 800;
	private int windowHeight = 600; 
	
	
	
	void Start(){
		gameDataScript = (GameDataScript)FindObjectOfType(typeof(GameDataScript));
		if(!gameDataScript){
            GameObject newGameObj = new GameObject("GlobalObject");
            gameDataScript = (GameDataScript)newGameObj.AddComponent(typeof(GameDataScript));	
		}
	}	
	
	void Update(){
		// Reading indices 0 to 8 needs GameDataScript.SETTINGS_NAMES to hold at least nine
		// entries, or this throws.
		string[] names = new string[9];
		for( int i = 0; i < 9; i++ ){
			names[i] = GameDataScript.SETTINGS_NAMES[i];
		}
	}
}
