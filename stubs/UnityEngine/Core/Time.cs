// Part of the engine stand-in (stubs/UnityEngine): Time, the game clock advanced by the frame loop.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();

        internal static float s_Time;
        internal static float s_UnscaledTime;
        internal static float s_DeltaTime;
        internal static float s_UnscaledDeltaTime;
        internal static int s_FrameCount;

        public static float timeScale { get; set; } = 1f;

        public static float time
        {
            get { return s_Time; }
        }

        public static float unscaledTime
        {
            get { return s_UnscaledTime; }
        }

        public static float deltaTime
        {
            get { return s_DeltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_UnscaledDeltaTime; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        /// <summary>Wall-clock seconds since the program started.</summary>
        public static float realtimeSinceStartup
        {
            get { return (float)s_Clock.Elapsed.TotalSeconds; }
        }

        /// <summary>Moves the clock one frame on; called by the frame loop at the start of each frame.</summary>
        internal static void Advance(float unscaledStep)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = unscaledStep;
            s_DeltaTime = unscaledStep * timeScale;
            s_UnscaledTime += unscaledStep;
            s_Time += s_DeltaTime;
        }
    }
}
