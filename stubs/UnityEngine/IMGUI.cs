// Stand-in for Unity's IMGUI (GUI, GUILayout, GUIStyle, Event...): each control records what it shows; the host reads GUI.Shown and clicks or types by text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextClipping { Overflow, Clip }
    public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12, Ignore = 11 }
    public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8 }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    public class Font : Object { }

    public class GUIStyleState
    {
        public Color textColor = new Color(0.9f, 0.9f, 0.9f);
        public Texture2D background;
        internal GUIStyleState Copy() => new GUIStyleState { textColor = textColor, background = background };
    }

    public class GUIStyle
    {
        public string name = "";
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap, richText, stretchWidth = true, stretchHeight;
        public float fixedWidth, fixedHeight;
        public TextClipping clipping;
        public ImagePosition imagePosition;
        public Vector2 contentOffset;
        public Font font;
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
        public RectOffset padding = new RectOffset(), margin = new RectOffset(), border = new RectOffset(), overflow = new RectOffset();

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            name = other.name; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
            wordWrap = other.wordWrap; richText = other.richText; stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
            fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; clipping = other.clipping; imagePosition = other.imagePosition;
            contentOffset = other.contentOffset; font = other.font;
            normal = other.normal.Copy(); hover = other.hover.Copy(); active = other.active.Copy(); focused = other.focused.Copy();
            onNormal = other.onNormal.Copy(); onHover = other.onHover.Copy(); onActive = other.onActive.Copy(); onFocused = other.onFocused.Copy();
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
            margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
        }

        public static GUIStyle none => new GUIStyle();
        public float lineHeight => fontSize > 0 ? fontSize * 1.2f : 16f;

        // Rough text metrics: half the font size per character.
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content?.text ?? "").Split('\n');
            float size = fontSize > 0 ? fontSize : 13f;
            return new Vector2(lines.Max(l => l.Length) * size * 0.5f + padding.horizontal, lines.Length * lineHeight + padding.vertical);
        }

        public float CalcHeight(GUIContent content, float width) => CalcSize(content).y;
        public static implicit operator GUIStyle(string name) => GUI.skin.FindStyle(name) ?? new GUIStyle { name = name };
    }

    public class GUIContent
    {
        public string text = "", tooltip = "";
        public Texture image;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public GUIContent(Texture image) { this.image = image; }
        public static GUIContent none => new GUIContent();
    }

    public class GUISkin : Object
    {
        public Font font;
        public GUIStyle box = Style("box", true), label = Style("label", true), button = Style("button", true), toggle = Style("toggle", true);
        public GUIStyle textField = Style("textfield", false), textArea = Style("textarea", false), window = Style("window", true);
        public GUIStyle horizontalSlider = Style("horizontalslider", false), horizontalSliderThumb = Style("horizontalsliderthumb", false);
        public GUIStyle verticalSlider = Style("verticalslider", false), verticalSliderThumb = Style("verticalsliderthumb", false);
        public GUIStyle horizontalScrollbar = Style("horizontalscrollbar", false), verticalScrollbar = Style("verticalscrollbar", false);
        public GUIStyle scrollView = Style("scrollview", false);
        public GUIStyle[] customStyles = new GUIStyle[0];

        private static GUIStyle Style(string name, bool rich) => new GUIStyle { name = name, richText = rich, fontSize = 13 };

        public GUIStyle FindStyle(string name) =>
            new[] { box, label, button, toggle, textField, textArea, window, horizontalSlider, verticalSlider, scrollView }.Concat(customStyles)
                .FirstOrDefault(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));
        public GUIStyle GetStyle(string name) => FindStyle(name) ?? GUIStyle.none;
    }

    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly float value;
        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    public class Event
    {
        public static Event current { get; set; }
        public EventType type;
        public Vector2 mousePosition;
        public Vector2 delta;
        public KeyCode keyCode;
        public char character;
        public int button, clickCount;
        public EventModifiers modifiers;
        public bool shift => (modifiers & EventModifiers.Shift) != 0;
        public bool control => (modifiers & EventModifiers.Control) != 0;
        public bool alt => (modifiers & EventModifiers.Alt) != 0;
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
        public bool isMouse => type <= EventType.MouseDrag;
        public EventType rawType => type;
        public void Use() => type = EventType.Used;
        public EventType GetTypeForControl(int id) => type;
    }

    public static class GUIUtility
    {
        public static int keyboardControl;
        public static int hotControl;
        private static int nextId;
        public static int GetControlID(FocusType focus) => ++nextId;
        public static int GetControlID(int hint, FocusType focus) => ++nextId;
        public static Vector2 GUIToScreenPoint(Vector2 p) => p;
        public static Vector2 ScreenToGUIPoint(Vector2 p) => p;
        public static void ExitGUI() { }
    }

    public enum FocusType { Passive, Keyboard }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        // What the last completed OnGUI pass showed, one entry per control, in order.
        public static List<string> Shown { get; private set; } = new List<string>();

        private static List<string> pass = new List<string>(), lastClickable = new List<string>(), passClickable = new List<string>();
        private static List<string> lastFields = new List<string>(), passFields = new List<string>();
        private static readonly List<string> pendingClicks = new List<string>();
        private static string typeKey, typeValue;
        private static int rowDepth, rowLabel = -1;
        private static GUISkin defaultSkin;
        private static readonly Regex RichTag = new Regex(@"</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.Compiled);

        public static bool enabled = true;
        public static bool changed;
        public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
        public static int depth;
        public static string tooltip = "";
        public static Matrix4x4 matrix = Matrix4x4.identity;
        private static GUISkin skinSet;
        public static GUISkin skin { get => skinSet ?? (defaultSkin ?? (defaultSkin = new GUISkin { name = "GameSkin" })); set => skinSet = value; }

        // Host side (several may be queued): click the first enabled control the last pass showed with this text (exact, else the first starting
        // with text and a space); the click lands in the next pass. False if no such control was shown.
        public static bool Click(string text)
        {
            text = text.Trim();
            string hit = lastClickable.FirstOrDefault(c => c == text) ?? lastClickable.FirstOrDefault(c => c.StartsWith(text + " "));
            if (hit == null) return false;
            pendingClicks.Add(hit);
            return true;
        }

        // Host side: the next pass's text field shown with this prefix (the label before it) or this text gets value (and focus).
        public static bool Type(string fieldPrefixOrText, string value)
        {
            if (!lastFields.Contains(fieldPrefixOrText)) return false;
            typeKey = fieldPrefixOrText;
            typeValue = value;
            return true;
        }

        internal static void Reset()
        {
            Shown = new List<string>();
            lastClickable = new List<string>();
            lastFields = new List<string>();
            pendingClicks.Clear();
            typeKey = typeValue = null;
            GUIUtility.keyboardControl = GUIUtility.hotControl = 0;
            skinSet = null;
            ResetState();
        }

        internal static void ResetState()
        {
            enabled = true;
            color = backgroundColor = contentColor = Color.white;
            matrix = Matrix4x4.identity;
            rowDepth = 0;
            rowLabel = -1;
        }

        internal static void BeginPass()
        {
            pass = new List<string>();
            passClickable = new List<string>();
            passFields = new List<string>();
            ResetState();
            Event e = new Event { type = EventType.Repaint, mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) };
            KeyCode down = Input.DownThisFrame().OrderBy(k => k).FirstOrDefault();
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) { e.type = EventType.MouseDown; e.button = Input.GetMouseButtonDown(0) ? 0 : 1; e.clickCount = 1; }
            else if (down != KeyCode.None) { e.type = EventType.KeyDown; e.keyCode = down; }
            Event.current = e;
        }

        internal static void EndPass()
        {
            Shown = pass;
            lastClickable = passClickable;
            lastFields = passFields;
            pendingClicks.Clear();
            typeKey = typeValue = null;
            Event.current = null;
        }

        internal static string Text(string text, GUIStyle style)
        {
            text = text ?? "";
            if (style == null || style.richText) text = RichTag.Replace(text, "");
            return text.Trim();
        }

        private static void Record(string entry, bool isLabel = false)
        {
            pass.Add(entry);
            rowLabel = isLabel && rowDepth > 0 ? pass.Count - 1 : -1;
        }

        private static bool Clickable(string text)
        {
            if (!enabled) return false;
            passClickable.Add(text);
            if (!pendingClicks.Remove(text)) return false;
            changed = true;
            return true;
        }

        internal static void DoLabel(string text, GUIStyle style) => Record(Text(text, style), true);

        internal static bool DoButton(string text, GUIStyle style)
        {
            string t = Text(text, style);
            Record("[" + t + "]");
            return Clickable(t);
        }

        internal static bool DoToggle(bool value, string text, GUIStyle style)
        {
            string t = Text(text, style);
            if (Clickable(t)) value = !value;
            Record((value ? "[x] " : "[ ] ") + t);
            return value;
        }

        internal static int DoToolbar(int selected, string[] texts, GUIStyle style)
        {
            string[] t = texts.Select(s => Text(s, style)).ToArray();
            for (int i = 0; i < t.Length; i++) if (Clickable(t[i])) selected = i;
            Record(string.Join(" ", t.Select((s, i) => i == selected ? "<" + s + ">" : s)));
            return selected;
        }

        internal static string DoTextField(string value, GUIStyle style)
        {
            value = value ?? "";
            string prefix = "Field";
            if (rowLabel >= 0 && rowLabel == pass.Count - 1)
            {
                prefix = pass[rowLabel];
                pass.RemoveAt(rowLabel);
            }
            if (enabled && typeKey != null && (typeKey == prefix || typeKey == value))
            {
                value = typeValue;
                typeKey = typeValue = null;
                GUIUtility.keyboardControl = GUIUtility.GetControlID(FocusType.Keyboard);
                changed = true;
            }
            Record(prefix + ": " + value);
            if (enabled) { passFields.Add(prefix); passFields.Add(value); }
            return value;
        }

        internal static void BeginRow() { rowDepth++; rowLabel = -1; }
        internal static void EndRow() { rowDepth = Math.Max(0, rowDepth - 1); rowLabel = -1; }

        public static void Label(Rect r, string text) => DoLabel(text, skin.label);
        public static void Label(Rect r, string text, GUIStyle style) => DoLabel(text, style);
        public static void Label(Rect r, GUIContent content) => DoLabel(content.text, skin.label);
        public static void Label(Rect r, GUIContent content, GUIStyle style) => DoLabel(content.text, style);
        public static void Box(Rect r, string text) => DoLabel(text, skin.box);
        public static void Box(Rect r, string text, GUIStyle style) => DoLabel(text, style);
        public static void Box(Rect r, GUIContent content) => DoLabel(content.text, skin.box);
        public static bool Button(Rect r, string text) => DoButton(text, skin.button);
        public static bool Button(Rect r, string text, GUIStyle style) => DoButton(text, style);
        public static bool Button(Rect r, GUIContent content) => DoButton(content.text, skin.button);
        public static bool Button(Rect r, GUIContent content, GUIStyle style) => DoButton(content.text, style);
        public static bool RepeatButton(Rect r, string text) => DoButton(text, skin.button);
        public static bool Toggle(Rect r, bool value, string text) => DoToggle(value, text, skin.toggle);
        public static bool Toggle(Rect r, bool value, string text, GUIStyle style) => DoToggle(value, text, style);
        public static bool Toggle(Rect r, bool value, GUIContent content) => DoToggle(value, content.text, skin.toggle);
        public static string TextField(Rect r, string text) => DoTextField(text, skin.textField);
        public static string TextField(Rect r, string text, int maxLength) => DoTextField(text, skin.textField);
        public static string TextField(Rect r, string text, GUIStyle style) => DoTextField(text, style);
        public static string TextArea(Rect r, string text) => DoTextField(text, skin.textArea);
        public static int Toolbar(Rect r, int selected, string[] texts) => DoToolbar(selected, texts, skin.button);
        public static int Toolbar(Rect r, int selected, string[] texts, GUIStyle style) => DoToolbar(selected, texts, style);
        public static int SelectionGrid(Rect r, int selected, string[] texts, int xCount) => DoToolbar(selected, texts, skin.button);
        public static int SelectionGrid(Rect r, int selected, string[] texts, int xCount, GUIStyle style) => DoToolbar(selected, texts, style);
        public static float HorizontalSlider(Rect r, float value, float left, float right) => value;
        public static float VerticalSlider(Rect r, float value, float top, float bottom) => value;
        public static void DrawTexture(Rect r, Texture image) { }
        public static void DrawTexture(Rect r, Texture image, ScaleMode mode) { }

        public static Rect Window(int id, Rect r, WindowFunction func, string title) => Window(id, r, func, title, skin.window);
        public static Rect Window(int id, Rect r, WindowFunction func, GUIContent title) => Window(id, r, func, title.text, skin.window);
        public static Rect Window(int id, Rect r, WindowFunction func, string title, GUIStyle style)
        {
            DoLabel(title, style);
            int outer = rowDepth;
            rowDepth = 0;
            func(id);
            rowDepth = outer;
            return r;
        }
        public static Rect ModalWindow(int id, Rect r, WindowFunction func, string title) => Window(id, r, func, title);
        public static void DragWindow() { }
        public static void DragWindow(Rect r) { }
        public static void FocusWindow(int id) { }
        public static void BringWindowToFront(int id) { }
        public static void BeginGroup(Rect r) { }
        public static void BeginGroup(Rect r, string text) => DoLabel(text, skin.box);
        public static void EndGroup() { }
        public static Vector2 BeginScrollView(Rect r, Vector2 pos, Rect view) => pos;
        public static void EndScrollView() { }
        public static void SetNextControlName(string name) { }
        public static void FocusControl(string name) { if (string.IsNullOrEmpty(name)) GUIUtility.keyboardControl = 0; }
        public static string GetNameOfFocusedControl() => "";
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] o) => GUI.DoLabel(text, GUI.skin.label);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] o) => GUI.DoLabel(text, style);
        public static void Label(GUIContent content, params GUILayoutOption[] o) => GUI.DoLabel(content.text, GUI.skin.label);
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] o) => GUI.DoLabel(content.text, style);
        public static void Label(Texture image, params GUILayoutOption[] o) { }
        public static void Box(string text, params GUILayoutOption[] o) => GUI.DoLabel(text, GUI.skin.box);
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] o) => GUI.DoLabel(text, style);
        public static void Box(GUIContent content, params GUILayoutOption[] o) => GUI.DoLabel(content.text, GUI.skin.box);
        public static bool Button(string text, params GUILayoutOption[] o) => GUI.DoButton(text, GUI.skin.button);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] o) => GUI.DoButton(text, style);
        public static bool Button(GUIContent content, params GUILayoutOption[] o) => GUI.DoButton(content.text, GUI.skin.button);
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] o) => GUI.DoButton(content.text, style);
        public static bool RepeatButton(string text, params GUILayoutOption[] o) => GUI.DoButton(text, GUI.skin.button);
        public static bool Toggle(bool value, string text, params GUILayoutOption[] o) => GUI.DoToggle(value, text, GUI.skin.toggle);
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] o) => GUI.DoToggle(value, text, style);
        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] o) => GUI.DoToggle(value, content.text, GUI.skin.toggle);
        public static string TextField(string text, params GUILayoutOption[] o) => GUI.DoTextField(text, GUI.skin.textField);
        public static string TextField(string text, int maxLength, params GUILayoutOption[] o) => GUI.DoTextField(text, GUI.skin.textField);
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] o) => GUI.DoTextField(text, style);
        public static string TextArea(string text, params GUILayoutOption[] o) => GUI.DoTextField(text, GUI.skin.textArea);
        public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] o) => GUI.DoToolbar(selected, texts, GUI.skin.button);
        public static int Toolbar(int selected, string[] texts, GUIStyle style, params GUILayoutOption[] o) => GUI.DoToolbar(selected, texts, style);
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] o) => GUI.DoToolbar(selected, texts, GUI.skin.button);
        public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] o) => GUI.DoToolbar(selected, texts, style);
        public static float HorizontalSlider(float value, float left, float right, params GUILayoutOption[] o) => value;
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] o) => GUI.BeginRow();
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] o) => GUI.BeginRow();
        public static void BeginHorizontal(string text, GUIStyle style, params GUILayoutOption[] o) => GUI.BeginRow();
        public static void EndHorizontal() => GUI.EndRow();
        public static void BeginVertical(params GUILayoutOption[] o) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] o) { }
        public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] o) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect r) { }
        public static void BeginArea(Rect r, string text) => GUI.DoLabel(text, GUI.skin.box);
        public static void BeginArea(Rect r, GUIStyle style) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 pos, params GUILayoutOption[] o) => pos;
        public static Vector2 BeginScrollView(Vector2 pos, GUIStyle style, params GUILayoutOption[] o) => pos;
        public static Vector2 BeginScrollView(Vector2 pos, bool alwaysH, bool alwaysV, params GUILayoutOption[] o) => pos;
        public static void EndScrollView() { }
        public static Rect Window(int id, Rect r, GUI.WindowFunction func, string title, params GUILayoutOption[] o) => GUI.Window(id, r, func, title);
        public static Rect Window(int id, Rect r, GUI.WindowFunction func, string title, GUIStyle style, params GUILayoutOption[] o) => GUI.Window(id, r, func, title, style);
        public static GUILayoutOption Width(float w) => new GUILayoutOption("Width", w);
        public static GUILayoutOption Height(float h) => new GUILayoutOption("Height", h);
        public static GUILayoutOption MinWidth(float w) => new GUILayoutOption("MinWidth", w);
        public static GUILayoutOption MaxWidth(float w) => new GUILayoutOption("MaxWidth", w);
        public static GUILayoutOption MinHeight(float h) => new GUILayoutOption("MinHeight", h);
        public static GUILayoutOption MaxHeight(float h) => new GUILayoutOption("MaxHeight", h);
        public static GUILayoutOption ExpandWidth(bool e) => new GUILayoutOption("ExpandWidth", e ? 1 : 0);
        public static GUILayoutOption ExpandHeight(bool e) => new GUILayoutOption("ExpandHeight", e ? 1 : 0);
    }

    public static class GUILayoutUtility
    {
        public static Rect GetLastRect() => Rect.zero;
        public static Rect GetRect(float width, float height) => new Rect(0, 0, width, height);
        public static Rect GetRect(float width, float height, params GUILayoutOption[] o) => new Rect(0, 0, width, height);
        public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] o) { Vector2 s = style.CalcSize(content); return new Rect(0, 0, s.x, s.y); }
    }
}
