// Stand-in for Unity (UnityEngine cannot be had here): the immediate-mode GUI. Nothing is drawn;
// each control records its kind, style, absolute rectangle and text for the start's show command,
// and the first control in call order whose rectangle holds the frame's click takes it. Style names
// are accepted and not drawn.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {
	public class GUIContent {
		public string text;
		public string tooltip;

		public GUIContent (string text, string tooltip) {
			this.text = text;
			this.tooltip = tooltip;
		}
	}

	public static class GUI {
		internal static List<string> shown = new List<string>();
		static List<string> drawing = new List<string>();
		static Stack<Rect> areas = new Stack<Rect>();
		static Stack<Rect> clips = new Stack<Rect>();
		static Rect area, clip;
		static bool clickTaken;
		static int fieldId;
		static int keyboardField = -1;
		internal static string typed = string.Empty;

		public static GUISkin skin { get; set; }

		internal static void BeginFrame () {
			drawing = new List<string>();
			area = clip = new Rect(0, 0, Screen.width, Screen.height);
			areas.Clear();
			clips.Clear();
			clickTaken = false;
			fieldId = 0;
			GUILayout.Reset();
		}

		internal static void EndFrame () {
			shown = drawing;
			typed = string.Empty;
		}

		static Rect Record (string kind, string style, Rect r, string text) {
			Rect a = new Rect(r.x + area.x, r.y + area.y, r.width, r.height);
			drawing.Add(string.Format(CultureInfo.InvariantCulture, "{0}{1} {2:0},{3:0},{4:0},{5:0} \"{6}\"", kind, string.IsNullOrEmpty(style) ? string.Empty : "(" + style + ")", a.x, a.y, a.width, a.height, (text ?? string.Empty).Replace("\r", "\\r").Replace("\n", "\\n")));
			return a;
		}

		static bool Clicked (Rect a) {
			Vector2 mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			if (!Input.click || clickTaken || !a.Contains(mouse) || !clip.Contains(mouse)) return false;
			clickTaken = true;
			return true;
		}

		public static void Box (Rect position, string text, string style = null) {
			Record("Box", style, position, text);
		}

		public static void Label (Rect position, string text, string style = null) {
			Record("Label", style, position, text);
		}

		public static void DrawTexture (Rect position, Texture image) {
			Record("DrawTexture", null, position, image.name);
		}

		public static bool Button (Rect position, string text, string style = null) {
			return Clicked(Record("Button", style, position, text));
		}

		public static bool Button (Rect position, GUIContent content, string style = null) {
			return Button(position, content.text, style);
		}

		public static int SelectionGrid (Rect position, int selected, string[] texts, int xCount) {
			int rows = (texts.Length + xCount - 1) / xCount;
			for (int i = 0; i < texts.Length; i++) {
				Rect cell = new Rect(position.x + i % xCount * position.width / xCount, position.y + i / xCount * position.height / rows, position.width / xCount, position.height / rows);
				if (Clicked(Record(i == selected ? "SelectionGridOn" : "SelectionGrid", null, cell, texts[i]))) selected = i;
			}
			return selected;
		}

		/// <summary>
		/// The value is kept within the range; a click sets it by where it falls from left to right.
		/// </summary>
		public static float HorizontalSlider (Rect position, float value, float leftValue, float rightValue) {
			value = Mathf.Clamp(value, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue));
			Rect a = Record("HorizontalSlider", null, position, value.ToString(CultureInfo.InvariantCulture));
			if (Clicked(a)) value = Mathf.Lerp(leftValue, rightValue, (Input.mousePosition.x - a.x) / a.width);
			return value;
		}

		/// <summary>
		/// A clicked field takes the keyboard, and the frame's typed text goes to it.
		/// </summary>
		static string Field (string kind, Rect position, string text, string shownText) {
			int id = fieldId++;
			if (Clicked(Record(kind, null, position, shownText))) keyboardField = id;
			if (keyboardField == id && typed.Length > 0) {
				text += typed;
				typed = string.Empty;
			}
			return text;
		}

		public static string TextField (Rect position, string text) {
			return Field("TextField", position, text, text);
		}

		public static string TextArea (Rect position, string text) {
			return Field("TextArea", position, text, text);
		}

		public static string PasswordField (Rect position, string password, char maskChar) {
			return Field("PasswordField", position, password, new string(maskChar, password.Length));
		}

		public static void BeginGroup (Rect position, string text = null, string style = null) {
			if (style != null) Record("Group", style, position, text);
			Push(position, new Vector2(0, 0));
			GUILayout.Reset();
		}

		public static void EndGroup () {
			Pop();
			GUILayout.Reset();
		}

		/// <summary>
		/// viewRect is ignored here: contents are offset by scrollPosition and clipped to position,
		/// with no scrollbars and no scrolling from input. Unity instead sizes the scrollable
		/// content from viewRect and draws scrollbars.
		/// </summary>
		public static Vector2 BeginScrollView (Rect position, Vector2 scrollPosition, Rect viewRect) {
			Push(position, scrollPosition);
			return scrollPosition;
		}

		public static void EndScrollView () {
			Pop();
		}

		static void Push (Rect position, Vector2 scroll) {
			areas.Push(area);
			clips.Push(clip);
			Rect a = new Rect(position.x + area.x, position.y + area.y, position.width, position.height);
			clip = clip.Intersect(a);
			area = new Rect(a.x - scroll.x, a.y - scroll.y, a.width, a.height);
		}

		static void Pop () {
			area = areas.Pop();
			clip = clips.Pop();
		}
	}

	public class GUILayoutOption {
		internal bool isWidth;
		internal float value;
	}

	/// <summary>
	/// Places controls one after another down the page, side by side inside BeginHorizontal, at the
	/// sizes that Width and Height give (a line's height by default).
	/// </summary>
	public static class GUILayout {
		const float LineHeight = 20;
		const float DefaultWidth = 100;

		class Group {
			public float x, y, width, height;
			public bool horizontal;
		}

		static Stack<Group> groups = new Stack<Group>();

		internal static void Reset () {
			groups.Clear();
		}

		static Group Top {
			get {
				if (groups.Count == 0) groups.Push(new Group());
				return groups.Peek();
			}
		}

		static Rect Place (float width, float height) {
			Group g = Top;
			Rect r = g.horizontal ? new Rect(g.x + g.width, g.y, width, height) : new Rect(g.x, g.y + g.height, width, height);
			if (g.horizontal) {
				g.width += width;
				g.height = Math.Max(g.height, height);
			} else {
				g.height += height;
				g.width = Math.Max(g.width, width);
			}
			return r;
		}

		/// <summary>
		/// Without Width or Height, a control here is always 100 by 20, whereas Unity's layout
		/// sizes it from its content and style and can stretch it.
		/// </summary>
		static Rect Place (GUILayoutOption[] options) {
			float width = DefaultWidth, height = LineHeight;
			foreach (GUILayoutOption o in options) {
				if (o.isWidth) width = o.value; else height = o.value;
			}
			return Place(width, height);
		}

		public static GUILayoutOption Width (float width) {
			return new GUILayoutOption { isWidth = true, value = width };
		}

		public static GUILayoutOption Height (float height) {
			return new GUILayoutOption { value = height };
		}

		public static void Space (float pixels) {
			if (Top.horizontal) Place(pixels, 0); else Place(0, pixels);
		}

		static void Begin (bool horizontal) {
			Group parent = Top;
			Rect r = parent.horizontal ? new Rect(parent.x + parent.width, parent.y, 0, 0) : new Rect(parent.x, parent.y + parent.height, 0, 0);
			groups.Push(new Group { x = r.x, y = r.y, horizontal = horizontal });
		}

		static void End () {
			Group g = groups.Pop();
			Place(g.width, g.height);
		}

		public static void BeginHorizontal () {
			Begin(true);
		}

		public static void EndHorizontal () {
			End();
		}

		public static void BeginVertical () {
			Begin(false);
		}

		public static void EndVertical () {
			End();
		}

		/// <summary>
		/// The view takes its place in the layout; what is inside is laid out from its top left.
		/// </summary>
		public static Vector2 BeginScrollView (Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) {
			Rect r = Place(options);
			GUI.BeginScrollView(r, scrollPosition, r);
			groups.Push(new Group());
			return scrollPosition;
		}

		public static void EndScrollView () {
			groups.Pop();
			GUI.EndScrollView();
		}

		public static void Label (string text, string style, params GUILayoutOption[] options) {
			GUI.Label(Place(options), text, style);
		}

		public static bool Button (string text, string style, params GUILayoutOption[] options) {
			return GUI.Button(Place(options), text, style);
		}
	}
}
