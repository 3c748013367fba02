// Part of the engine stand-in (stubs/UnityEngine): AudioSource, AudioClip and AudioListener — nothing is heard; a source counts as playing for its clip's length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioListener : Behaviour
    {
    }

    /// <summary>
    /// Keeps its settings. Play starts the clip's time running with Time; it stops being played
    /// after the clip's length (at once for an empty or missing clip) unless it loops.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private bool m_Playing;
        private bool m_Paused;
        private float m_StartTime;
        private float m_PausedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get { return m_Playing && !m_Paused && (loop || Elapsed < ClipLength); }
        }

        /// <summary>The playback position in seconds.</summary>
        public float time
        {
            get
            {
                if (!m_Playing)
                {
                    return 0f;
                }
                float length = ClipLength;
                float elapsed = Elapsed;
                if (loop && length > 0f)
                {
                    return elapsed % length;
                }
                return elapsed < length ? elapsed : 0f;
            }
        }

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
            m_StartTime = Time.time;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (m_Playing && !m_Paused)
            {
                m_Paused = true;
                m_PausedAt = Time.time;
            }
        }

        private float ClipLength
        {
            get { return clip == null ? 0f : clip.length; }
        }

        private float Elapsed
        {
            get { return ((m_Paused ? m_PausedAt : Time.time) - m_StartTime) * Mathf.Abs(pitch); }
        }
    }
}
