// Stand-in for Unity's immediate-mode GUI (UnityEngine is absent): the IMGUI event model (OnGUI once per event
// with Event.current; buttons act on mouse up over the control that took the mouse down through
// GUIUtility.hotControl), GUI.matrix and groups, a two-pass GUILayout, and a record of each repaint's controls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Ignore = 11, Used = 12 }
	public enum FocusType { Native, Keyboard, Passive }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public sealed partial class Event
	{
		public EventType type;
		internal Vector2 screenMouse;
		public int button, clickCount;
		public KeyCode keyCode;
		public char character;
		public Vector2 delta;
		public bool shift, control, alt, command;
		public Event() { }
		public Event(Event other) { type = other.type; screenMouse = other.screenMouse; button = other.button; clickCount = other.clickCount; keyCode = other.keyCode; character = other.character; delta = other.delta; shift = other.shift; control = other.control; alt = other.alt; command = other.command; }
		public static Event current { get; set; }
		public Vector2 mousePosition { get { return GUIState.ToLocal(screenMouse); } set { screenMouse = GUIState.ToScreen(value); } }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type <= EventType.MouseDrag; } }
		public void Use() { type = EventType.Used; }
	}

	public partial class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
		internal RectOffset Copy() { return new RectOffset(left, right, top, bottom); }
	}

	public partial class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
		internal GUIStyleState Copy() { return new GUIStyleState { background = background, textColor = textColor }; }
	}

	public partial class GUIContent
	{
		public string text = "", tooltip = "";
		public Texture image;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
		public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip; }
		public GUIContent(string text, Texture image, string tooltip) { this.text = text; this.image = image; this.tooltip = tooltip; }
		public GUIContent(GUIContent src) { text = src.text; image = src.image; tooltip = src.tooltip; }
		public static GUIContent none { get { return new GUIContent(""); } }
	}

	public partial class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState(),
			onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
		public RectOffset border = new RectOffset(), margin = new RectOffset(), padding = new RectOffset();
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap, stretchWidth = true, stretchHeight;
		public float fixedWidth, fixedHeight;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name; normal = other.normal.Copy(); hover = other.hover.Copy(); active = other.active.Copy(); focused = other.focused.Copy();
			onNormal = other.onNormal.Copy(); onHover = other.onHover.Copy(); onActive = other.onActive.Copy(); onFocused = other.onFocused.Copy();
			border = other.border.Copy(); margin = other.margin.Copy(); padding = other.padding.Copy();
			fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
			stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
		}
		public static GUIStyle none { get { return new GUIStyle { name = "none", stretchWidth = false }; } }
		public static implicit operator GUIStyle(string str) { GUIStyle s = GUI.skin.FindStyle(str); if (s == null) { Debug.LogError("Unable to find style '" + str + "' in skin '" + GUI.skin.name + "' " + (Event.current == null ? "" : Event.current.type.ToString())); return none; } return s; }
		public float lineHeight { get { return Mathf.Round((fontSize > 0 ? fontSize : 13) * 1.3f); } }
		float CharWidth { get { return (fontSize > 0 ? fontSize : 13) * 0.55f; } }
		public Vector2 CalcSize(GUIContent content)
		{
			float w = 0, h = 0;
			if (content.image != null) { w = content.image.width; h = content.image.height; }
			if (!string.IsNullOrEmpty(content.text))
			{
				string[] lines = content.text.Split('\n');
				w += lines.Max(l => l.Length) * CharWidth; h = Mathf.Max(h, lines.Length * lineHeight);
			}
			w += padding.horizontal; h += padding.vertical;
			return new Vector2(fixedWidth > 0 ? fixedWidth : w, fixedHeight > 0 ? fixedHeight : h);
		}
		public float CalcHeight(GUIContent content, float width)
		{
			if (fixedHeight > 0) return fixedHeight;
			float h = content.image != null ? content.image.height : 0;
			if (!string.IsNullOrEmpty(content.text))
			{
				float inner = Mathf.Max(width - padding.horizontal, CharWidth);
				int lines = 0;
				// Wrapping here counts characters against the width rather than breaking at words
				// as Unity does. With fontSize 0, a 40-character line in an inner width of 150
				// needs 40 × 7.15 = 286, so ceil(1.91) = 2 lines, giving a height of 34 plus the
				// vertical padding.
				foreach (string l in content.text.Split('\n')) lines += wordWrap ? Math.Max(1, (int)Math.Ceiling(l.Length * CharWidth / inner)) : 1;
				h = Mathf.Max(h, lines * lineHeight);
			}
			return h + padding.vertical;
		}
		public override string ToString() { return name; }
	}

	public partial class GUISkin : Object
	{
		public GUIStyle box, button, toggle, label, textField, textArea, window, horizontalSlider, horizontalSliderThumb, verticalSlider, verticalSliderThumb,
			horizontalScrollbar, horizontalScrollbarThumb, horizontalScrollbarLeftButton, horizontalScrollbarRightButton,
			verticalScrollbar, verticalScrollbarThumb, verticalScrollbarUpButton, verticalScrollbarDownButton, scrollView;
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUISkin()
		{
			name = "GameSkin";
			box = S("box", true, false); button = S("button", true, false); toggle = S("toggle", false, false); label = S("label", true, true);
			textField = S("textfield", true, false); textArea = S("textarea", true, true); window = S("window", true, true);
			horizontalSlider = S("horizontalslider", true, false); horizontalSliderThumb = S("horizontalsliderthumb", false, false);
			verticalSlider = S("verticalslider", false, false); verticalSliderThumb = S("verticalsliderthumb", false, false);
			horizontalScrollbar = S("horizontalscrollbar", true, false); horizontalScrollbarThumb = S("horizontalscrollbarthumb", false, false);
			horizontalScrollbarLeftButton = S("horizontalscrollbarleftbutton", false, false); horizontalScrollbarRightButton = S("horizontalscrollbarrightbutton", false, false);
			verticalScrollbar = S("verticalscrollbar", false, false); verticalScrollbarThumb = S("verticalscrollbarthumb", false, false);
			verticalScrollbarUpButton = S("verticalscrollbarupbutton", false, false); verticalScrollbarDownButton = S("verticalscrollbardownbutton", false, false);
			scrollView = S("scrollview", true, true);
			button.alignment = box.alignment = TextAnchor.MiddleCenter; button.padding = new RectOffset(6, 6, 3, 3); box.padding = new RectOffset(4, 4, 4, 4);
			textField.padding = new RectOffset(3, 3, 3, 3); label.padding = new RectOffset(0, 0, 3, 3); button.margin = label.margin = textField.margin = toggle.margin = new RectOffset(4, 4, 4, 4);
		}
		static GUIStyle S(string name, bool stretchW, bool wrap) { return new GUIStyle { name = name, stretchWidth = stretchW, wordWrap = wrap }; }
		IEnumerable<GUIStyle> All()
		{
			return new[] { box, button, toggle, label, textField, textArea, window, horizontalSlider, horizontalSliderThumb, verticalSlider, verticalSliderThumb,
				horizontalScrollbar, horizontalScrollbarThumb, horizontalScrollbarLeftButton, horizontalScrollbarRightButton, verticalScrollbar,
				verticalScrollbarThumb, verticalScrollbarUpButton, verticalScrollbarDownButton, scrollView }.Concat(customStyles ?? new GUIStyle[0]).Where(s => s != null);
		}
		public GUIStyle FindStyle(string styleName) { return All().FirstOrDefault(s => string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)); }
	}

	public sealed partial class GUILayoutOption
	{
		internal enum T { Width, MaxWidth, MaxHeight }
		internal T type; internal float value;
		internal GUILayoutOption(T type, float value) { this.type = type; this.value = value; }
	}

	// What a repaint drew: kind, text, texture or style name, rect on the screen.
	public sealed class GUIRecord
	{
		public string kind, text, look, image;
		public Rect rect;
		public bool enabled, on;
		public override string ToString()
		{
			return kind + (text != null ? " \"" + text.Replace("\n", "\\n") + "\"" : "") + (string.IsNullOrEmpty(look) ? "" : " [" + look + "]") + (image != null && (look == null || !look.StartsWith("image ")) ? " bg " + image : "") + (on ? " (on)" : "") + (enabled ? "" : " (disabled)")
				+ string.Format(" ({0:0},{1:0} {2:0}x{3:0})", rect.x, rect.y, rect.width, rect.height);
		}
	}

	internal static class GUIState
	{
		internal static Matrix4x4 matrix = Matrix4x4.identity;
		internal static readonly List<Vector2> offsets = new List<Vector2>();
		internal static readonly List<Rect> clips = new List<Rect>();
		internal static Vector2 offset;
		internal static int idBase, idNext;
		internal static List<GUIRecord> drawing = new List<GUIRecord>();
		internal static bool firstTextField;
		internal static List<char> typed = new List<char>();

		internal static Vector2 ToScreen(Vector2 local) { return matrix.MultiplyPoint3x4(local + offset); }
		internal static Vector2 ToLocal(Vector2 screen) { return (Vector2)matrix.inverse.MultiplyPoint3x4(screen) - offset; }
		internal static Rect ScreenRect(Rect r)
		{
			Vector2 a = ToScreen(new Vector2(r.x, r.y)), b = ToScreen(new Vector2(r.xMax, r.yMax));
			return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
		}
		internal static Rect Clip { get { return clips.Count > 0 ? clips[clips.Count - 1] : new Rect(-1E6f, -1E6f, 2E6f, 2E6f); } }
		internal static bool Visible(Rect screen) { Rect c = Clip; return screen.xMax > c.x && screen.x < c.xMax && screen.yMax > c.y && screen.y < c.yMax; }
		internal static bool Hit(Rect r)
		{
			Rect s = ScreenRect(r);
			Event e = Event.current;
			return GUI.enabled && Clip.Contains(e.screenMouse) && s.Contains(e.screenMouse);
		}
		internal static void Push(Rect r, Vector2 inner)
		{
			Rect s = ScreenRect(r), c = Clip;
			float x = Mathf.Max(s.x, c.x), y = Mathf.Max(s.y, c.y);
			clips.Add(new Rect(x, y, Mathf.Max(0, Mathf.Min(s.xMax, c.xMax) - x), Mathf.Max(0, Mathf.Min(s.yMax, c.yMax) - y)));
			offsets.Add(offset);
			offset += new Vector2(r.x, r.y) + inner;
		}
		internal static void Pop()
		{
			if (offsets.Count == 0) { Debug.LogError("You are ending more GUIClips than you are beginning"); return; }
			offset = offsets[offsets.Count - 1]; offsets.RemoveAt(offsets.Count - 1); clips.RemoveAt(clips.Count - 1);
		}
		internal static void Record(string kind, Rect r, GUIContent c, GUIStyle style, bool on = false)
		{
			if (Event.current == null || Event.current.type != EventType.Repaint) return;
			Rect s = ScreenRect(r);
			if (!Visible(s)) return;
			Texture img = c != null && c.image != null ? c.image : style != null ? style.normal.background : null;
			string image = img == null ? null : string.IsNullOrEmpty(img.name) ? img.GetType().Name : img.name;
			string look = c != null && c.image != null ? "image " + image : null;
			if (style != null && !string.IsNullOrEmpty(style.name)) look = look == null ? style.name : look + ", " + style.name;
			drawing.Add(new GUIRecord { kind = kind, image = image, text = c == null || string.IsNullOrEmpty(c.text) ? (kind == "Button" || kind == "Label" || kind == "Box" || kind == "TextField" ? "" : null) : c.text, look = look, rect = s, enabled = GUI.enabled, on = on });
		}
		internal static void Reset(int behaviourId)
		{
			matrix = Matrix4x4.identity; offsets.Clear(); clips.Clear(); offset = Vector2.zero;
			idBase = (behaviourId % 100000) * 10000; idNext = 0;
			GUI.color = GUI.backgroundColor = GUI.contentColor = Color.white; GUI.enabled = true; GUI.changed = false; GUI.skin = null;
			GUILayoutUtility.Begin(behaviourId);
		}
	}

	public static partial class GUIUtility
	{
		public static int hotControl, keyboardControl;
		/// <summary>
		/// The FocusType is ignored in this stub. An id is the behaviour's base (set by Reset) plus
		/// a count that restarts with each OnGUI call: behaviour 123456 gets base 23456 × 10000 =
		/// 234560000, and its third control gets 234560003. So a control keeps its id across events
		/// only if the same controls are made in the same order, as Unity also requires.
		/// </summary>
		public static int GetControlID(FocusType focus) { return GUIState.idBase + ++GUIState.idNext; }
	}

	public static partial class GUI
	{
		static GUISkin skinValue, defaultSkin;
		public static GUISkin skin { get { return skinValue ?? (defaultSkin ?? (defaultSkin = new GUISkin { name = "BuiltinSkin" })); } set { skinValue = value; } }
		public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
		public static bool enabled = true, changed;
		public static int depth;
		public static Matrix4x4 matrix { get { return GUIState.matrix; } set { GUIState.matrix = value; } }

		static GUIContent C(string t) { return new GUIContent(t ?? ""); }
		static GUIContent C(Texture t) { return new GUIContent(t); }

		public static void Label(Rect r, string text) { Label(r, text, skin.label); }
		public static void Label(Rect r, string text, GUIStyle style) { GUIState.Record("Label", r, C(text), style); }

		public static void Box(Rect r, string text) { Box(r, C(text), skin.box); }
		public static void Box(Rect r, Texture image) { Box(r, C(image), skin.box); }
		public static void Box(Rect r, string text, GUIStyle style) { Box(r, C(text), style); }
		public static void Box(Rect r, GUIContent content, GUIStyle style) { GUIState.Record("Box", r, content, style); }

		public static void DrawTexture(Rect r, Texture image) { DrawTexture(r, image, ScaleMode.StretchToFill, true, 0); }
		public static void DrawTexture(Rect r, Texture image, ScaleMode scaleMode) { DrawTexture(r, image, scaleMode, true, 0); }
		public static void DrawTexture(Rect r, Texture image, ScaleMode scaleMode, bool alphaBlend) { DrawTexture(r, image, scaleMode, alphaBlend, 0); }
		/// <summary>
		/// scaleMode, alphaBlend and imageAspect are ignored in this stub, which records the whole
		/// rect, unlike Unity, which fits the image inside the rect according to the scale mode.
		/// </summary>
		public static void DrawTexture(Rect r, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
		{
			if (image == null) { if (Event.current != null && Event.current.type == EventType.Repaint) Debug.LogError("ArgumentException: null texture passed to GUI.DrawTexture"); return; }
			GUIState.Record("Texture", r, C(image), null);
		}

		public static bool Button(Rect r, string text) { return Button(r, text, skin.button); }
		public static bool Button(Rect r, string text, GUIStyle style) { return DoButton(GUIUtility.GetControlID(FocusType.Native), r, C(text), style, "Button", false); }

		internal static bool DoButton(int id, Rect r, GUIContent content, GUIStyle style, string kind, bool on)
		{
			Event e = Event.current;
			switch (e.type)
			{
				case EventType.MouseDown:
					if (GUIState.Hit(r)) { GUIUtility.hotControl = id; e.Use(); }
					break;
				case EventType.MouseUp:
					if (GUIUtility.hotControl == id)
					{
						GUIUtility.hotControl = 0; e.Use();
						if (GUIState.Hit(r)) { changed = true; return true; }
					}
					break;
				case EventType.Repaint:
					GUIState.Record(kind, r, content, style, on);
					break;
			}
			return false;
		}

		public static bool Toggle(Rect r, bool value, string text) { return Toggle(r, value, C(text), skin.toggle); }
		public static bool Toggle(Rect r, bool value, Texture image) { return Toggle(r, value, C(image), skin.toggle); }
		public static bool Toggle(Rect r, bool value, GUIContent content) { return Toggle(r, value, content, skin.toggle); }
		public static bool Toggle(Rect r, bool value, string text, GUIStyle style) { return Toggle(r, value, C(text), style); }
		public static bool Toggle(Rect r, bool value, Texture image, GUIStyle style) { return Toggle(r, value, C(image), style); }
		public static bool Toggle(Rect r, bool value, GUIContent content, GUIStyle style)
		{
			return DoButton(GUIUtility.GetControlID(FocusType.Native), r, content, style, "Toggle", value) ? !value : value;
		}

		public static string TextField(Rect r, string text) { return TextField(r, text, -1, skin.textField); }
		public static string TextField(Rect r, string text, int maxLength) { return TextField(r, text, maxLength, skin.textField); }
		public static string TextField(Rect r, string text, GUIStyle style) { return TextField(r, text, -1, style); }
		public static string TextField(Rect r, string text, int maxLength, GUIStyle style)
		{
			int id = GUIUtility.GetControlID(FocusType.Keyboard);
			text = text ?? "";
			Event e = Event.current;
			// With no control focused, the first text field made while GUIState.firstTextField is
			// set counts as focused in this stub. Unity gives a field keyboard focus only when it
			// is clicked or focused by code.
			bool focused = GUIUtility.keyboardControl == id || (GUIUtility.keyboardControl == 0 && GUIState.firstTextField);
			GUIState.firstTextField = false;
			switch (e.type)
			{
				case EventType.MouseDown:
					if (GUIState.Hit(r)) { GUIUtility.keyboardControl = id; e.Use(); }
					break;
				case EventType.KeyDown:
					if (!focused || !enabled) break;
					// Editing in this stub only removes the last character on Backspace or appends
					// a printable character at the end. Unity also keeps a cursor and a selection
					// and handles arrow keys, deletion and pasting.
					if (e.keyCode == KeyCode.Backspace) { if (text.Length > 0) text = text.Substring(0, text.Length - 1); }
					else if (e.character >= ' ' && (maxLength < 0 || text.Length < maxLength)) text += e.character;
					else break;
					GUIUtility.keyboardControl = id; changed = true; e.Use();
					break;
				case EventType.Repaint:
					GUIState.Record("TextField", r, C(text), style, focused);
					break;
			}
			return text;
		}

		public static void BeginGroup(Rect r) { BeginGroup(r, GUIContent.none, GUIStyle.none); }
		public static void BeginGroup(Rect r, string text) { BeginGroup(r, C(text), GUIStyle.none); }
		public static void BeginGroup(Rect r, Texture image) { BeginGroup(r, C(image), GUIStyle.none); }
		public static void BeginGroup(Rect r, GUIContent content) { BeginGroup(r, content, GUIStyle.none); }
		public static void BeginGroup(Rect r, GUIStyle style) { BeginGroup(r, GUIContent.none, style); }
		public static void BeginGroup(Rect r, string text, GUIStyle style) { BeginGroup(r, C(text), style); }
		public static void BeginGroup(Rect r, Texture image, GUIStyle style) { BeginGroup(r, C(image), style); }
		public static void BeginGroup(Rect r, GUIContent content, GUIStyle style)
		{
			if ((content.image != null || !string.IsNullOrEmpty(content.text)) || (style != null && style.normal.background != null)) GUIState.Record("Group", r, content, style);
			GUIState.Push(r, Vector2.zero);
		}
		public static void EndGroup() { GUIState.Pop(); }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return BeginScrollView(position, scrollPosition, viewRect, false, false); }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			return BeginScrollView(position, scrollPosition, viewRect, alwaysShowHorizontal, alwaysShowVertical, skin.horizontalScrollbar, skin.verticalScrollbar);
		}
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
		{
			return BeginScrollView(position, scrollPosition, viewRect, false, false, horizontalScrollbar, verticalScrollbar);
		}
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
		{
			Event e = Event.current;
			// This stub draws no scrollbars and moves 20 units per wheel step, and only
			// vertically, unlike Unity, which also draws and handles the scrollbars of the view.
			if (e.type == EventType.ScrollWheel && GUIState.Hit(position))
			{
				scrollPosition.y += e.delta.y * 20f; e.Use();
			}
			scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0, Mathf.Max(0, viewRect.width - position.width));
			scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0, Mathf.Max(0, viewRect.height - position.height));
			GUIState.Push(position, new Vector2(-scrollPosition.x - viewRect.x, -scrollPosition.y - viewRect.y));
			return scrollPosition;
		}
		public static void EndScrollView() { GUIState.Pop(); }
		/// <summary>
		/// handleScrollWheel is ignored in this stub; in Unity it lets the view take wheel events
		/// that reach its end.
		/// </summary>
		public static void EndScrollView(bool handleScrollWheel) { GUIState.Pop(); }
	}
}
