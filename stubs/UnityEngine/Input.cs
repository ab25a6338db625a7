// Part of the plain stand-in for the Unity engine (Unity is not rebuilt): Input; the host sets keys, buttons and axes.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Space = 32, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public static class Input
    {
        class Switches
        {
            public readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
            public void Set(string name, bool pressed)
            {
                if (pressed && held.Add(name)) down.Add(name);
                if (!pressed && held.Remove(name)) up.Add(name);
            }
            public void EndFrame() { down.Clear(); up.Clear(); }
        }
        static readonly Switches s_Keys = new Switches(), s_Buttons = new Switches();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        static string Name(KeyCode key) { return key.ToString().ToLowerInvariant(); }

        /// <summary>
        /// A key name that was never set reads false here, while Unity throws an ArgumentException
        /// for a name it does not know.
        /// </summary>
        public static bool GetKey(string name) { return s_Keys.held.Contains(name); }
        public static bool GetKey(KeyCode key) { return GetKey(Name(key)); }
        public static bool GetKeyDown(string name) { return s_Keys.down.Contains(name); }
        public static bool GetKeyDown(KeyCode key) { return GetKeyDown(Name(key)); }
        public static bool GetKeyUp(string name) { return s_Keys.up.Contains(name); }
        public static bool GetKeyUp(KeyCode key) { return GetKeyUp(Name(key)); }
        /// <summary>
        /// An unset axis reads 0 here, while Unity throws. There is no smoothing either, so
        /// GetAxisRaw matches GetAxis.
        /// </summary>
        public static float GetAxis(string name) { return s_Axes.TryGetValue(name, out float v) ? v : 0f; }
        public static float GetAxisRaw(string name) { return GetAxis(name); }
        public static bool GetButton(string name) { return s_Buttons.held.Contains(name); }
        public static bool GetButtonDown(string name) { return s_Buttons.down.Contains(name); }
        public static bool GetButtonUp(string name) { return s_Buttons.up.Contains(name); }

        // The host's part.
        public static void SetKey(string name, bool down) { s_Keys.Set(name, down); }
        public static void SetKey(KeyCode key, bool down) { SetKey(Name(key), down); }
        public static void SetButton(string name, bool down) { s_Buttons.Set(name, down); }
        public static void SetAxis(string name, float value) { s_Axes[name] = value; }

        internal static void EndFrame() { s_Keys.EndFrame(); s_Buttons.EndFrame(); }
        internal static void Reset()
        {
            foreach (Switches s in new[] { s_Keys, s_Buttons }) { s.held.Clear(); s.EndFrame(); }
            s_Axes.Clear();
        }
    }
}
