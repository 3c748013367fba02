// Part of the engine stand-in (stubs/UnityEngine): Input; no keyboard, mouse or touch screen is attached, the player's commands stand in for them: a key pressed through PressKey is down for one frame, a click (PressMouseButton) holds the left mouse button down for one frame, and the pointer stays where MovePointer last put it.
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

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static KeyCode s_PressedKey = KeyCode.None;
        static int s_PressedFrame = -1;
        static Vector3 s_Pointer = Vector3.zero;
        static int s_MouseDownFrame = -1;

        /// <summary>Holds the key down during the next frame only (the player's `key` command).</summary>
        public static void PressKey(KeyCode key)
        {
            s_PressedKey = key;
            s_PressedFrame = Time.frameCount + 1;
        }

        /// <summary>Moves the pointer to a screen point (pixels, 0,0 bottom left), where it stays (the player's `point` command).</summary>
        public static void MovePointer(Vector3 position)
        {
            s_Pointer = new Vector3(position.x, position.y, 0f);
        }

        /// <summary>Puts the left mouse button down during the next frame (the player's `click`, a tap on the screen).</summary>
        public static void PressMouseButton()
        {
            s_MouseDownFrame = Time.frameCount + 1;
        }

        public static bool anyKey
        {
            get { return false; }
        }

        public static Vector3 mousePosition
        {
            get { return s_Pointer; }
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch[] touches
        {
            get { return new Touch[0]; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key == s_PressedKey && Time.frameCount == s_PressedFrame;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && Time.frameCount == s_MouseDownFrame;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && Time.frameCount == s_MouseDownFrame;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }
    }
}
