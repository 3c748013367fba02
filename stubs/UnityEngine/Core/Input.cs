// Part of the engine stand-in (stubs/UnityEngine): Input; there is no keyboard, mouse or touch screen, so nothing is ever pressed.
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
            return false;
        }

        public static bool GetMouseButton(int button)
        {
            return false;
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
