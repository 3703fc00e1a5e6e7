// Plain stand-in for Unity's engine: keys, mouse buttons and the mouse axes, read through the
// game's button table (InputManager.txt beside the game). The host presses and releases keys.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _heldLastFrame = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static Dictionary<string, List<KeyCode>> _buttons;
        private static Vector2 _mouseMove;
        private static Vector2 _mouseThisFrame;

        internal static void Reset()
        {
            _held.Clear();
            _heldLastFrame.Clear();
            _down.Clear();
            _mouseMove = _mouseThisFrame = Vector2.zero;
        }

        /// <summary>The host holds a key down or lets it go; a key newly held is down for one frame.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                _held.Add(key);
            }
            else
            {
                _held.Remove(key);
            }
        }

        /// <summary>The host moves the mouse by this much during the next frame.</summary>
        public static void MoveMouse(float dx, float dy)
        {
            _mouseMove = new Vector2(dx, dy);
        }

        internal static void BeginFrame()
        {
            _down.Clear();
            foreach (var key in _held)
            {
                if (!_heldLastFrame.Contains(key))
                {
                    _down.Add(key);
                }
            }
            _heldLastFrame.Clear();
            _heldLastFrame.UnionWith(_held);
            _mouseThisFrame = _mouseMove;
            _mouseMove = Vector2.zero;
        }

        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }

        public static bool GetMouseButtonDown(int button) { return _down.Contains(KeyCode.Mouse0 + button); }

        public static bool GetButton(string name) { return Button(name).Exists(_held.Contains); }

        public static bool GetButtonDown(string name) { return Button(name).Exists(_down.Contains); }

        public static float GetAxis(string name)
        {
            // Only these two axis names exist here, and each gives the raw mouse motion for the
            // frame. Unity instead reads axes, and their sensitivity, from the project's input
            // settings.
            switch (name)
            {
                case "TurnLauncher": return _mouseThisFrame.x;
                case "TiltLauncher": return _mouseThisFrame.y;
                default: throw new ArgumentException("Input Axis " + name + " is not setup.");
            }
        }

        private static List<KeyCode> Button(string name)
        {
            if (_buttons == null)
            {
                _buttons = new Dictionary<string, List<KeyCode>>();
                // The button table is read from this text file rather than from Unity's project
                // input settings.
                foreach (var line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "InputManager.txt")))
                {
                    var parts = line.Split('=');
                    if (parts.Length == 2)
                    {
                        var keys = new List<KeyCode>();
                        foreach (var key in parts[1].Split(','))
                        {
                            keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), key.Trim()));
                        }
                        _buttons[parts[0].Trim()] = keys;
                    }
                }
            }
            if (!_buttons.TryGetValue(name, out var found))
            {
                throw new ArgumentException("Input Button " + name + " is not setup.");
            }
            return found;
        }
    }

    public enum KeyCode
    {
        None,
        Space, Escape, Return, Equals, Minus,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        Mouse0, Mouse1, Mouse2,
    }
}
