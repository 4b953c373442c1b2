/*
 * A dialog with a title, a message and up to four buttons chosen by a flag combination. Setting
 * DialogButton splits the flags into a list ordered OK, CANCEL, YES, NO. DrawContents lays out the
 * title and message from the skin style margins and spaces the buttons evenly along the bottom. It
 * then reports the pressed button to DialogButtonPressCallBack. The button labels are static, so
 * changing one changes it for every dialog.
 */
using UnityEngine;

public class DialogView : PopUpView
{
	public const int DialogWidth = 400;
	public const int DialogHeight = 250;
	public const int TitleHeight = 40;
	
    public static string OkButtonLabel = "OK";
    public static string CancelButtonLabel = "CANCEL";
	public static string YesButtonLabel = "YES";
    public static string NoButtonLabel = "NO";

	/// <summary>
	/// Bit flags: values combine, as YES_NO does, and each set bit becomes one button.
	/// </summary>
	public enum DIALOG_BUTTON {
		NONE = 0,
		OK = 1,
		CANCEL = 2,
		YES = 4,
		NO = 8,
		YES_NO = YES | NO
	}
	
	public delegate void DialogButtonPressCallBackDelegate(DIALOG_BUTTON button);
	
	public DialogButtonPressCallBackDelegate DialogButtonPressCallBack = null;
	
	public string DialogTitle = "";
	public string DialogMessage = "";
	
	/// <summary>
	/// The number of valid entries at the start of dialogButtons; the array itself can be longer.
	/// </summary>
	private int dialogButtonsLength = 0;
    private DIALOG_BUTTON[] dialogButtons = new DIALOG_BUTTON[0];
	
	private void Awake()
	{
		windowWidth = DialogWidth;
		windowHeight = DialogHeight;
		
		usesTitleBackground = false;
		usesBackground = true;
	}
	
	private void Update()
	{
	}

	public DIALOG_BUTTON DialogButton {
		set {
            // NONE clears the buttons. Otherwise bits 0 to 3 are read from low to high, so order
            // is fixed regardless of how the value was built. YES_NO (12, binary 1100) gives YES
            // then NO, and bits above the fourth are ignored.
            if (value == DIALOG_BUTTON.NONE) {
                dialogButtons = new DIALOG_BUTTON[0];
				dialogButtonsLength = 0;
            } else {
                // Sized for all four flags; only the first dialogButtonsLength slots are filled.
                dialogButtons = new DIALOG_BUTTON[4];
				dialogButtonsLength = 0;
                for (int i = 0; i < 4; ++i) {
                    if (((int)value >> i & 0x1) == 1) {
                        dialogButtons[dialogButtonsLength] = (DIALOG_BUTTON)(1<<i);
						++dialogButtonsLength;
                    }
                }
            }
		}
	}
	
	public override void DrawContents()
	{
		GUI.skin = MenuGUIAssets.Singleton.menuSkin;
		
        GUIStyle titleStyle = GUI.skin.FindStyle("DialogTitleLabel");
		GUIStyle messageStyle = GUI.skin.FindStyle("DialogMessageLabel");
		
        Rect titleRect = new Rect(
                    WindowRect.x + titleStyle.margin.left, 
                    WindowRect.y + titleStyle.margin.top, 
                    WindowRect.width - titleStyle.margin.left - titleStyle.margin.right, 
                    TitleHeight
                );
		
        // Uses the skin button's normal background texture for size and places the button's bottom
        // a margin above the window bottom. The skin's button must therefore have a normal
        // background texture.
        Rect buttonRect = new Rect(
                    0, // These x coordinate is just a temporary thing here 
                    WindowRect.y+WindowRect.height-GUI.skin.button.normal.background.height - GUI.skin.button.margin.bottom, 
                    GUI.skin.button.normal.background.width,
                    GUI.skin.button.normal.background.height
                );
        
		// The message fills the gap between the bottom of the title and the top of the buttons.
		Rect messageRect = new Rect(
                    WindowRect.x + messageStyle.margin.left, 
                    titleRect.y+titleRect.height,
                    WindowRect.width - messageStyle.margin.left - messageStyle.margin.right, 
                    buttonRect.y - titleRect.y - titleRect.height
                );
		
		GUI.Label(titleRect, DialogTitle, GUI.skin.FindStyle("DialogTitleLabel"));
		GUI.Label(messageRect, DialogMessage, GUI.skin.FindStyle("DialogMessageLabel"));
		
        for (int i = 0; i < dialogButtonsLength; ++i) {
            // Each button gets an equal share of the width and is centred in it. A 400-wide window
            // with two 120-wide buttons gives shares of 200 and offsets of 40 and 240.
            float buttonSpace = WindowRect.width / dialogButtonsLength;
            buttonRect.x = WindowRect.x + buttonSpace * i + (buttonSpace - GUI.skin.button.normal.background.width) / 2;

            // OK is the label for any value not matched in the switch below.
            string label = OkButtonLabel;

            switch (dialogButtons[i]) {
                case DIALOG_BUTTON.OK:
                    label = OkButtonLabel;
				break;
                case DIALOG_BUTTON.CANCEL:
                    label = CancelButtonLabel;
				break;
                case DIALOG_BUTTON.YES:
                    label = YesButtonLabel;
                break;
                case DIALOG_BUTTON.NO:
                    label = NoButtonLabel;
                break;
            }
            // The callback gets the single flag of the pressed button; without a callback the
            // click does nothing.
            if (GUI.Button(buttonRect, label) && DialogButtonPressCallBack != null) {
                DialogButtonPressCallBack(dialogButtons[i]);
            }
        }
	}
}
