// Stand-in for Unity's input: state that the host sets between frames (mouse, touches, keys, axes, buttons).
// A press or release shows as GetXDown/GetXUp during the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
    }

    public static class Input
    {
        static readonly HashSet<int> mouse = new HashSet<int>(), mouseDown = new HashSet<int>(), mouseUp = new HashSet<int>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static readonly HashSet<string> buttons = new HashSet<string>(), buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; set; }

        public static void SetMouseButton(int button, bool down) => Set(mouse, mouseDown, mouseUp, button, down);
        public static bool GetMouseButtonDown(int button) => mouseDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => mouseUp.Contains(button);

        public static void SetTouches(params Touch[] touches) { touchList = touches ?? new Touch[0]; }
        public static int touchCount => touchList.Length;
        public static Touch GetTouch(int index) => touchList[index];

        public static void SetKey(KeyCode key, bool down) => Set(keys, keysDown, keysUp, key, down);
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        public static void SetButton(string name, bool down) => Set(buttons, buttonsDown, buttonsUp, name, down);
        /// <summary>
        /// A name that was never set gives false, where Unity throws for a button not defined in
        /// the Input Manager.
        /// </summary>
        public static bool GetButtonDown(string name) => buttonsDown.Contains(name);

        public static void SetAxis(string name, float value) { axes[name] = value; }
        /// <summary>
        /// Returns the value exactly as set, with no smoothing, and 0 for a name never set. Unity
        /// smooths keyboard axes and throws an ArgumentException for an axis not set up in the
        /// Input Manager.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;

        static void Set<T>(HashSet<T> held, HashSet<T> down, HashSet<T> up, T item, bool press)
        {
            if (press ? !held.Add(item) : !held.Remove(item)) return;
            (press ? down : up).Add(item);
        }

        internal static void EndFrame()
        {
            mouseDown.Clear(); mouseUp.Clear();
            keysDown.Clear(); keysUp.Clear();
            buttonsDown.Clear(); buttonsUp.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            mouse.Clear(); keys.Clear(); buttons.Clear(); axes.Clear();
            touchList = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }
}
