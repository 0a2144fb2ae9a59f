// Stand-in for Unity's input (fed by the caller: SetTouches, SetMouseButton, mousePosition, PressKey, ReleaseButton).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Touch[] touches = new Touch[0];
        static readonly HashSet<int> mouseButtons = new HashSet<int>();
        static readonly Dictionary<KeyCode, int> keysDown = new Dictionary<KeyCode, int>();
        static readonly Dictionary<string, int> buttonsUp = new Dictionary<string, int>();

        public static Vector3 mousePosition { get; set; }
        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButton(int button) => mouseButtons.Contains(button);
        /// <summary>
        /// True in the first frame it is asked about, unlike Unity, where GetKeyDown is true only
        /// in the frame the key went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => InFrame(keysDown, key);
        /// <summary>
        /// An unknown button name gives false here, where Unity throws an ArgumentException.
        /// </summary>
        public static bool GetButtonUp(string buttonName) => InFrame(buttonsUp, buttonName);

        public static void SetTouches(params Touch[] current) { touches = current ?? new Touch[0]; }

        public static void SetMouseButton(int button, bool held)
        {
            if (held) mouseButtons.Add(button); else mouseButtons.Remove(button);
        }

        public static void PressKey(KeyCode key) { keysDown[key] = -1; }
        public static void ReleaseButton(string buttonName) { buttonsUp[buttonName] = -1; }

        internal static void Reset()
        {
            touches = new Touch[0];
            mouseButtons.Clear();
            keysDown.Clear();
            buttonsUp.Clear();
            mousePosition = Vector3.zero;
        }

        // A press counts for the whole of the first frame in which it is asked about, then lapses.
        static bool InFrame<T>(Dictionary<T, int> events, T key)
        {
            int frame;
            if (!events.TryGetValue(key, out frame)) return false;
            if (frame < 0) events[key] = frame = Time.frameCount;
            if (frame == Time.frameCount) return true;
            events.Remove(key);
            return false;
        }
    }
}
