// Part of the engine stand-in (stubs/UnityEngine): Animator and the legacy Animation — they remember what was last played and let its time run with Time, and send the animation events a prefab lists; nothing moves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AvatarTarget
    {
        Root = 0,
        Body = 1,
        LeftFoot = 2,
        RightFoot = 3,
        LeftHand = 4,
        RightHand = 5
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    /// <summary>What an Animator reports about the state it is in.</summary>
    public struct AnimatorStateInfo
    {
        internal int m_FullPathHash;
        internal int m_ShortNameHash;
        internal float m_NormalizedTime;
        internal float m_Length;

        public int fullPathHash { get { return m_FullPathHash; } }
        public int shortNameHash { get { return m_ShortNameHash; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }

        /// <summary>True for the state's own name or its "Layer.Name" path.</summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPathHash || hash == m_ShortNameHash;
        }
    }

    /// <summary>
    /// An Animator without a controller: Play/CrossFade set the current state (on the base layer),
    /// whose time runs with Time and speed; a state lasts stateLength seconds. Parameters are kept.
    /// </summary>
    public class Animator : Behaviour
    {
        /// <summary>How long a state lasts (no controller says); a prefab may set it.</summary>
        internal float stateLength = 1f;

        [NonSerialized] private string m_State = "";
        [NonSerialized] private float m_StateTime;
        [NonSerialized] private float m_LastTime;
        [NonSerialized] private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        /// <summary>The clips' animation events (no clips here: a prefab lists them): at time seconds into state, function is sent to this object.</summary>
        internal List<StateEvent> events = new List<StateEvent>();
        [NonSerialized] private List<StateEvent> m_Pending = new List<StateEvent>();
        [NonSerialized] private static readonly List<Animator> s_Playing = new List<Animator>();

        [Serializable]
        internal class StateEvent
        {
            public string state;
            public float time;
            public string function;
        }

        public float speed { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return (int)~crc;
        }

        public void Play(string stateName)
        {
            m_State = stateName ?? "";
            m_StateTime = 0f;
            m_LastTime = Time.time;
            m_Pending = events.FindAll(e => e.state == m_State);
            if (m_Pending.Count > 0 && !s_Playing.Contains(this))
            {
                s_Playing.Add(this);
            }
        }

        /// <summary>Each frame, after Update: sends the events whose time in the current state has come.</summary>
        internal static void FireEvents()
        {
            foreach (Animator anim in s_Playing.ToArray())
            {
                if (anim == null || anim.m_Pending.Count == 0)
                {
                    s_Playing.Remove(anim);
                    continue;
                }
                float stateTime = anim.GetCurrentAnimatorStateInfo(0).normalizedTime * anim.stateLength;
                foreach (StateEvent e in anim.m_Pending.FindAll(e => e.time <= stateTime))
                {
                    anim.m_Pending.Remove(e);
                    if (anim.isActiveAndEnabled)
                    {
                        anim.gameObject.SendMessage(e.function, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            Play(stateName);
        }

        /// <summary>No controller lists the states, so only a state played before is known.</summary>
        public bool HasState(int layerIndex, int stateID)
        {
            return layerIndex == 0 && m_State.Length > 0
                && (stateID == StringToHash(m_State) || stateID == StringToHash("Base Layer." + m_State));
        }

        /// <summary>No controller holds the transitions, so a trigger leads to the state of the same name.</summary>
        public void SetTrigger(string name)
        {
            Play(name);
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        /// <summary>Sets the target of MatchTarget; nothing is matched here.</summary>
        public void SetTarget(AvatarTarget targetIndex, float targetNormalizedTime)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float now = Time.time;
            m_StateTime += (now - m_LastTime) * speed;
            m_LastTime = now;
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_ShortNameHash = StringToHash(m_State);
            info.m_FullPathHash = StringToHash("Base Layer." + m_State);
            info.m_Length = stateLength;
            info.m_NormalizedTime = stateLength > 0f ? m_StateTime / stateLength : 1f;
            return info;
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; internal set; }
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        internal float m_StartTime;
        internal bool m_Playing;

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float length
        {
            get { return clip == null ? 0f : clip.length; }
        }

        internal bool IsRunning
        {
            get
            {
                if (!m_Playing)
                {
                    return false;
                }
                WrapMode mode = clip == null ? WrapMode.Default : clip.wrapMode;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever)
                {
                    return true;
                }
                float rate = Mathf.Abs(speed);
                if (rate == 0f || (Time.time - m_StartTime) * rate >= length)
                {
                    m_Playing = false;
                }
                return m_Playing;
            }
        }
    }

    /// <summary>
    /// The legacy animation player: its clips (the default one and those added) become states;
    /// Play starts one, which plays for its clip's length. Playing a name it has no clip for plays
    /// an empty clip, over at once.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        internal List<AnimationClip> clips = new List<AnimationClip>();

        [NonSerialized] private List<AnimationState> m_States;

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState state in States)
                {
                    if (state.name == name)
                    {
                        return state;
                    }
                }
                return null;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in States)
                {
                    if (state.IsRunning)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.IsRunning;
        }

        public bool Play(string animation)
        {
            AnimationState target = this[animation];
            if (target == null)
            {
                AnimationClip empty = new AnimationClip();
                empty.name = animation;
                target = new AnimationState(empty, animation);
                States.Add(target);
            }
            foreach (AnimationState state in States)
            {
                state.m_Playing = false;
            }
            target.m_Playing = true;
            target.m_StartTime = Time.time;
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(States).GetEnumerator();
        }

        private List<AnimationState> States
        {
            get
            {
                if (m_States == null)
                {
                    m_States = new List<AnimationState>();
                    if (clip != null)
                    {
                        m_States.Add(new AnimationState(clip, clip.name));
                    }
                    foreach (AnimationClip c in clips)
                    {
                        if (c != null && c != clip)
                        {
                            m_States.Add(new AnimationState(c, c.name));
                        }
                    }
                }
                return m_States;
            }
        }
    }
}
