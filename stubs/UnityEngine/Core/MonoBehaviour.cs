// Part of the engine stand-in (stubs/UnityEngine): MonoBehaviour, the base of the game's scripts (coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Lifecycle state kept by the frame loop.</summary>
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_Started;
        [NonSerialized] internal bool m_EnabledCalled;
        [NonSerialized] internal List<Coroutine> m_Coroutines;
        [NonSerialized] internal List<InvokeEntry> m_Invokes;

        internal sealed class InvokeEntry
        {
            public string MethodName;
            public float NextTime;
            public float RepeatRate;
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        // ---- Coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutineCore(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = EngineLoop.FindMethod(GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
            IEnumerator routine = method.Invoke(this, args) as IEnumerator;
            if (routine == null)
            {
                return null;
            }
            return StartCoroutineCore(routine, methodName);
        }

        Coroutine StartCoroutineCore(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (IsNull(this) || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine, methodName);
            if (m_Coroutines == null)
            {
                m_Coroutines = new List<Coroutine>();
            }
            m_Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (m_Coroutines == null || routine == null)
            {
                return;
            }
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                if (c.m_Root == routine)
                {
                    c.Stop();
                }
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(string methodName)
        {
            if (m_Coroutines == null)
            {
                return;
            }
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                if (c.m_MethodName == methodName)
                {
                    c.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            if (m_Coroutines == null)
            {
                return;
            }
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                c.Stop();
            }
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time)
        {
            AddInvoke(methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            AddInvoke(methodName, time, repeatRate);
        }

        void AddInvoke(string methodName, float time, float repeatRate)
        {
            if (m_Invokes == null)
            {
                m_Invokes = new List<InvokeEntry>();
            }
            m_Invokes.Add(new InvokeEntry { MethodName = methodName, NextTime = Time.time + time, RepeatRate = repeatRate });
        }

        public void CancelInvoke()
        {
            if (m_Invokes != null)
            {
                m_Invokes.Clear();
            }
        }

        public void CancelInvoke(string methodName)
        {
            if (m_Invokes != null)
            {
                m_Invokes.RemoveAll(e => e.MethodName == methodName);
            }
        }
    }
}
