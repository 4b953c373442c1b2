using UnityEngine;

/// <summary>
/// View is the base for GUI screens. It centers a window rect on a screen scaled to a fixed
/// native vertical resolution, draws the window background and then the view's contents.
/// </summary>
public partial class View : MonoBehaviour {

    public delegate void ActionCallBack();

    /// <summary>
    /// WindowRect is the rect of the window in native-resolution coordinates, computed each frame
    /// by GetWindowRect from the window size and the header height.
    /// </summary>
    protected Rect WindowRect;

    /// <summary>
    /// ContentRect is the rect where the child should fill (not all children do)
    /// </summary>
    protected Rect ContentRect;

    /// <summary>
    /// ButtonBarRect is a location on the screen where a row of buttons should go
    /// </summary>
    protected Rect ButtonBarRect;

    /// <summary>
    /// the rect for a single button
    /// </summary>
    protected Rect ButtonRect;

    /// <summary>
    /// The vertical resolution the GUI is laid out for; the GUI matrix scales it to the screen.
    /// </summary>
    static float nativeVerticalResolution = 800f;

    public static View GetSingletonViewOfType(GameObject gameObject, System.Type viewType) {
        View view = (View)FindObjectOfType(viewType);
        if (view == null) {
            view = (View)gameObject.AddComponent(viewType);
        }
        return view;
    }

    public int Depth;

    protected GUIStyle bgStyle = new GUIStyle();
    protected GUIStyle buttonStyle = new GUIStyle();

    /// <summary>
    /// windowWidth is the width of the window reserved by the GUI Controller,
    /// Commands and GUI Controllers can ignore this width.
    /// </summary>
    protected int windowWidth = 950;

    /// <summary>
    /// windowHeight is the height of the window reserved by the GUI Controller
    /// Commands and GUI Controllers can ignore this height
    /// </summary>
    protected int windowHeight = 650;

    protected static int HEADER_HEIGHT = 40;
    public bool Enabled = true;

    public bool usesTitleBackground = true;

    public bool usesBackground = true;

    /// <summary>
    /// When set, the next OnGUI call updates the styles and the layout, then clears the flag.
    /// </summary>
    public bool NeedsLayout = true;

    public string title = "";

    public string BackButtonLabel = "";

    public static Rect GetWindowRect(int windowWidth, int windowHeight, int titleOffset) {

        // The screen width is converted into native units at an 800-unit height; a 1920x1080
        // screen gives 800/1080*1920 = 1422.
        int nativeWidth = (int)(nativeVerticalResolution / Screen.height * Screen.width);
        int displayX = (nativeWidth - windowWidth) / 2;
        // titleOffset moves the window down without shrinking it, leaving room for the header
        // above it; 800-650 = 150, halved to 75, plus a 40 header gives y = 115.
        int displayY = ((int)nativeVerticalResolution - windowHeight) / 2 + titleOffset;

        return new Rect(displayX, displayY, windowWidth, windowHeight);
    }

    /// <summary>
    /// Returns a centered window rect without a title offset.
    /// </summary>
    public static Rect GetWindowRect(int windowWidth, int windowHeight) {
        return GetWindowRect(windowWidth, windowHeight, 0);
    }

    /// <summary>
    /// Sets the GUI matrix to scale from the native vertical resolution to the screen.
    /// </summary>
    public static void SetMatrix() {

        Vector3 position = new Vector3(0, 0, 0);
        Vector3 pivot = position;
        Quaternion rotation = Quaternion.identity;
        // Both axes use the height ratio, so aspect is kept and wider screens just show more
        // native width.
        Vector3 scale = new Vector3(Screen.height / nativeVerticalResolution, Screen.height / nativeVerticalResolution,
            1);
        GUI.matrix = Matrix4x4.TRS(pivot, rotation, scale);
    }

    public void SetSize(int width, int height) {
        windowWidth = width;
        windowHeight = height;
    }

    public virtual bool Visible {
        get { return enabled; }
        set {
            enabled = value;
        }
    }

    private bool inGroup;
    private bool useGUIGroup;
    public bool UseGUIGroup {
        get { return useGUIGroup; }
        // A change while drawing inside the group is ignored, so BeginGroup and EndGroup stay
        // paired within one OnGUI call; the layout is still flagged for redo.
        set {
            NeedsLayout = true;
            if (!inGroup) { useGUIGroup = value; }
        }
    }

    void OnGUI() {

        // The matrix is set before any rect is computed, because every rect here is in
        // native-resolution units.
        SetMatrix();

        int headerHeight = 0;
        if (usesTitleBackground) {
            headerHeight = HEADER_HEIGHT;
        }

        WindowRect = GetWindowRect(windowWidth, windowHeight, headerHeight);

        GUI.depth = Depth;
        bool wasEnabled = GUI.enabled;
        // The previous GUI.enabled is saved and put back at the end, so a disabled view does not
        // grey out GUI drawn after it.
        GUI.enabled = Enabled;

        if (usesTitleBackground) {
            if (Enabled) {
                GUIWindow.WindowBackgroundWithHeader(WindowRect, title, bgStyle);
            } else {
                GUIWindow.WindowBackgroundWithHeader(WindowRect, "", bgStyle);
            }
        } else if (usesBackground) {
            GUIWindow.WindowBackground(WindowRect, bgStyle);
        }

        // Styles are loaded before layout, because layout can depend on style sizes.
        if (NeedsLayout) {
            UpdateStyles();
            UpdateLayout();
            NeedsLayout = false;
        }

        if (useGUIGroup) {
            GUI.BeginGroup(WindowRect);
            inGroup = true;
        }

        DrawContents();

        if (useGUIGroup) {
            inGroup = false;
            GUI.EndGroup();
        }

        GUI.enabled = wasEnabled;
    }

    public virtual void DrawContents() {
    }

    public virtual void UpdateStyles() {
        bgStyle = MenuGUIAssets.Singleton.menuSkin.FindStyle("GuiWindow");
        buttonStyle = MenuGUIAssets.Singleton.menuSkin.FindStyle("BlackButton");
    }
}
