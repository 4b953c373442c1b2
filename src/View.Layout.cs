using UnityEngine;

/// <summary>
/// Layout of the window's parts: a content area above a bar of buttons, in window coordinates
/// when the view draws inside a GUI group.
/// </summary>
public partial class View {

    protected const int LayoutPadding = 20;

    public virtual void UpdateLayout() {
        float buttonWidth = 180;
        float buttonHeight = 50;
        if (buttonStyle != null && buttonStyle.normal.background != null) {
            buttonWidth = buttonStyle.normal.background.width;
            buttonHeight = buttonStyle.normal.background.height;
        }
        Rect window = useGUIGroup ? new Rect(0, 0, WindowRect.width, WindowRect.height) : WindowRect;
        ButtonBarRect = new Rect(window.x + LayoutPadding, window.y + window.height - LayoutPadding - buttonHeight, window.width - 2 * LayoutPadding, buttonHeight);
        ButtonRect = new Rect(0, 0, buttonWidth, buttonHeight);
        ContentRect = new Rect(window.x + LayoutPadding, window.y + LayoutPadding, window.width - 2 * LayoutPadding, ButtonBarRect.y - window.y - 2 * LayoutPadding);
    }
}
