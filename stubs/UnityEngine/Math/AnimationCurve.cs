// Part of the engine stand-in (stubs/UnityEngine): AnimationCurve and Keyframe; a curve evaluates linearly between its keys.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve()
            : this(new Keyframe[0])
        {
        }

        /// <summary>A copy of the keys, sorted by time.</summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set
            {
                m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length { get { return m_Keys.Length; } }

        /// <summary>The value at time: the first or last key's value outside the keys, linear between them.</summary>
        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0)
            {
                return 0f;
            }
            if (time <= m_Keys[0].time)
            {
                return m_Keys[0].value;
            }
            for (int i = 1; i < m_Keys.Length; i++)
            {
                if (time <= m_Keys[i].time)
                {
                    Keyframe from = m_Keys[i - 1];
                    Keyframe to = m_Keys[i];
                    float span = to.time - from.time;
                    float t = span <= 0f ? 1f : (time - from.time) / span;
                    return from.value + (to.value - from.value) * t;
                }
            }
            return m_Keys[m_Keys.Length - 1].value;
        }
    }
}
