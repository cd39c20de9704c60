// Stand-in for the Unity engine API (not the engine itself): Input (fed by the host) and KeyCode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadMinus = 269, KeypadPlus = 270,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode>
        {
            { "backspace", KeyCode.Backspace }, { "tab", KeyCode.Tab }, { "return", KeyCode.Return },
            { "escape", KeyCode.Escape }, { "space", KeyCode.Space }, { "delete", KeyCode.Delete },
            { "[-]", KeyCode.KeypadMinus }, { "[+]", KeyCode.KeypadPlus },
            { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "right", KeyCode.RightArrow }, { "left", KeyCode.LeftArrow },
            { "right shift", KeyCode.RightShift }, { "left shift", KeyCode.LeftShift },
            { "right ctrl", KeyCode.RightControl }, { "left ctrl", KeyCode.LeftControl }, { "menu", KeyCode.Menu },
            { "mouse 0", KeyCode.Mouse0 }, { "mouse 1", KeyCode.Mouse1 }, { "mouse 2", KeyCode.Mouse2 }
        };

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        /// <summary>
        /// Returns exactly -1, 0 or 1 from the arrow and WASD keys, with no delay. Unity's default
        /// Horizontal and Vertical axes ramp toward these values through sensitivity and gravity,
        /// and also read joysticks.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (axisName == "Horizontal") return Axis(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A);
            if (axisName == "Vertical") return Axis(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        static float Axis(KeyCode plus, KeyCode plus2, KeyCode minus, KeyCode minus2)
        {
            return (GetKey(plus) || GetKey(plus2) ? 1f : 0f) - (GetKey(minus) || GetKey(minus2) ? 1f : 0f);
        }

        static KeyCode KeyFromName(string name)
        {
            KeyCode key;
            string n = name.ToLowerInvariant();
            if (names.TryGetValue(n, out key)) return key;
            if (n.Length == 1 && (char.IsAsciiLetterLower(n[0]) || char.IsAsciiDigit(n[0]))) return (KeyCode)n[0];
            if (n.Length == 3 && n[0] == '[' && char.IsAsciiDigit(n[1]) && n[2] == ']') return KeyCode.Keypad0 + (n[1] - '0');
            if (Enum.TryParse(name, true, out key) && Enum.IsDefined(key)) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        /// <summary>
        /// A host-side entry with no Unity counterpart: pressing a key that is not already held
        /// marks it down, and releasing a held key marks it up. Both marks last until EndFrame
        /// clears them.
        /// </summary>
        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (isHeld && held.Add(key)) down.Add(key);
            else if (!isHeld && held.Remove(key)) up.Add(key);
        }

        public static void SetKey(string name, bool isHeld) { SetKey(KeyFromName(name), isHeld); }
        public static void SetMouseButton(int button, bool isHeld) { SetKey(KeyCode.Mouse0 + button, isHeld); }
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void SetScroll(Vector2 delta) { mouseScrollDelta = delta; }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            mouseScrollDelta = Vector2.zero;
        }
    }
}
