// Stand-in for UnityEngine's Time, Random, Debug, Screen and Input/KeyCode (keys and mouse set by the host).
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
        public static float time => (float)timeD;
        public static float unscaledTime => (float)unscaledTimeD;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Engine.FrameLength;
            // Each frame lasts exactly FrameLength times timeScale, whereas Unity measures
            // deltaTime from the real length of the last frame.
            deltaTime = Engine.FrameLength * timeScale;
            unscaledTimeD += unscaledDeltaTime;
            timeD += deltaTime;
        }

        // The clock runs on, for the waits of behaviours that outlive a reset.
        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = 0f;
        }
    }

    public static class Random
    {
        /// <summary>
        /// Starts at seed 0 until InitState is called, so runs repeat, whereas Unity seeds its
        /// generator differently at each launch.
        /// </summary>
        private static System.Random rng = new System.Random(0);

        public static void InitState(int seed) { rng = new System.Random(seed); }
        /// <summary>
        /// NextDouble stays below 1, so value and the float Range never reach their maximum, while
        /// Unity's include it.
        /// </summary>
        public static float value => (float)rng.NextDouble();
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static Vector2 insideUnitCircle { get { float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
    }

    // Printed as BepInEx prints Unity's own log.
    public static class Debug
    {
        public static void LogError(object message) => Console.WriteLine("[Error  : Unity Log] " + message);
        public static void LogException(Exception e) => LogError(e);
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed here, unlike Unity, which reports the actual window or screen size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> once = new HashSet<KeyCode>();
        private static HashSet<KeyCode> now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; private set; }

        // Host side: a pressed key is down for the next frame only.
        public static void Press(KeyCode key) => once.Add(key);
        public static void SetMouse(Vector3 position) => mousePosition = position;

        public static bool GetKey(KeyCode key) => now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => now.Contains(key) && !before.Contains(key);

        internal static IEnumerable<KeyCode> DownThisFrame() { foreach (KeyCode k in now) if (!before.Contains(k)) yield return k; }

        internal static void BeginFrame()
        {
            before = now;
            before.ExceptWith(once); // pressed again: it was let go in between
            now = new HashSet<KeyCode>(once);
            once.Clear();
        }

        internal static void Reset()
        {
            once.Clear();
            now = new HashSet<KeyCode>();
            before = new HashSet<KeyCode>();
            mousePosition = Vector3.zero;
        }
    }
}
