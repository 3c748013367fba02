// Part of the engine stand-in (stubs/UnityEngine): Random, pseudo-random numbers.
namespace UnityEngine
{
    public sealed class Random
    {
        private static readonly System.Random source = new System.Random();

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value
        {
            get { return (float)(source.Next(0, 16777217) / 16777216.0); }
        }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>An int in [min, max), max excluded; min when the range is empty.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return source.Next(min, max);
        }
    }
}
