// Part of the engine stand-in (stubs/UnityEngine): Resources, loading prefabs and assets from files under 001_Norvelia/Resources (see PrefabReader for the format).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        static string s_Root;
        static bool s_RootSearched;

        /// <summary>
        /// The folder the files are read from: the UNITY_RESOURCES environment variable if set, else the first
        /// "001_Norvelia/Resources" found going up from the current directory or from the program's own folder.
        /// </summary>
        internal static string RootFolder
        {
            get
            {
                if (!s_RootSearched)
                {
                    s_RootSearched = true;
                    s_Root = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
                    if (string.IsNullOrEmpty(s_Root))
                    {
                        s_Root = SearchUp(Directory.GetCurrentDirectory()) ?? SearchUp(AppContext.BaseDirectory);
                    }
                }
                return s_Root;
            }
        }

        static string SearchUp(string start)
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "001_Norvelia", "Resources");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>
        /// A prefab file gives its template GameObject (or the asked component on it); an asset file gives its object;
        /// art with no file comes back as a blank placeholder of the asked type; anything else is null.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object loaded = LoadFile(path);
            if (loaded != null)
            {
                if (systemTypeInstance.IsInstanceOfType(loaded))
                {
                    return loaded;
                }
                GameObject go = loaded as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
                {
                    return go.GetComponent(systemTypeInstance);
                }
                return null;
            }
            // Unity returns null for a path with no resource, but this stub returns a blank
            // placeholder for art types (see Placeholder), so a null check on the result passes
            // here; Object, GameObject, component and ScriptableObject types still get null.
            return Placeholder(path, systemTypeInstance);
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T)))
            {
                list.Add((T)o);
            }
            return list.ToArray();
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> list = new List<Object>();
            string root = RootFolder;
            string folder = root == null ? null : Path.Combine(root, path);
            // Unity also accepts a path that names a single resource and returns that one, but
            // here only a folder gives results and any other path gives an empty array.
            if (folder == null || !Directory.Exists(folder))
            {
                return list.ToArray();
            }
            List<string> files = new List<string>(Directory.GetFiles(folder));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                string fileName = Path.GetFileName(file);
                string name = fileName.EndsWith(PrefabReader.PrefabSuffix) ? fileName.Substring(0, fileName.Length - PrefabReader.PrefabSuffix.Length)
                    : fileName.EndsWith(PrefabReader.AssetSuffix) ? fileName.Substring(0, fileName.Length - PrefabReader.AssetSuffix.Length) : null;
                if (name == null)
                {
                    continue;
                }
                Object o = Load(path.TrimEnd('/') + "/" + name, systemTypeInstance);
                if (o != null)
                {
                    list.Add(o);
                }
            }
            return list.ToArray();
        }

        /// <summary>Nothing is held that could be freed; the operation is done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.SetDone();
            return op;
        }

        static Object LoadFile(string path)
        {
            Object cached;
            if (s_Loaded.TryGetValue(path, out cached) && cached != null)
            {
                return cached;
            }
            string root = RootFolder;
            if (root == null)
            {
                return null;
            }
            Object loaded = null;
            string prefabFile = Path.Combine(root, path + PrefabReader.PrefabSuffix);
            string assetFile = Path.Combine(root, path + PrefabReader.AssetSuffix);
            if (File.Exists(prefabFile))
            {
                loaded = PrefabReader.ReadPrefab(prefabFile, NameOf(path));
            }
            else if (File.Exists(assetFile))
            {
                loaded = PrefabReader.ReadAsset(assetFile, NameOf(path));
            }
            if (loaded != null)
            {
                s_Loaded[path] = loaded;
            }
            return loaded;
        }

        static string NameOf(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash < 0 ? path : path.Substring(slash + 1);
        }

        /// <summary>A blank object of an art type (texture, sprite, sound, material, font, …), named after the path.</summary>
        static Object Placeholder(string path, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return null;
            }
            string key = path + "|" + type.FullName;
            Object cached;
            if (s_Loaded.TryGetValue(key, out cached) && cached != null)
            {
                return cached;
            }
            Type concrete = type;
            if (concrete.IsAbstract)
            {
                concrete = null;
                foreach (Type t in type.Assembly.GetTypes())
                {
                    if (!t.IsAbstract && type.IsAssignableFrom(t))
                    {
                        concrete = t;
                        break;
                    }
                }
                if (concrete == null)
                {
                    return null;
                }
            }
            Object placeholder = CreateBlank(concrete);
            placeholder.name = NameOf(path);
            s_Loaded[key] = placeholder;
            return placeholder;
        }

        /// <summary>A new object of the type through its parameterless constructor, or a zeroed one if it has none.</summary>
        internal static Object CreateBlank(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return (Object)Activator.CreateInstance(type, true);
            }
            Object o = (Object)RuntimeHelpers.GetUninitializedObject(type);
            o.m_InstanceId = Object.NextInstanceId();
            o.m_Name = "";
            return o;
        }
    }
}
