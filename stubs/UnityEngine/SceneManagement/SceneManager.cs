// Part of the engine stand-in (stubs/UnityEngine): SceneManager and Scene. Scenes are not written: loading one makes its
// object from a Resources prefab named after it ("Scenes/<name>", else "<name>") when there is one, and raises the events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        public int handle
        {
            get { return m_Handle; }
        }

        public string name
        {
            get
            {
                SceneManager.SceneInfo info = SceneManager.Info(m_Handle);
                return info == null ? null : info.Name;
            }
        }

        public int buildIndex
        {
            get
            {
                SceneManager.SceneInfo info = SceneManager.Info(m_Handle);
                return info == null ? -1 : info.BuildIndex;
            }
        }

        public bool isLoaded
        {
            get
            {
                SceneManager.SceneInfo info = SceneManager.Info(m_Handle);
                return info != null && info.Loaded;
            }
        }

        public bool IsValid()
        {
            return SceneManager.Info(m_Handle) != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in EngineLoop.LiveRoots())
            {
                if (go.m_SceneHandle == m_Handle && !go.m_DontDestroyOnLoad)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.m_Handle == b.m_Handle;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.m_Handle != b.m_Handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).m_Handle == m_Handle;
        }

        public override int GetHashCode()
        {
            return m_Handle;
        }
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo
        {
            public int Handle;
            public string Name;
            public int BuildIndex;
            public bool Loaded;
        }

        /// <summary>A load or unload asked for; it happens at the start of a later frame.</summary>
        sealed class Request
        {
            public bool Unload;
            public string Name;
            public int BuildIndex;
            public LoadSceneMode Mode;
            public Scene Target;
            public AsyncOperation Operation;
        }

        /// <summary>The first scene, the one the player starts in.</summary>
        internal const string FirstSceneName = "Main";

        static readonly List<SceneInfo> s_Scenes = new List<SceneInfo> { new SceneInfo { Handle = 1, Name = FirstSceneName, BuildIndex = 0, Loaded = true } };
        static readonly List<Request> s_Requests = new List<Request>();
        static int s_NextHandle = 2;
        internal static int s_ActiveHandle = 1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static SceneInfo Info(int handle)
        {
            foreach (SceneInfo info in s_Scenes)
            {
                if (info.Handle == handle)
                {
                    return info;
                }
            }
            return null;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_ActiveHandle);
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneInfo info in s_Scenes)
            {
                if (info.Name == name)
                {
                    return new Scene(info.Handle);
                }
            }
            return new Scene(0);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Queue(false, sceneName, -1, mode, new Scene(0));
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // The scene is named by its index as text (index 2 gives "2", so the prefabs looked up
            // are "Scenes/2", then "2"), unlike Unity, which takes the name from the build
            // settings.
            Queue(false, sceneBuildIndex.ToString(), sceneBuildIndex, mode, new Scene(0));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Queue(false, sceneName, -1, mode, new Scene(0));
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Queue(false, sceneBuildIndex.ToString(), sceneBuildIndex, mode, new Scene(0));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return Queue(true, sceneName, -1, LoadSceneMode.Additive, GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Any loaded scene can be unloaded here, including the last one, unlike Unity, which
            // refuses to unload the last loaded scene.
            return Queue(true, scene.name, -1, LoadSceneMode.Additive, scene);
        }

        static AsyncOperation Queue(bool unload, string name, int buildIndex, LoadSceneMode mode, Scene target)
        {
            Request r = new Request { Unload = unload, Name = name, BuildIndex = buildIndex, Mode = mode, Target = target, Operation = new AsyncOperation() };
            s_Requests.Add(r);
            return r.Operation;
        }

        /// <summary>Carries out the loads and unloads asked for so far; the frame loop calls it at the start of each frame.</summary>
        internal static void ProcessRequests()
        {
            foreach (Request r in s_Requests.ToArray())
            {
                if (!r.Unload && !r.Operation.allowSceneActivation)
                {
                    r.Operation.SetProgress(0.9f);
                    // A load held back here does not hold up later requests, unlike Unity, where a
                    // load waiting on allowSceneActivation blocks the operations queued after it.
                    continue;
                }
                s_Requests.Remove(r);
                if (r.Unload)
                {
                    Unload(r.Target);
                }
                else
                {
                    Load(r.Name, r.BuildIndex, r.Mode);
                }
                r.Operation.SetDone();
            }
        }

        static void Load(string name, int buildIndex, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneInfo old in s_Scenes.ToArray())
                {
                    Unload(new Scene(old.Handle));
                }
            }
            // A scene is always made here, even when no prefab of that name is found, unlike
            // Unity, which refuses to load a scene that is missing from the build settings.
            SceneInfo info = new SceneInfo { Handle = s_NextHandle++, Name = name, BuildIndex = buildIndex, Loaded = true };
            s_Scenes.Add(info);
            Scene scene = new Scene(info.Handle);
            Scene previous = GetActiveScene();
            if (mode == LoadSceneMode.Single)
            {
                s_ActiveHandle = info.Handle;
            }

            GameObject prefab = Resources.Load("Scenes/" + name, typeof(GameObject)) as GameObject ?? Resources.Load(name, typeof(GameObject)) as GameObject;
            if (prefab != null)
            {
                int active = s_ActiveHandle;
                s_ActiveHandle = info.Handle;
                try
                {
                    GameObject content = (GameObject)Object.Instantiate(prefab);
                    content.name = prefab.name;
                }
                finally
                {
                    s_ActiveHandle = active;
                }
            }

            if (mode == LoadSceneMode.Single && activeSceneChanged != null)
            {
                activeSceneChanged(previous, scene);
            }
            if (sceneLoaded != null)
            {
                sceneLoaded(scene, mode);
            }
        }

        static void Unload(Scene scene)
        {
            SceneInfo info = Info(scene.m_Handle);
            if (info == null)
            {
                return;
            }
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                EngineLoop.DestroyNow(root);
            }
            info.Loaded = false;
            s_Scenes.Remove(info);
            if (s_ActiveHandle == info.Handle && s_Scenes.Count > 0)
            {
                s_ActiveHandle = s_Scenes[0].Handle;
            }
            if (sceneUnloaded != null)
            {
                sceneUnloaded(scene);
            }
        }
    }
}
