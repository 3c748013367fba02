// Part of the engine stand-in (stubs/UnityEngine): GameObject, a named node of the object tree holding components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_DontDestroyOnLoad;

        /// <summary>The scene the object was made in (the active scene then); it goes when that scene is unloaded.</summary>
        [NonSerialized] internal int m_SceneHandle = SceneManagement.SceneManager.s_ActiveHandle;

        /// <summary>True on the root of a prefab template loaded by Resources: its tree lives outside the scene and gets no messages.</summary>
        [NonSerialized] internal bool m_IsTemplate;

        internal bool IsAsset
        {
            get { return m_Transform.root.m_GameObject.m_IsTemplate; }
        }


        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool isTemplate)
        {
            this.name = name;
            m_IsTemplate = isTemplate;
            m_Transform = new Transform();
            AttachComponent(m_Transform);
            EngineLoop.Register(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// The layer is stored as any int in this stub, unlike Unity, which accepts only layers 0
        /// to 31 and logs an error for any other value.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || IsAsset)
                {
                    return false;
                }
                Transform t = m_Transform;
                while (t != null)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                    t = t.m_Parent;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            EngineLoop.OnActiveChanged(this, wasActive);
        }

        // ---- Components ----

        internal void AttachComponent(Component component)
        {
            component.m_GameObject = this;
            m_Components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return m_Transform;
            }
            if (componentType == typeof(RectTransform))
            {
                return ReplaceTransformWithRect();
            }
            foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent req = (RequireComponent)attr;
                foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            Cloner.FillSavedDefaults(component, 0);
            AttachComponent(component);
            EngineLoop.OnComponentAdded(component);
            return component;
        }

        internal RectTransform ReplaceTransformWithRect()
        {
            RectTransform rect = m_Transform as RectTransform;
            if (rect != null)
            {
                return rect;
            }
            rect = new RectTransform();
            Transform old = m_Transform;
            rect.m_GameObject = this;
            rect.TakeOver(old);
            m_Components[m_Components.IndexOf(old)] = rect;
            m_Transform = rect;
            old.m_Destroyed = true;
            return rect;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T && !IsNull(c))
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !IsNull(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents<T>(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components)
            {
                if (c is T && !IsNull(c))
                {
                    results.Add((T)(object)c);
                }
            }
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !IsNull(c))
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = GetComponentInChildren(typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !IsActiveForSearch())
            {
                return null;
            }
            Component found = GetComponent(type);
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                found = child.m_GameObject.GetComponentInChildren(type, includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Prefab templates have no active state of their own; searches through them look at the active flags.</summary>
        bool IsActiveForSearch()
        {
            if (!IsAsset)
            {
                return activeInHierarchy;
            }
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.m_ActiveSelf)
                {
                    return false;
                }
            }
            return true;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInChildren<T>(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren<T>(false, results);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive))
            {
                results.Add((T)(object)c);
            }
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(type, includeInactive, list);
            return list.ToArray();
        }

        void CollectInChildren(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !IsActiveForSearch())
            {
                return;
            }
            list.AddRange(GetComponents(type));
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.m_GameObject.CollectInChildren(type, includeInactive, list);
            }
        }

        public T GetComponentInParent<T>()
        {
            Component c = GetComponentInParent(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (t.m_GameObject.IsActiveForSearch())
                {
                    Component c = t.m_GameObject.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (includeInactive || t.m_GameObject.IsActiveForSearch())
                {
                    foreach (T c in t.m_GameObject.GetComponents<T>())
                    {
                        list.Add(c);
                    }
                }
            }
            return list.ToArray();
        }

        // ---- Messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        /// <summary>
        /// The message goes to the components even when this object is not active in the hierarchy,
        /// unlike Unity, which sends no messages to inactive objects.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || IsNull(c))
                {
                    continue;
                }
                MethodInfo method = EngineLoop.FindMethod(c.GetType(), methodName);
                if (method == null)
                {
                    continue;
                }
                received = true;
                ParameterInfo[] ps = method.GetParameters();
                method.Invoke(c, ps.Length == 0 ? null : new object[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // ---- Finding ----

        public static GameObject Find(string name)
        {
            return EngineLoop.FindByPath(name, false);
        }
    }
}
