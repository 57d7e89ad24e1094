// Stand-in for Unity's IMGUI (GUI, GUILayout, GUIStyle, Event...): each control records what it shows; the host reads GUI.Shown and clicks or types by text.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum TextAnchor { UpperCenter = 1, MiddleLeft = 3, MiddleCenter = 4 }
    public enum FontStyle { Bold = 1 }
    /// <summary>
    /// These use Unity's numeric values, but the other types, Layout among them, don't exist here,
    /// so code that checks for Layout never matches.
    /// </summary>
    public enum EventType { MouseDown = 0, KeyDown = 4, Repaint = 7 }

    public class GUIStyleState
    {
        public Color textColor = Color.white;
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap, richText;
        public GUIStyleState normal = new GUIStyleState();

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            richText = other.richText;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }
    }

    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle { richText = true, fontSize = 13 };
        public GUIStyle button = new GUIStyle { richText = true, fontSize = 13 };
        public GUIStyle toggle = new GUIStyle { richText = true, fontSize = 13 };
        public GUIStyle textField = new GUIStyle { fontSize = 13 };
        public GUIStyle window = new GUIStyle { richText = true, fontSize = 13 };
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    // One event per OnGUI pass: MouseDown or KeyDown if the mouse button or a key went down this frame, else Repaint.
    public class Event
    {
        public static Event current { get; private set; }
        public EventType type;
        public Vector2 mousePosition;
        public KeyCode keyCode;

        internal static void Begin()
        {
            Event e = new Event { type = EventType.Repaint, mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) };
            KeyCode down = Input.DownThisFrame().OrderBy(k => k).FirstOrDefault();
            if (Input.GetKeyDown(KeyCode.Mouse0)) e.type = EventType.MouseDown;
            else if (down != KeyCode.None) { e.type = EventType.KeyDown; e.keyCode = down; }
            current = e;
        }

        internal static void End() => current = null;
    }

    public static class GUIUtility
    {
        public static int keyboardControl;
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        // What the last completed OnGUI pass showed, one entry per control, in order.
        public static List<string> Shown { get; private set; } = new List<string>();

        private static List<string> pass = new List<string>(), lastClickable = new List<string>(), passClickable = new List<string>();
        private static List<string> lastFields = new List<string>(), passFields = new List<string>();
        private static readonly List<string> pendingClicks = new List<string>();
        private static string typeKey, typeValue;
        private static int rowDepth, rowLabel = -1, nextFocus;
        private static GUISkin skinSet;
        private static readonly Regex RichTag = new Regex(@"</?(b|i|size|color|material|quad)(=[^>]*)?>");

        public static bool enabled = true;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static GUISkin skin { get => skinSet ?? (skinSet = new GUISkin()); set => skinSet = value; }

        // Host side (several may be queued): click the first enabled control the last pass showed with this text (exact,
        // else the first starting with text and a space); the click lands in the next pass. False if no such control was shown.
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
            GUIUtility.keyboardControl = 0;
            skinSet = null;
            ResetState();
        }

        // Unity resets these before each OnGUI call.
        internal static void ResetState()
        {
            enabled = true;
            matrix = Matrix4x4.identity;
            rowDepth = 0;
            rowLabel = -1;
        }

        internal static void BeginPass()
        {
            pass = new List<string>();
            passClickable = new List<string>();
            passFields = new List<string>();
            Event.Begin();
        }

        internal static void EndPass()
        {
            Shown = pass;
            lastClickable = passClickable;
            lastFields = passFields;
            pendingClicks.Clear();
            typeKey = typeValue = null;
            Event.End();
        }

        private static string Text(string text, GUIStyle style)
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

        private static bool Clicked(string text)
        {
            if (!enabled) return false;
            passClickable.Add(text);
            return pendingClicks.Remove(text);
        }

        internal static void DoLabel(string text, GUIStyle style) => Record(Text(text, style), true);

        internal static bool DoButton(string text, GUIStyle style)
        {
            string t = Text(text, style);
            Record("[" + t + "]");
            return Clicked(t);
        }

        internal static bool DoToggle(bool value, string text, GUIStyle style)
        {
            string t = Text(text, style);
            if (Clicked(t)) value = !value;
            Record((value ? "[x] " : "[ ] ") + t);
            return value;
        }

        internal static int DoToolbar(int selected, string[] texts, GUIStyle style)
        {
            string[] t = texts.Select(s => Text(s, style)).ToArray();
            for (int i = 0; i < t.Length; i++) if (Clicked(t[i])) selected = i;
            Record(string.Join(" ", t.Select((s, i) => i == selected ? "<" + s + ">" : s)));
            return selected;
        }

        // Shown as "Prefix: text", the prefix being the label just before it in the same horizontal row (else "Field").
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
                GUIUtility.keyboardControl = ++nextFocus;
            }
            Record(prefix + ": " + value);
            if (enabled) { passFields.Add(prefix); passFields.Add(value); }
            return value;
        }

        internal static void BeginRow() { rowDepth++; rowLabel = -1; }
        internal static void EndRow() { rowDepth = System.Math.Max(0, rowDepth - 1); rowLabel = -1; }

        public static void Label(Rect r, string text, GUIStyle style) => DoLabel(text, style);

        // The window's function runs at once, inside the pass.
        public static Rect Window(int id, Rect r, WindowFunction func, string title)
        {
            DoLabel(title, skin.window);
            int outer = rowDepth;
            rowDepth = 0;
            func(id);
            rowDepth = outer;
            // The rectangle comes back unchanged. Unity's Window returns the window's rectangle
            // after any drag.
            return r;
        }

        /// <summary>
        /// This does nothing, so windows never move. In Unity, a mouse press inside r drags the
        /// window.
        /// </summary>
        public static void DragWindow(Rect r) { }
    }

    public static class GUILayout
    {
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] o) => GUI.DoLabel(text, style);
        public static bool Button(string text, params GUILayoutOption[] o) => GUI.DoButton(text, GUI.skin.button);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] o) => GUI.DoButton(text, style);
        public static bool Toggle(bool value, string text, params GUILayoutOption[] o) => GUI.DoToggle(value, text, GUI.skin.toggle);
        public static string TextField(string text, params GUILayoutOption[] o) => GUI.DoTextField(text, GUI.skin.textField);
        public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] o) => GUI.DoToolbar(selected, texts, GUI.skin.button);
        /// <summary>
        /// xCount is ignored, and the grid is recorded and clicked just like a toolbar on one line.
        /// </summary>
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] o) => GUI.DoToolbar(selected, texts, GUI.skin.button);
        /// <summary>
        /// No space is left, since nothing here is laid out by size.
        /// </summary>
        public static void Space(float pixels) { }
        public static void BeginHorizontal(params GUILayoutOption[] o) => GUI.BeginRow();
        public static void EndHorizontal() => GUI.EndRow();
        /// <summary>
        /// The scroll position comes back as given, so it never changes. Unity returns the position
        /// after the user scrolls.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 pos, params GUILayoutOption[] o) => pos;
        public static void EndScrollView() { }
        /// <summary>
        /// Width and height options carry no value here, so sizes never affect what is recorded.
        /// </summary>
        public static GUILayoutOption Width(float w) => new GUILayoutOption();
        public static GUILayoutOption Height(float h) => new GUILayoutOption();
    }
}
