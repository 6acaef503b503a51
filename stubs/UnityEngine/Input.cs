// Stand-in for Unity's UnityEngine.Input and KeyCode (mouse and keys set by the host, read per frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27, Space = 32 }

    public static class Input
    {
        static bool held, pressed, frameHeld, frameDown;
        static Vector3 position, framePosition;
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition => framePosition;
        public static bool GetMouseButton(int button) => button == 0 && frameHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && frameDown;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        // Stand-in only: the host's mouse (a press is kept for the next frame even if released before it) and one-frame key presses.
        public static void SetMouse(bool down, Vector3 position)
        {
            pressed |= down && !held;
            held = down;
            Input.position = position;
        }

        public static void PressKey(KeyCode key) => pendingKeys.Add(key);

        internal static void NextFrame()
        {
            frameDown = pressed;
            frameHeld = held || pressed;
            framePosition = position;
            pressed = false;
            keys.Clear();
            keys.UnionWith(pendingKeys);
            pendingKeys.Clear();
        }

        internal static void Reset()
        {
            held = pressed = frameHeld = frameDown = false;
            position = framePosition = default;
            keys.Clear();
            pendingKeys.Clear();
        }
    }
}
