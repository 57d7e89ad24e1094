// Stand-in for UnityEngine's Time, Random, Debug, Application, Screen, Input/KeyCode, LayerMask and AnimationCurve.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledTimeD;
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime => deltaTime;
        public static float time => (float)timeD;
        public static float unscaledTime => (float)unscaledTimeD;
        public static float fixedTime => (float)timeD;
        public static float fixedUnscaledTime => (float)unscaledTimeD;
        public static float realtimeSinceStartup => (float)unscaledTimeD;
        public static float timeSinceLevelLoad => (float)(timeD - levelLoadTime);
        public static int frameCount { get; private set; }
        internal static double levelLoadTime;

        // One physics step per frame, as long as the frame: FixedUpdate sees the frame's scaled length.
        public static float fixedDeltaTime { get => deltaTime; set { } }
        public static float fixedUnscaledDeltaTime => unscaledDeltaTime;
        public static float maximumDeltaTime { get; set; } = 0.33333334f;

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Engine.FrameLength;
            deltaTime = Engine.FrameLength * timeScale;
            unscaledTimeD += unscaledDeltaTime;
            timeD += deltaTime;
        }

        internal static void Reset()
        {
            // the clock runs on, for the waits of behaviours that outlive a reset
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = 0f;
        }
    }

    public static class Random
    {
        private static System.Random rng = new System.Random(0);
        private static int seedValue;

        public static int seed { get => seedValue; set => InitState(value); }
        public static void InitState(int seed) { seedValue = seed; rng = new System.Random(seed); }
        public static float value => (float)rng.NextDouble();
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static Vector2 insideUnitCircle { get { float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
        public static Vector3 onUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f || v.sqrMagnitude < 1E-06f); return v.normalized; } }
        public static Vector3 insideUnitSphere => onUnitSphere * Mathf.Pow(value, 1f / 3f);
        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
        public static Color ColorHSV() => Color.HSVToRGB(value, value, value);
        public static Color ColorHSV(float hMin, float hMax, float sMin, float sMax, float vMin, float vMax) => Color.HSVToRGB(Range(hMin, hMax), Range(sMin, sMax), Range(vMin, vMax));
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        public static void LogException(Exception e, Object context) => Write(LogType.Exception, e);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float duration = 0f) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c, float duration = 0f) { }

        // Printed as BepInEx prints Unity's own log.
        private static void Write(LogType type, object message)
        {
            string level = type == LogType.Log ? "Info   " : type == LogType.Warning ? "Warning" : "Error  ";
            string text = message is Exception e ? e.ToString() : message?.ToString() ?? "Null";
            Console.WriteLine($"[{level}: Unity Log] {text}");
            Application.Raise(text, message is Exception ex ? ex.StackTrace ?? "" : "", type);
        }
    }

    public enum RuntimePlatform { WindowsPlayer = 2, LinuxPlayer = 13 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused => true;
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static int targetFrameRate { get; set; } = 60;
        public static string version => "1.0";
        public static string productName => "ROUNDS";
        public static string dataPath => "ROUNDS_Data";
        public static string persistentDataPath => "ROUNDS_Data";
        public static bool runInBackground { get; set; } = true;
        public static void Quit() { }
        internal static void Raise(string text, string stack, LogType type) => logMessageReceived?.Invoke(text, stack, type);
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static bool fullScreen { get; set; } = true;
        public static float dpi => 96f;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Equals = 61, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), once = new HashSet<KeyCode>();
        private static HashSet<KeyCode> now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static string inputString { get; private set; } = "";

        // Host side: held keys stay down until released; a pressed key is down for the next frame only.
        public static void Hold(KeyCode key) => held.Add(key);
        public static void Release(KeyCode key) => held.Remove(key);
        public static void Press(KeyCode key) => once.Add(key);
        public static void SetMouse(Vector3 position) => mousePosition = position;

        public static bool GetKey(KeyCode key) => now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => now.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !now.Contains(key) && before.Contains(key);
        public static bool GetKey(string name) => GetKey(Parse(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
        public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static bool anyKey => now.Count > 0;
        public static bool anyKeyDown { get { foreach (KeyCode k in now) if (!before.Contains(k)) return true; return false; } }
        public static float GetAxis(string axis) => 0f;
        public static float GetAxisRaw(string axis) => 0f;
        public static bool GetButton(string button) => false;
        public static bool GetButtonDown(string button) => false;

        private static KeyCode Parse(string name) => Enum.TryParse(name, true, out KeyCode k) ? k : KeyCode.None;

        internal static IEnumerable<KeyCode> DownThisFrame() { foreach (KeyCode k in now) if (!before.Contains(k)) yield return k; }

        internal static void BeginFrame()
        {
            before = now;
            now = new HashSet<KeyCode>(held);
            now.UnionWith(once);
            once.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            once.Clear();
            now = new HashSet<KeyCode>();
            before = new HashSet<KeyCode>();
            mousePosition = Vector3.zero;
        }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int GetMask(params string[] names) { int m = 0; foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
        public static int NameToLayer(string name) => Array.IndexOf(Layers, name);
        public static string LayerToName(int layer) => layer >= 0 && layer < Layers.Length ? Layers[layer] : "";
        private static readonly string[] Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public int length => keys.Length;
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        public int AddKey(float time, float value) { List<Keyframe> k = new List<Keyframe>(keys) { new Keyframe(time, value) }; k.Sort((a, b) => a.time.CompareTo(b.time)); keys = k.ToArray(); return k.FindIndex(x => x.time == time); }

        // Linear between keys (no tangents).
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0f;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time) return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, t));
            return keys[keys.Length - 1].value;
        }
    }
}
