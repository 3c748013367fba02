// Part of the engine stand-in (stubs/UnityEngine): ScriptableObject, a script-defined asset (Awake and OnEnable when created or loaded).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.SendCreated();
            return so;
        }

        internal void SendCreated()
        {
            EngineLoop.SendTo(this, "Awake");
            EngineLoop.SendTo(this, "OnEnable");
        }
    }
}
