// Stand-in for Unity's Input (UnityEngine): keys, mouse and axes, set by the start program or tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Input state set from outside: a press shows in GetKeyDown during the next frame only, a
    /// release in GetKeyUp during the next frame; GetKey while held. Axes keep their value until set again.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (isHeld && held.Add(key))
            {
                pressed.Add(key);
            }
            else if (!isHeld && held.Remove(key))
            {
                released.Add(key);
            }
        }

        public static void SetMouseButton(int button, bool isHeld) => SetKey(KeyCode.Mouse0 + button, isHeld);

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static bool GetKey(KeyCode key) => held.Contains(key) || down.Contains(key);

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        /// <summary>By key name: a letter, a digit, or a KeyCode name.</summary>
        public static bool GetKeyDown(string name) => GetKeyDown(KeyOf(name));

        public static bool anyKeyDown => down.Count > 0;

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        private static KeyCode KeyOf(string name)
        {
            if (name.Length == 1 && char.IsDigit(name[0]))
            {
                return KeyCode.Alpha0 + (name[0] - '0');
            }
            if (Enum.TryParse(name.Replace(" ", ""), true, out KeyCode key) && !char.IsDigit(name[0]))
            {
                return key;
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        /// <summary>Latches the presses and releases since the last frame.</summary>
        internal static void BeginFrame()
        {
            down.Clear();
            up.Clear();
            down.UnionWith(pressed);
            up.UnionWith(released);
            pressed.Clear();
            released.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            pressed.Clear();
            released.Clear();
            down.Clear();
            up.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
