// Stand-in for Unity's GUILayout (UnityEngine is absent): the Layout event collects the controls and groups,
// sizes are worked out from styles and options, and the events after it hand each control its rect in turn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	internal class LItem
	{
		public Rect rect;
		public GUIContent content; public GUIStyle style;
		public float fixW = -1, fixH = -1, maxW = float.MaxValue, maxH = float.MaxValue;
		public bool sw, sh;
		public float mw, mh; // measured
		public LItem(GUIStyle style, GUIContent content, GUILayoutOption[] options)
		{
			this.style = style; this.content = content;
			if (style != null) { sw = style.stretchWidth; sh = style.stretchHeight; if (style.fixedWidth > 0) { fixW = style.fixedWidth; sw = false; } if (style.fixedHeight > 0) { fixH = style.fixedHeight; sh = false; } }
			foreach (GUILayoutOption o in options ?? new GUILayoutOption[0])
				switch (o.type)
				{
					case GUILayoutOption.T.Width: fixW = o.value; sw = false; break;
					case GUILayoutOption.T.MaxWidth: maxW = o.value; break;
					case GUILayoutOption.T.MaxHeight: maxH = o.value; break;
				}
		}
		public virtual void Measure(float availW)
		{
			Vector2 s = style == null ? Vector2.zero : style.CalcSize(content ?? GUIContent.none);
			mw = fixW >= 0 ? fixW : Mathf.Clamp(s.x, 0, maxW);
			float w = sw ? Mathf.Min(availW, maxW) : Mathf.Min(mw, availW);
			mh = fixH >= 0 ? fixH : Mathf.Clamp(style != null && style.wordWrap ? style.CalcHeight(content ?? GUIContent.none, w) : s.y, 0, maxH);
			if (style != null && style.wordWrap && fixW < 0) mw = Mathf.Min(mw, availW);
		}
		public virtual void Place(Rect r) { rect = r; }
	}

	internal class LGroup : LItem
	{
		public bool horizontal, scroll;
		public readonly List<LItem> items = new List<LItem>();
		public int cursor;
		/// <summary>
		/// Entries here are spaced by this fixed 4 px and groups are inset by their style padding
		/// only, whereas Unity spaces layout entries by the margins of their styles.
		/// </summary>
		public const float Spacing = 4f;
		public LGroup(bool horizontal, GUIStyle style, GUILayoutOption[] options) : base(style, null, options)
		{
			this.horizontal = horizontal;
			if (style == null || style.fixedWidth <= 0) sw = options == null || !options.Any(o => o.type == GUILayoutOption.T.Width);
		}
		float Pad(bool h) { return style == null ? 0 : h ? style.padding.horizontal : style.padding.vertical; }
		public override void Measure(float availW)
		{
			float inner = (fixW >= 0 ? fixW : Mathf.Min(availW, maxW)) - Pad(true);
			if (horizontal)
			{
				foreach (LItem i in items) i.Measure(inner / Mathf.Max(1, items.Count));
				mw = items.Sum(i => i.mw) + Spacing * Mathf.Max(0, items.Count - 1);
				mh = items.Count == 0 ? 0 : items.Max(i => i.mh);
			}
			else
			{
				foreach (LItem i in items) i.Measure(inner);
				mw = items.Count == 0 ? 0 : items.Max(i => i.mw);
				mh = items.Sum(i => i.mh) + Spacing * Mathf.Max(0, items.Count - 1);
			}
			mw += Pad(true); mh += Pad(false);
			if (scroll) { mh = Mathf.Min(mh, 0); }
			if (fixW >= 0) mw = fixW;
			if (fixH >= 0) mh = fixH;
			mh = Mathf.Clamp(mh, 0, maxH); mw = Mathf.Clamp(mw, 0, maxW);
		}
		public override void Place(Rect r)
		{
			rect = r;
			Rect inner = style == null ? r : new Rect(r.x + style.padding.left, r.y + style.padding.top, r.width - style.padding.horizontal, r.height - style.padding.vertical);
			if (scroll)
			{
				inner = new Rect(0, 0, inner.width, 0);
				foreach (LItem i in items) i.Measure(inner.width);
				inner.height = items.Sum(i => i.mh) + Spacing * Mathf.Max(0, items.Count - 1);
				contentHeight = inner.height;
			}
			float total = horizontal ? inner.width : inner.height;
			float used = items.Sum(i => horizontal ? i.mw : i.mh) + Spacing * Mathf.Max(0, items.Count - 1);
			int stretchers = items.Count(i => horizontal ? i.sw : i.sh);
			float extra = stretchers > 0 && total > used ? (total - used) / stretchers : 0;
			float pos = horizontal ? inner.x : inner.y;
			foreach (LItem i in items)
			{
				if (horizontal)
				{
					float w = Mathf.Min(i.mw + (i.sw ? extra : 0), i.maxW), h = i.sh ? inner.height : Mathf.Min(i.mh, inner.height > 0 ? inner.height : i.mh);
					i.Place(new Rect(pos, inner.y, w, h)); pos += w + Spacing;
				}
				else
				{
					float h = Mathf.Min(i.mh + (i.sh ? extra : 0), i.maxH), w = i.sw ? Mathf.Min(inner.width, i.maxW) : Mathf.Min(i.mw, inner.width);
					i.Place(new Rect(inner.x, pos, w, h)); pos += h + Spacing;
				}
			}
		}
		public float contentHeight;
	}

	internal static class GUILayoutUtility
	{
		static readonly Dictionary<int, List<LGroup>> roots = new Dictionary<int, List<LGroup>>();
		static List<LGroup> current;
		static int areaCursor;
		static readonly Stack<LGroup> stack = new Stack<LGroup>();
		static bool Layout { get { return Event.current != null && Event.current.type == EventType.Layout; } }

		internal static void Begin(int owner)
		{
			stack.Clear(); areaCursor = 0;
			if (Layout || !roots.TryGetValue(owner, out current)) roots[owner] = current = new List<LGroup>();
			foreach (LGroup g in current) Reset(g);
		}
		static void Reset(LGroup g) { g.cursor = 0; foreach (LGroup c in g.items.OfType<LGroup>()) Reset(c); }
		internal static void End()
		{
			if (!Layout) return;
			foreach (LGroup a in current) { a.Measure(a.rect.width); a.Place(a.rect); }
		}
		static LGroup Top
		{
			get
			{
				if (stack.Count > 0) return stack.Peek();
				LGroup screen = current.FirstOrDefault(g => g.content != null && g.content.text == "\0screen");
				if (screen == null)
				{
					screen = new LGroup(false, null, null) { content = new GUIContent("\0screen"), rect = new Rect(0, 0, Screen.width, Screen.height) };
					current.Insert(0, screen);
				}
				return screen;
			}
		}
		static T Next<T>(T made) where T : LItem
		{
			LGroup g = Top;
			if (Layout) { g.items.Add(made); return made; }
			if (g.cursor < g.items.Count && g.items[g.cursor] is T) return (T)g.items[g.cursor++];
			return made;
		}
		internal static Rect Item(GUIContent content, GUIStyle style, GUILayoutOption[] options)
		{
			LItem i = Next(new LItem(style, content, options));
			return Layout ? new Rect(0, 0, 1, 1) : i.rect;
		}
		internal static Rect Space(float pixels, bool flexible)
		{
			bool h = Top.horizontal;
			LItem i = Next(new LItem(null, null, null) { fixW = h ? pixels : 0, fixH = h ? 0 : pixels, sw = flexible && h, sh = flexible && !h });
			return i.rect;
		}
		internal static LGroup BeginGroup(bool horizontal, bool scroll, GUIStyle style, GUILayoutOption[] options)
		{
			LGroup g = Next(new LGroup(horizontal, style, options) { scroll = scroll });
			if (scroll) g.sh = g.sw = true;
			stack.Push(g);
			return g;
		}
		internal static void EndGroup()
		{
			if (stack.Count == 0) { Debug.LogError("EndLayoutGroup: BeginLayoutGroup must be called first."); return; }
			stack.Pop();
		}
		internal static void BeginArea(Rect r, GUIStyle style)
		{
			LGroup a;
			if (Layout) { a = new LGroup(false, style, null) { rect = new Rect(0, 0, r.width, r.height) }; current.Add(a); }
			else
			{
				List<LGroup> areas = current.Where(g => g.content == null).ToList();
				a = areaCursor < areas.Count ? areas[areaCursor] : new LGroup(false, style, null);
				areaCursor++;
			}
			GUIState.Push(r, Vector2.zero);
			stack.Push(a);
		}
		internal static void EndArea() { EndGroup(); GUIState.Pop(); }
	}

	public static partial class GUILayout
	{
		static GUIContent C(string t) { return new GUIContent(t ?? ""); }
		static GUIContent C(Texture t) { return new GUIContent(t); }
		public static GUILayoutOption Width(float w) { return new GUILayoutOption(GUILayoutOption.T.Width, w); }
		public static GUILayoutOption MaxWidth(float w) { return new GUILayoutOption(GUILayoutOption.T.MaxWidth, w); }
		public static GUILayoutOption MaxHeight(float h) { return new GUILayoutOption(GUILayoutOption.T.MaxHeight, h); }

		public static void Label(string text, params GUILayoutOption[] options) { Label(text, GUI.skin.label, options); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(GUILayoutUtility.Item(C(text), style, options), text, style); }
		public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options) { GUI.Box(GUILayoutUtility.Item(C(image), style, options), C(image), style); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(GUILayoutUtility.Item(C(text), GUI.skin.button, options), text, GUI.skin.button); }

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return Toggle(value, C(text), GUI.skin.toggle, options); }
		public static bool Toggle(bool value, Texture image, params GUILayoutOption[] options) { return Toggle(value, C(image), GUI.skin.toggle, options); }
		public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return Toggle(value, content, GUI.skin.toggle, options); }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return Toggle(value, C(text), style, options); }
		public static bool Toggle(bool value, Texture image, GUIStyle style, params GUILayoutOption[] options) { return Toggle(value, C(image), style, options); }
		public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Toggle(GUILayoutUtility.Item(content, style, options), value, content, style); }


		public static void Space(float pixels) { GUILayoutUtility.Space(pixels, false); }

		public static void BeginHorizontal(params GUILayoutOption[] options) { GUILayoutUtility.BeginGroup(true, false, GUIStyle.none, options); }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { Bg(GUILayoutUtility.BeginGroup(true, false, style, options)); }
		public static void EndHorizontal() { GUILayoutUtility.EndGroup(); }
		public static void BeginVertical(params GUILayoutOption[] options) { GUILayoutUtility.BeginGroup(false, false, GUIStyle.none, options); }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { Bg(GUILayoutUtility.BeginGroup(false, false, style, options)); }
		public static void EndVertical() { GUILayoutUtility.EndGroup(); }
		static void Bg(LGroup g) { if (g.style != null && g.style.normal.background != null) GUIState.Record("Box", g.rect, GUIContent.none, g.style); }

		public static void BeginArea(Rect screenRect) { GUILayoutUtility.BeginArea(screenRect, GUIStyle.none); }
		public static void BeginArea(Rect screenRect, GUIStyle style) { GUILayoutUtility.BeginArea(screenRect, style); }
		/// <summary>
		/// The text argument is ignored in this stub, so nothing is drawn for it; Unity shows that
		/// text in the area.
		/// </summary>
		public static void BeginArea(Rect screenRect, string text) { GUILayoutUtility.BeginArea(screenRect, GUIStyle.none); }
		public static void EndArea() { GUILayoutUtility.EndArea(); }

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return BeginScrollView(scrollPosition, GUI.skin.horizontalScrollbar, GUI.skin.verticalScrollbar, options); }
		/// <summary>
		/// The style argument is ignored in this stub; Unity uses it for the scroll view's
		/// background.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return BeginScrollView(scrollPosition, GUI.skin.horizontalScrollbar, GUI.skin.verticalScrollbar, options); }
		/// <summary>
		/// Both scrollbar styles are ignored in this stub, whereas Unity draws the scroll view's
		/// scrollbars with them.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
		{
			LGroup g = GUILayoutUtility.BeginGroup(false, true, GUIStyle.none, options);
			return GUI.BeginScrollView(g.rect, scrollPosition, new Rect(0, 0, g.rect.width, g.contentHeight));
		}
		public static void EndScrollView() { GUILayoutUtility.EndGroup(); GUI.EndScrollView(); }
	}
}
