// Part of the engine stand-in (stubs/UnityEngine): UnityEvent, an event with saved (persistent) listeners from prefab files and listeners added at run time.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Unity also declares UnityAction with three and four arguments, and UnityEvent with up to
    /// four. This stub stops at two for UnityAction and at one for UnityEvent.
    /// </summary>
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>A saved listener: a method on an object, called with the event's arguments, or with its own argument, or with none.</summary>
    internal sealed class PersistentCall
    {
        public Object Target;
        public string MethodName;
        public bool HasArgument;
        public object Argument;

        public void Invoke(object[] eventArgs)
        {
            if (Object.IsNull(Target))
            {
                return;
            }
            foreach (MethodInfo m in Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (m.Name != MethodName)
                {
                    continue;
                }
                object[] args = ArgumentsFor(m.GetParameters(), eventArgs);
                if (args != null)
                {
                    try
                    {
                        m.Invoke(Target, args);
                    }
                    catch (TargetInvocationException e) when (e.InnerException != null)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                    return;
                }
            }
            Debug.LogError("UnityEvent: no method " + MethodName + " on " + Target.GetType().Name + " that takes the given arguments");
        }

        object[] ArgumentsFor(ParameterInfo[] ps, object[] eventArgs)
        {
            if (HasArgument)
            {
                if (ps.Length != 1)
                {
                    return null;
                }
                object value = Argument;
                if (value != null && !ps[0].ParameterType.IsInstanceOfType(value))
                {
                    try
                    {
                        Type type = ps[0].ParameterType;
                        if (type.IsEnum)
                        {
                            value = value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, Convert.ToInt64(value));
                        }
                        else
                        {
                            value = Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                return new object[] { value };
            }
            if (ps.Length == 0)
            {
                return new object[0];
            }
            if (ps.Length != eventArgs.Length)
            {
                return null;
            }
            for (int i = 0; i < ps.Length; i++)
            {
                if (eventArgs[i] != null && !ps[i].ParameterType.IsInstanceOfType(eventArgs[i]))
                {
                    return null;
                }
            }
            return eventArgs;
        }
    }

    public abstract class UnityEventBase
    {
        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public int GetPersistentEventCount()
        {
            return m_PersistentCalls.Count;
        }

        public string GetPersistentMethodName(int index)
        {
            return m_PersistentCalls[index].MethodName;
        }

        public Object GetPersistentTarget(int index)
        {
            return m_PersistentCalls[index].Target;
        }

        internal void AddPersistentCall(Object target, string methodName, bool hasArgument, object argument)
        {
            m_PersistentCalls.Add(new PersistentCall { Target = target, MethodName = methodName, HasArgument = hasArgument, Argument = argument });
        }

        internal abstract void ClearRuntimeListeners();

        /// <summary>A copy for Instantiate: saved listeners and their object arguments re-pointed through map, listeners added at run time left out.</summary>
        internal UnityEventBase CloneFor(Func<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy.ClearRuntimeListeners();
            copy.m_PersistentCalls = new List<PersistentCall>();
            foreach (PersistentCall call in m_PersistentCalls)
            {
                copy.m_PersistentCalls.Add(new PersistentCall { Target = map(call.Target), MethodName = call.MethodName, HasArgument = call.HasArgument, Argument = call.Argument is Object ? map((Object)call.Argument) : call.Argument });
            }
            return copy;
        }

        internal void InvokePersistent(object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                call.Invoke(args);
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_Listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            // List.Remove takes out only the first equal delegate, so a listener added twice still
            // runs after one removal. Unity's RemoveListener removes every runtime listener with
            // the same target and method.
            m_Listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        internal override void ClearRuntimeListeners()
        {
            m_Listeners = new List<UnityAction>();
        }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction a in m_Listeners.ToArray())
            {
                a();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_Listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            // As in UnityEvent above, only the first equal delegate is removed, whereas Unity
            // removes every match.
            m_Listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        internal override void ClearRuntimeListeners()
        {
            m_Listeners = new List<UnityAction<T0>>();
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> a in m_Listeners.ToArray())
            {
                a(arg0);
            }
        }
    }
}
