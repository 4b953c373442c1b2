/*
 * Draws a loading pop-up: a centred row of pill images with a three-pill highlight that sweeps
 * left to right, plus an optional button underneath. Awake sets up sizes, labels and textures,
 * then DrawContents redraws the pills from Time.time and fires ButtonPressCallBack when the button
 * is clicked.
 */
using System;
using UnityEngine;

public class LoadingView : PopUpView 
{
	private Texture2D[] LoadingPills;
	public ActionCallBack ButtonPressCallBack;
	
	private int pillHeight = 50;
	private int pillCount = 18;
	private int pillGap = 7;
	
	private float pillScale = .6f;
	private float pillPeriod = 3.0f;

    public string ButtonLabel = "";

	private void Awake()
	{
		windowWidth = 600;
		windowHeight = 300;
        ButtonLabel = StringAssets.GetString(StringAssets.STRING.CANCEL);
        title = StringAssets.GetString(StringAssets.STRING.LOADING);
		LoadingPills = MenuGUIAssets.Singleton.LoadingPills;
		// Scales pills to a fixed 50 pixel height; for example, a 100 pixel texture gives a scale
		// of 0.5.
		pillScale = (float)pillHeight / (float)LoadingPills[0].height;
    }
	
	public override void DrawContents()
	{
		// Left edge of the whole row, so the row is centred: half of 18 scaled widths plus 17
		// gaps, taken from the window's centre.
		float pillX = WindowRect.x + (WindowRect.width/2) - 
			((LoadingPills[0].width * pillScale * pillCount) + ((pillCount - 1) * pillGap)) / 2 ;
		float pillY = WindowRect.y + (WindowRect.height/2) - (LoadingPills[0].height * pillScale);
		
		Rect pillRect = new Rect(0, pillY, LoadingPills[0].width * pillScale, LoadingPills[0].height * pillScale);
		
		// Which head pill
		int head = (int)Mathf.Floor( pillCount * (Time.time % pillPeriod)/pillPeriod);
		// Body and tail trail one and two slots behind the head and wrap around; a head of 0 gives
		// a body of 17 and a tail of 16.
		int body = head != 0 ? head - 1 : pillCount - 1;
		int tail = body != 0 ? body - 1 : pillCount - 1;
		
		for( int i = 0; i < pillCount; i++ ){
			int pillIndex = 0;
			if( head == i ){
				pillIndex = 3;
			}else if( body == i ){
				pillIndex = 2;
			}else if( tail == i ){
				pillIndex = 1;
			}
			pillRect.x = pillX + i * ( pillGap + LoadingPills[0].width * pillScale);
			// Texture 3 marks the head, 2 the body, 1 the tail and 0 every other pill, so
			// LoadingPills needs at least four entries.
			GUI.DrawTexture(pillRect, LoadingPills[pillIndex] ); 
		}

        // An empty label hides the button entirely.
        if (!ButtonLabel.Equals(""))
        {
            Rect buttonRect = new Rect(WindowRect.x + WindowRect.width / 2 - MenuGUIAssets.Singleton.buttonImage.width / 2, WindowRect.y + WindowRect.height - 2 * MenuGUIAssets.Singleton.buttonImage.height,
			MenuGUIAssets.Singleton.buttonImage.width, MenuGUIAssets.Singleton.buttonImage.height);

            GUIStyle blackButtonStyle = MenuGUIAssets.Singleton.menuSkin.FindStyle("BlackButton");
            if (GUI.Button(buttonRect, ButtonLabel, blackButtonStyle))
            {
                if (ButtonPressCallBack != null)
                {
                    ButtonPressCallBack();
                }
            }
        }

	}

}
