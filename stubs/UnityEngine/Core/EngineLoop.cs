// Part of the engine stand-in (stubs/UnityEngine): the frame loop; it tracks the live objects and sends the scripts their messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), runs coroutines and Invokes, destroys at frame end and advances Time.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class EngineLoop
    {
        sealed class PendingDestroy
        {
            public Object Target;
            public float DueTime;
        }

        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<PendingDestroy> s_PendingDestroys = new List<PendingDestroy>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>True while the end-of-frame coroutines run.</summary>
        internal static bool InEndOfFrame;

        /// <summary>Seconds one frame lasts when Application.targetFrameRate is not set.</summary>
        internal const float DefaultFrameSeconds = 1f / 60f;

        // ---- Registry ----

        internal static void Register(GameObject go)
        {
            s_GameObjects.Add(go);
        }

        /// <summary>All scene objects not yet destroyed (prefab templates left out), in creation order.</summary>
        internal static List<GameObject> LiveGameObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in s_GameObjects)
            {
                if (!go.m_Destroyed && !go.IsAsset)
                {
                    list.Add(go);
                }
            }
            return list;
        }

        internal static List<GameObject> LiveRoots()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in s_GameObjects)
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_IsTemplate)
                {
                    list.Add(go);
                }
            }
            return list;
        }

        internal static int RootIndex(Transform t)
        {
            return LiveRoots().IndexOf(t.m_GameObject);
        }

        internal static IEnumerable<Object> FindLiveObjects(Type type)
        {
            foreach (GameObject go in LiveGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    {
                        yield return c;
                    }
                }
            }
        }

        /// <summary>
        /// GameObject.Find: a name finds any active object of that name; a path "A/B/C" finds an active object named A
        /// (a root only when the path starts with '/') and walks down through active children named B and C.
        /// </summary>
        internal static GameObject FindByPath(string path, bool rootsOnly)
        {
            if (path.StartsWith("/"))
            {
                rootsOnly = true;
                path = path.Substring(1);
            }
            string[] parts = path.Split('/');
            foreach (GameObject go in rootsOnly ? LiveRoots() : LiveGameObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy)
                {
                    continue;
                }
                GameObject found = WalkPath(go, parts, 1);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        static GameObject WalkPath(GameObject go, string[] parts, int index)
        {
            if (index == parts.Length)
            {
                return go;
            }
            // "Name#N" is the N-th active child of that name (as DescribeScreens writes repeated names).
            string name = parts[index];
            // The "Name#N" form exists only in this stub; Unity's GameObject.Find would look for a
            // child whose name is literally "Name#N".
            int ordinal = 0;
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out ordinal))
            {
                name = name.Substring(0, hash);
            }
            int seen = 0;
            foreach (Transform child in go.m_Transform.m_Children)
            {
                GameObject c = child.m_GameObject;
                if (c.name == name && c.activeInHierarchy && (ordinal == 0 || ++seen == ordinal))
                {
                    GameObject found = WalkPath(c, parts, index + 1);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in LiveGameObjects())
            {
                foreach (Component c in go.m_Components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.m_Destroyed)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        // ---- Finding script methods by name ----

        /// <summary>An instance method of that name (any access, any parameters), searched from the most derived type up.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo method;
            if (s_Methods.TryGetValue((type, name), out method))
            {
                return method;
            }
            for (Type t = type; t != null && method == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name)
                    {
                        method = m;
                        break;
                    }
                }
            }
            s_Methods[(type, name)] = method;
            return method;
        }

        /// <summary>A message method (no parameters) of that name, as the engine looks them up.</summary>
        static MethodInfo FindMessage(Type type, string name)
        {
            MethodInfo method;
            if (s_Messages.TryGetValue((type, name), out method))
            {
                return method;
            }
            for (Type t = type; t != null && method == null; t = t.BaseType)
            {
                method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            s_Messages[(type, name)] = method;
            return method;
        }

        /// <summary>Calls a message on a script if it has one; an exception is logged, as the engine does, and the loop goes on.</summary>
        internal static object Send(MonoBehaviour mb, string message)
        {
            return SendTo(mb, message);
        }

        internal static object SendTo(Object target, string message)
        {
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method == null)
            {
                return null;
            }
            return Call(target, method, null);
        }

        internal static object Call(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        /// <summary>Sends a message with one argument (OnApplicationPause(bool) and the like) to every live script.</summary>
        internal static void Broadcast(string message, object argument)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                MethodInfo method = FindMethod(mb.GetType(), message);
                if (method == null || mb.m_Destroyed)
                {
                    continue;
                }
                int count = method.GetParameters().Length;
                if (count == 0)
                {
                    Call(mb, method, null);
                }
                else if (count == 1)
                {
                    Call(mb, method, new object[] { argument });
                }
            }
        }

        // ---- Lifecycle ----

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.m_EnabledCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_EnabledCalled = true;
                Send(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (mb.m_EnabledCalled)
            {
                mb.m_EnabledCalled = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void OnComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                AwakeAndEnable(mb);
            }
        }

        internal static void OnBehaviourEnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy || !mb.m_Awoken)
            {
                return;
            }
            if (mb.enabled)
            {
                AwakeAndEnable(mb);
            }
            else
            {
                Disable(mb);
            }
        }

        /// <summary>Called after an object's active flag or parent changed; sends Awake/OnEnable or OnDisable through its tree.</summary>
        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (isActive == wasActive)
            {
                return;
            }
            if (isActive)
            {
                ActivateTree(go);
            }
            else
            {
                DeactivateTree(go);
            }
        }

        /// <summary>Awake and OnEnable for every script in an active tree, parents first.</summary>
        internal static void ActivateTree(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    AwakeAndEnable(mb);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                ActivateTree(child.m_GameObject);
            }
        }

        /// <summary>OnDisable for every script in a tree that just went inactive; their coroutines end.</summary>
        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed)
                {
                    Disable(mb);
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    DeactivateTree(child.m_GameObject);
                }
            }
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay <= 0f)
            {
                obj.m_DestroyPending = true;
            }
            s_PendingDestroys.Add(new PendingDestroy { Target = obj, DueTime = delay <= 0f ? float.MinValue : Time.time + delay });
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                DestroyComponent(c);
                return;
            }
            obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                DeactivateTree(go);
            }
            SendDestroyThroughTree(go);
            Transform parent = go.m_Transform.m_Parent;
            if (parent != null)
            {
                parent.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
            }
            MarkDestroyed(go);
        }

        static void SendDestroyThroughTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed)
                {
                    mb.StopAllCoroutines();
                    mb.CancelInvoke();
                    if (mb.m_Awoken)
                    {
                        Send(mb, "OnDestroy");
                    }
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                SendDestroyThroughTree(child.m_GameObject);
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                MarkDestroyed(child.m_GameObject);
            }
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
            s_GameObjects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Disable(mb);
                mb.StopAllCoroutines();
                mb.CancelInvoke();
                if (mb.m_Awoken)
                {
                    Send(mb, "OnDestroy");
                }
            }
            if (c.m_GameObject != null)
            {
                c.m_GameObject.m_Components.Remove(c);
            }
            c.m_Destroyed = true;
        }

        static void RunPendingDestroys()
        {
            bool again = true;
            while (again)
            {
                again = false;
                foreach (PendingDestroy p in s_PendingDestroys.ToArray())
                {
                    if (p.DueTime <= Time.time)
                    {
                        s_PendingDestroys.Remove(p);
                        DestroyNow(p.Target);
                        again = true;
                    }
                }
            }
        }

        // ---- The frame ----

        /// <summary>Runs one frame: scene loads asked for, Start, Update, coroutines, Invokes, LateUpdate, end-of-frame coroutines, then the pending destroys.</summary>
        internal static void RunFrame()
        {
            // Time advances by this fixed step each frame, however much real time passed; in
            // Unity, deltaTime is the measured length of the frame.
            float step = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : DefaultFrameSeconds;
            Time.Advance(step);
            SceneManagement.SceneManager.ProcessRequests();

            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (!mb.m_Started && mb.m_Awoken && !mb.m_Destroyed && mb.isActiveAndEnabled)
                {
                    mb.m_Started = true;
                    System.Collections.IEnumerator routine = Send(mb, "Start") as System.Collections.IEnumerator;
                    if (routine != null && !mb.m_Destroyed && mb.isActiveAndEnabled)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }

            // This stub never sends FixedUpdate to scripts, and it resumes WaitForFixedUpdate
            // coroutines at most once a frame; Unity calls FixedUpdate and resumes those
            // coroutines once per fixed timestep, which can be zero or several times in a frame.
            ResumeCoroutines(Coroutine.Phase.FixedUpdate);

            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled)
                {
                    Send(mb, "Update");
                }
            }

            ResumeCoroutines(Coroutine.Phase.Update);
            Animator.FireEvents();
            RunInvokes();

            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled)
                {
                    Send(mb, "LateUpdate");
                }
            }

            InEndOfFrame = true;
            try
            {
                ResumeCoroutines(Coroutine.Phase.EndOfFrame);
            }
            finally
            {
                InEndOfFrame = false;
            }

            RunPendingDestroys();
        }

        static void ResumeCoroutines(Coroutine.Phase phase)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_Coroutines == null || mb.m_Coroutines.Count == 0)
                {
                    continue;
                }
                foreach (Coroutine c in mb.m_Coroutines.ToArray())
                {
                    if (mb.m_Destroyed)
                    {
                        break;
                    }
                    c.TryResume(phase);
                }
            }
        }

        static void RunInvokes()
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_Invokes == null || mb.m_Invokes.Count == 0)
                {
                    continue;
                }
                foreach (MonoBehaviour.InvokeEntry e in mb.m_Invokes.ToArray())
                {
                    if (mb.m_Destroyed || e.NextTime > Time.time || !mb.m_Invokes.Contains(e))
                    {
                        continue;
                    }
                    if (e.RepeatRate > 0f)
                    {
                        e.NextTime += e.RepeatRate;
                    }
                    else
                    {
                        mb.m_Invokes.Remove(e);
                    }
                    MethodInfo method = FindMethod(mb.GetType(), e.MethodName);
                    if (method == null)
                    {
                        Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + e.MethodName + " couldn't be called.");
                        continue;
                    }
                    Call(mb, method, null);
                }
            }
        }
    }
}
