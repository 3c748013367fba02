// Part of the engine stand-in (stubs/UnityEngine): coroutines and the things they can wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>A wait the coroutine runner asks each frame whether to keep waiting.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_Predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_Predicate(); }
        }
    }

    /// <summary>Something that finishes later (a scene load, a web request); a coroutine may wait on it.</summary>
    public class AsyncOperation : YieldInstruction
    {
        bool m_IsDone;
        float m_Progress;

        public virtual bool isDone
        {
            get { return m_IsDone; }
        }

        public virtual float progress
        {
            get { return m_Progress; }
        }

        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        /// <summary>
        /// In this stub, a handler added after SetDone has run is never called; Unity calls a
        /// handler registered on an operation that has already completed right away.
        /// </summary>
        public event Action<AsyncOperation> completed;

        protected internal void SetProgress(float value)
        {
            m_Progress = value;
        }

        /// <summary>Marks the operation done and raises completed.</summary>
        protected internal void SetDone()
        {
            if (m_IsDone)
            {
                return;
            }
            m_IsDone = true;
            m_Progress = 1f;
            if (completed != null)
            {
                completed(this);
            }
        }
    }

    /// <summary>A running coroutine: a stack of enumerators (nested ones on top) and what the top one waits on.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase
        {
            FixedUpdate,
            Update,
            EndOfFrame
        }

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal readonly string m_MethodName;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();

        internal bool m_Done;
        object m_Waiting;
        int m_YieldFrame;
        bool m_YieldedInEndOfFrame;
        float m_YieldTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Root = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            if (m_Done)
            {
                return;
            }
            m_Done = true;
            m_Stack.Clear();
            if (m_Owner.m_Coroutines != null)
            {
                m_Owner.m_Coroutines.Remove(this);
            }
        }

        /// <summary>Called by the frame loop in each phase; resumes the coroutine if what it waits on is over.</summary>
        internal void TryResume(Phase phase)
        {
            if (m_Done || !IsReady(phase))
            {
                return;
            }
            Step();
        }

        bool IsReady(Phase phase)
        {
            int frame = Time.frameCount;
            object w = m_Waiting;
            if (w is WaitForEndOfFrame)
            {
                return phase == Phase.EndOfFrame && (frame > m_YieldFrame || !m_YieldedInEndOfFrame);
            }
            if (w is WaitForFixedUpdate)
            {
                return phase == Phase.FixedUpdate && frame > m_YieldFrame;
            }
            if (phase != Phase.Update || frame <= m_YieldFrame)
            {
                return false;
            }
            WaitForSeconds seconds = w as WaitForSeconds;
            if (seconds != null)
            {
                return Time.time >= m_YieldTime + seconds.m_Seconds;
            }
            Coroutine other = w as Coroutine;
            if (other != null)
            {
                return other.m_Done;
            }
            AsyncOperation op = w as AsyncOperation;
            if (op != null)
            {
                return op.isDone;
            }
            return true;
        }

        /// <summary>Runs the coroutine up to its next yield.</summary>
        internal void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Waiting = current;
                m_YieldFrame = Time.frameCount;
                m_YieldTime = Time.time;
                m_YieldedInEndOfFrame = EngineLoop.InEndOfFrame;
                return;
            }
        }
    }
}
