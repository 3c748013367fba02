// Part of the engine stand-in (stubs/UnityEngine): Input; there is no keyboard, mouse or touch screen: only a key the player presses through PressKey is down, for one frame, and a click holds the primary mouse button for one frame.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        BackQuote = 96,
        UpArrow = 273,
        DownArrow = 274,
        F12 = 293
    }

    public static class Input
    {
        static KeyCode s_PressedKey = KeyCode.None;
        static int s_PressedFrame = -1;
        static int s_MouseFrame = -1;

        /// <summary>Holds the key down during the next frame only (the player's `key` command).</summary>
        public static void PressKey(KeyCode key)
        {
            s_PressedKey = key;
            s_PressedFrame = Time.frameCount + 1;
        }

        /// <summary>Holds the primary mouse button down during the next frame only (the player's `click` command).</summary>
        public static void PressMouseButton()
        {
            s_MouseFrame = Time.frameCount + 1;
        }

        public static bool anyKey
        {
            get { return false; }
        }

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key == s_PressedKey && Time.frameCount == s_PressedFrame;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && Time.frameCount == s_MouseFrame;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }
    }
}
