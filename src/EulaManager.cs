/*
 * Shows a license agreement screen until the player has accepted it once. Awake either parses the
 * agreement into a list of header and paragraph nodes or, when the acceptance flag is already
 * stored in PlayerPrefs, loads nextScene straight away. OnGUI draws the list in a scroll view with
 * two buttons: accepting stores the flag and loads nextScene, declining quits the application.
 */
using UnityEngine;
using System.Collections;
using System;

public class EulaManager : MonoBehaviour
{
        public GUIStyle TitleStyle;
        public GUIStyle HeaderStyle;
        public GUIStyle ParagraphStyle;
        public GUIStyle ButtonStyle;

	    ArrayList eulaList;
	    public string nextScene = ConstValue.SONIC_SPLASH;
	
		float paddingSize=20f;
        Vector2 scrollPosition;
        private bool showEula=true;
	
		/// <summary>
		/// GetInt returns 0 for a missing key, so renaming this key makes every player see the
		/// agreement again.
		/// </summary>
		private const string AgreedToEulaKey = "AgreedToEula0";

        void Awake()
        {
                eulaList = new ArrayList();
                if (PlayerPrefs.GetInt(AgreedToEulaKey) == 0)
                {
                        try
                        {
							// On a parse failure only a log line is written; the screen still
							// shows, with whatever nodes the list holds.
							EulaXMLParser.ParseEulaXML(StringAssets.EulaXMLString, eulaList);
						}
						catch
						{
							Debug.Log("Could not load eula");
						}
                }
                else
                {
                        EulaAccepted();
                }
        }
       
        void Start ()
        {
        }
       
        // Update is called once per frame
        void Update ()
        {
        }
       
        void EulaAccepted()
        {
                // Cleared first so OnGUI draws nothing more while the level change takes effect.
                showEula = false;
                Application.LoadLevel(nextScene);
        }
       
        void OnGUI()
        {
                if (showEula)
                {                        
					// With padding 20 on a 1280x720 screen the area starts at (20,20) and is
					// 1240x680.
					Rect eulaRect=new Rect(paddingSize, paddingSize, Screen.width-2f*(paddingSize), Screen.height-2f*(paddingSize));
                        GUILayout.BeginArea(eulaRect);
                       
                        GUILayout.Label("License Agreement", TitleStyle);
                        GUILayout.Label("Please review the license terms before proceeding.");
                        GUILayout.Space(10);
		
                        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
                        GUILayout.BeginVertical();
                        foreach (EulaXMLParser.ContentNode obj in eulaList) {
							// Empty content is skipped, and node types other than PARAGRAPH and
							// HEADER fall through the switch without drawing.
							if(!"".Equals(obj.Content)){
								switch(obj.Type){
									case(EulaXMLParser.ContentNode.ContentType.PARAGRAPH):
										GUILayout.Label(obj.Content, ParagraphStyle);	
									break;
									case(EulaXMLParser.ContentNode.ContentType.HEADER):
										GUILayout.Label(obj.Content, HeaderStyle);
									break;									
								}
							}
						}
						GUILayout.EndVertical();
						
                        GUILayout.EndScrollView();
                        
                        GUILayout.Space(10);
		
                        GUILayout.BeginHorizontal();
                        if (GUILayout.Button("I Accept"))
                        {
                                PlayerPrefs.SetInt(AgreedToEulaKey, 1);
                                EulaAccepted();
                        }
                        if (GUILayout.Button("I Decline"))
                        {
                                Application.Quit();
                        }
		
                        GUILayout.EndHorizontal();
                        GUILayout.EndArea();
                }
        }
}
