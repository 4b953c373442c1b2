/*
 * A pop-up that shows a looping loader movie while the state is ANALYZING, and otherwise shows
 * CompletionMessage. The lastfm image is added below the message only for FINGERPRINTED. Change
 * state through the State setter, because that setter starts and stops the shared movie; the
 * button forwards presses to ButtonPressed.
 */
using UnityEngine;

public class AnalyzingView : PopUpView
{
	public string CompletionMessage = "";

	public enum STATE {
		ANALYZING, FINGERPRINTED, NONFINGERPRINTED
	}

	public ActionCallBack ButtonPressed;

	public string ButtonLabel;

	private STATE state;

	private Rect buttonRect;

	private Rect messageRect;

	private Rect lastfmRect;

	private void Awake()
	{
		windowWidth = 600;
		windowHeight = 400;

		// Sets looping on the movie texture held by the shared assets, not on a copy.
		MenuGUIAssets.Singleton.loaderTexture.loop = true;

		UseGUIGroup = true;
	}
	
	public override void UpdateLayout()
	{
		base.UpdateLayout();
		// Centres the button on the button bar's row. The message area stops 60 pixels early,
		// leaving room for a 120 by 50 image centred below it; a 600-wide window gives that image
		// x = 240.
		buttonRect = new Rect((windowWidth - ButtonRect.width) / 2, ButtonBarRect.y, ButtonRect.width, ButtonRect.height);
		messageRect = new Rect(ContentRect.x, ContentRect.y, ContentRect.width, ContentRect.height - 60);
		lastfmRect = new Rect((windowWidth - 120) / 2, messageRect.y + messageRect.height, 120, 50);
	}
	
	public override void DrawContents()
	{
		GUI.skin = MenuGUIAssets.Singleton.menuSkin;
		if (GUI.Button(buttonRect, ButtonLabel)) {
			if (ButtonPressed != null) ButtonPressed();
		}
		
		if (state == STATE.ANALYZING) {
			GUI.DrawTexture(messageRect, MenuGUIAssets.Singleton.loaderTexture);
		}
		else {
			GUI.Label(messageRect, CompletionMessage);

			if (state == STATE.FINGERPRINTED) {
				GUI.DrawTexture(lastfmRect, MenuGUIAssets.Singleton.lastfmTexture);
			}
		}
	}

	public STATE State
	{
		get { return state; }
		set
		{
			state = value;
			// Only ANALYZING plays the loader; FINGERPRINTED and NONFINGERPRINTED stop it.
			if (state == STATE.ANALYZING) {
				MenuGUIAssets.Singleton.loaderTexture.Play();
			}
			else {
				MenuGUIAssets.Singleton.loaderTexture.Stop();
			}
		}
	}
}
