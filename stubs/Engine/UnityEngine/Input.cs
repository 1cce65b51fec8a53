// Stand-in for the engine's Input: the player's commands set the mouse, its buttons and keys for a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only five keys exist in this stub, while Unity's KeyCode names every key.
    /// </summary>
    public enum KeyCode { Return, Backslash, KeypadEnter, E, Q }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        static readonly HashSet<int> buttonsHeld = new HashSet<int>(), buttonsDown = new HashSet<int>(), buttonsRelease = new HashSet<int>();
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysRelease = new HashSet<KeyCode>();

        /// <summary>
        /// This stub always reports 0 touches and an empty array, unlike Unity, which reports the
        /// screen's current touches.
        /// </summary>
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }

        public static bool GetMouseButton(int button) { return buttonsHeld.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }
        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        /// <summary>Presses a mouse button for the next frame; with hold it stays down until ReleaseMouse.</summary>
        public static void PressMouse(int button, bool hold)
        {
            buttonsHeld.Add(button);
            buttonsDown.Add(button);
            if (!hold) buttonsRelease.Add(button);
        }

        public static void ReleaseMouse(int button) { buttonsRelease.Add(button); }

        /// <summary>Presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            keysHeld.Add(key);
            keysDown.Add(key);
            keysRelease.Add(key);
        }

        internal static void EndFrame()
        {
            buttonsDown.Clear();
            foreach (var b in buttonsRelease) buttonsHeld.Remove(b);
            buttonsRelease.Clear();
            keysDown.Clear();
            foreach (var k in keysRelease) keysHeld.Remove(k);
            keysRelease.Clear();
        }
    }
}
