// Part of the engine stand-in (stubs/UnityEngine): Screen, the size of a screen that is never drawn.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; internal set; } = 1280;

        public static int height { get; internal set; } = 720;

        public static int sleepTimeout { get; set; }
    }
}
