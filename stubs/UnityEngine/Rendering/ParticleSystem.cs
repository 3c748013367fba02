// Part of the engine stand-in (stubs/UnityEngine): ParticleSystem, Light and Projector — they keep their settings; nothing is emitted or lit.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A particle system simulates nothing. It counts as playing from Play (or, with playOnAwake,
    /// from the first time it is asked) until Stop, or until duration has passed when not looping.
    /// </summary>
    public class ParticleSystem : Component
    {
        // Settings a prefab may give (the engine keeps them in its main module, which no script reads).
        internal float duration = 5f;
        internal bool loop;
        internal bool playOnAwake = true;

        [NonSerialized] private bool m_Controlled;
        [NonSerialized] private bool m_Playing;
        [NonSerialized] private bool m_Paused;
        [NonSerialized] private float m_StartTime;
        [NonSerialized] internal bool m_EmissionEnabled = true;

        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.m_EmissionEnabled; }
                set { m_System.m_EmissionEnabled = value; }
            }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_Controlled)
                {
                    m_Controlled = true;
                    if (playOnAwake)
                    {
                        m_Playing = true;
                        m_StartTime = Time.time;
                    }
                }
                // A non-looping system stops as soon as duration has passed, unlike Unity, where
                // it counts as playing until its last particles have died.
                if (m_Playing && !m_Paused && !loop && Time.time - m_StartTime >= duration)
                {
                    m_Playing = false;
                }
                return m_Playing && !m_Paused;
            }
        }

        public bool isPaused
        {
            get { return m_Paused; }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_Controlled = true;
                if (!system.m_Paused || !system.m_Playing)
                {
                    system.m_StartTime = Time.time;
                }
                system.m_Playing = true;
                system.m_Paused = false;
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_Controlled = true;
                system.m_Playing = false;
                system.m_Paused = false;
            }
        }

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_Controlled = true;
                system.m_Paused = true;
            }
        }

        public bool IsAlive()
        {
            return IsAlive(true);
        }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (system.isPlaying || system.m_Paused)
                {
                    return true;
                }
            }
            return false;
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            if (!withChildren || gameObject == null)
            {
                return new ParticleSystem[] { this };
            }
            return GetComponentsInChildren<ParticleSystem>(true);
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Projector : Behaviour
    {
        public Material material { get; set; }
        public float nearClipPlane { get; set; } = 0.1f;
        public float farClipPlane { get; set; } = 100f;
    }
}
