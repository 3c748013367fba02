// Part of the engine stand-in (stubs/UnityEngine): the prefab file reader behind Resources.Load.
//
// Format: Resources.Load("A/B") reads 001_Norvelia/Resources/A/B.prefab.json, one JSON node:
//   {"name", "active", "layer", "transform" or "rect" (a RectTransform): {property: value}, "components": [{"type", "enabled", "fields": {member: value}}], "children": [node…]}
// "type" is a class name (namespace optional) from any loaded assembly; members are fields (public or [SerializeField]) or settable properties.
// Values: numbers, strings, bools, enum names, [x, y, …] for vectors/colours/rects, arrays for arrays/lists, {member: value} for [Serializable] classes,
//   {"ref": "Child/Path", "component": "Type"} for an object in the prefab ("" = root), {"asset": "Path", "type": "Type"} for another Resources asset,
//   and for a UnityEvent a list of listeners {"ref", "component", "method", "arg"?}. Other assets (ScriptableObjects): A/B.asset.json = {"type", "fields"}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class PrefabReader
    {
        internal const string PrefabSuffix = ".prefab.json";
        internal const string AssetSuffix = ".asset.json";

        const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        /// <summary>A component read in the first pass, with the JSON its members are set from in the second.</summary>
        sealed class PendingFields
        {
            public object Target;
            public JsonElement Fields;
        }

        /// <summary>Reads a prefab into a template GameObject: outside the scene, no messages sent to its scripts.</summary>
        internal static GameObject ReadPrefab(string file, string defaultName)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                List<PendingFields> pending = new List<PendingFields>();
                JsonElement rootNode = doc.RootElement;
                GameObject root = new GameObject(GetString(rootNode, "name") ?? defaultName, true);
                ReadNode(rootNode, root, root, pending);
                foreach (PendingFields p in pending)
                {
                    SetMembers(p.Target, p.Fields, root);
                }
                return root;
            }
        }

        /// <summary>Reads a non-prefab asset; a ScriptableObject gets its Awake and OnEnable once its fields are set.</summary>
        internal static Object ReadAsset(string file, string defaultName)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                JsonElement node = doc.RootElement;
                Type type = ResolveType(GetString(node, "type"));
                Object asset = Resources.CreateBlank(type);
                asset.name = GetString(node, "name") ?? defaultName;
                JsonElement fields;
                if (node.TryGetProperty("fields", out fields))
                {
                    SetMembers(asset, fields, null);
                }
                ScriptableObject so = asset as ScriptableObject;
                if (so != null)
                {
                    so.SendCreated();
                }
                return asset;
            }
        }

        static void ReadNode(JsonElement node, GameObject go, GameObject root, List<PendingFields> pending)
        {
            JsonElement value;
            if (node.TryGetProperty("active", out value))
            {
                go.m_ActiveSelf = value.GetBoolean();
            }
            if (node.TryGetProperty("layer", out value))
            {
                go.layer = value.GetInt32();
            }
            if (node.TryGetProperty("rect", out value))
            {
                go.ReplaceTransformWithRect();
                pending.Add(new PendingFields { Target = go.m_Transform, Fields = value });
            }
            else if (node.TryGetProperty("transform", out value))
            {
                pending.Add(new PendingFields { Target = go.m_Transform, Fields = value });
            }
            if (node.TryGetProperty("components", out value))
            {
                foreach (JsonElement c in value.EnumerateArray())
                {
                    Type type = ResolveType(GetString(c, "type"));
                    Component component = (Component)Activator.CreateInstance(type, true);
                    Cloner.FillSavedDefaults(component, 0);
                    go.AttachComponent(component);
                    JsonElement enabled;
                    if (c.TryGetProperty("enabled", out enabled) && component is Behaviour)
                    {
                        ((Behaviour)component).SetEnabledSilently(enabled.GetBoolean());
                    }
                    JsonElement fields;
                    if (c.TryGetProperty("fields", out fields))
                    {
                        pending.Add(new PendingFields { Target = component, Fields = fields });
                    }
                }
            }
            if (node.TryGetProperty("children", out value))
            {
                foreach (JsonElement childNode in value.EnumerateArray())
                {
                    GameObject child = new GameObject(GetString(childNode, "name") ?? "GameObject", false);
                    child.m_Transform.m_Parent = go.m_Transform;
                    go.m_Transform.m_Children.Add(child.m_Transform);
                    ReadNode(childNode, child, root, pending);
                }
            }
        }

        static string GetString(JsonElement node, string property)
        {
            JsonElement value;
            return node.ValueKind == JsonValueKind.Object && node.TryGetProperty(property, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
        }

        // ---- Types ----

        /// <summary>A class by full name, or by its short name, from any loaded assembly (and the assemblies they reference).</summary>
        internal static Type ResolveType(string name)
        {
            Type type;
            if (name == null)
            {
                throw new InvalidDataException("prefab: a component or asset has no \"type\"");
            }
            if (s_Types.TryGetValue(name, out type))
            {
                return type;
            }
            // Unity ties each script in a prefab to its class by an asset identifier. Here the
            // class is looked up by name instead: an exact full name wins, otherwise the first
            // class with that short name in assembly order. So two classes that share a short name
            // in different namespaces need the full name in the file.
            type = FindType(name);
            if (type == null)
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (AssemblyName reference in a.GetReferencedAssemblies())
                    {
                        try
                        {
                            Assembly.Load(reference);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                type = FindType(name);
            }
            if (type == null)
            {
                // Unity still loads a prefab whose script class is gone, with that component
                // missing and a warning logged. Here the whole read stops with
                // InvalidDataException.
                throw new InvalidDataException("prefab: no type named " + name);
            }
            s_Types[name] = type;
            return type;
        }

        static Type FindType(string name)
        {
            Type byShortName = null;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t == null)
                    {
                        continue;
                    }
                    if (t.FullName == name)
                    {
                        return t;
                    }
                    if (byShortName == null && t.Name == name)
                    {
                        byShortName = t;
                    }
                }
            }
            return byShortName;
        }

        // ---- Members and values ----

        static void SetMembers(object target, JsonElement fields, GameObject root)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                SetMember(target, p.Name, p.Value, root);
            }
        }

        /// <summary>Sets a field (any access) or, failing that, a settable property of that name.</summary>
        static void SetMember(object target, string name, JsonElement value, GameObject root)
        {
            // Any field of this name on the class or a base class is written, whatever its access
            // and with or without [SerializeField], and a settable property is tried next. Unity's
            // serializer fills only public or [SerializeField] fields and never properties, so a
            // file here can set values Unity would never load.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, InstanceMembers | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target), root));
                    return;
                }
            }
            PropertyInfo prop = target.GetType().GetProperty(name, InstanceMembers);
            if (prop != null && prop.CanWrite)
            {
                object current = prop.CanRead ? prop.GetValue(target) : null;
                prop.SetValue(target, ReadValue(value, prop.PropertyType, current, root));
                return;
            }
            if (prop != null && typeof(UnityEventBase).IsAssignableFrom(prop.PropertyType))
            {
                ReadValue(value, prop.PropertyType, prop.GetValue(target), root);
                return;
            }
            // Unity quietly drops saved data whose field no longer exists. Here an unknown member
            // name stops the load with InvalidDataException.
            throw new InvalidDataException("prefab: " + target.GetType().Name + " has no member " + name);
        }

        static object ReadValue(JsonElement value, Type type, object current, GameObject root)
        {
            if (value.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                UnityEventBase ev = (UnityEventBase)(current ?? Activator.CreateInstance(type, true));
                foreach (JsonElement listener in value.EnumerateArray())
                {
                    JsonElement arg;
                    bool hasArg = listener.TryGetProperty("arg", out arg);
                    ev.AddPersistentCall(ReadReference(listener, typeof(Object), root), GetString(listener, "method"), hasArg, hasArg ? ReadLoose(arg, root) : null);
                }
                return ev;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return ReadReference(value, type, root);
            }
            if (type == typeof(string))
            {
                return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
            }
            if (type == typeof(bool))
            {
                return value.GetBoolean();
            }
            if (type.IsEnum)
            {
                return value.ValueKind == JsonValueKind.String ? Enum.Parse(type, value.GetString()) : Enum.ToObject(type, value.GetInt64());
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ChangeType(value.GetDouble(), type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                Array array = Array.CreateInstance(element, value.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in value.EnumerateArray())
                {
                    array.SetValue(ReadValue(item, element, null, root), i++);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in value.EnumerateArray())
                {
                    list.Add(ReadValue(item, element, null, root));
                }
                return list;
            }
            if (value.ValueKind == JsonValueKind.Array)
            {
                return Construct(type, value);
            }
            if (value.ValueKind == JsonValueKind.Object)
            {
                object obj = current;
                if (obj == null || type.IsValueType)
                {
                    obj = type.IsValueType ? Activator.CreateInstance(type)
                        : type.GetConstructor(InstanceMembers, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true)
                        : RuntimeHelpers.GetUninitializedObject(type);
                }
                SetMembers(obj, value, root);
                return obj;
            }
            throw new InvalidDataException("prefab: can't read " + value.GetRawText() + " as " + type.Name);
        }

        /// <summary>A value type such as a vector, colour or rect from its constructor's numeric arguments.</summary>
        static object Construct(Type type, JsonElement value)
        {
            int count = value.GetArrayLength();
            foreach (ConstructorInfo ctor in type.GetConstructors())
            {
                ParameterInfo[] ps = ctor.GetParameters();
                if (ps.Length != count)
                {
                    continue;
                }
                object[] args = new object[count];
                int i = 0;
                bool numeric = true;
                foreach (JsonElement item in value.EnumerateArray())
                {
                    if (!ps[i].ParameterType.IsPrimitive || item.ValueKind != JsonValueKind.Number)
                    {
                        numeric = false;
                        break;
                    }
                    args[i] = Convert.ChangeType(item.GetDouble(), ps[i].ParameterType, CultureInfo.InvariantCulture);
                    i++;
                }
                if (numeric)
                {
                    return ctor.Invoke(args);
                }
            }
            throw new InvalidDataException("prefab: " + type.Name + " has no constructor taking " + count + " numbers");
        }

        /// <summary>{"ref": path, "component": type} inside the prefab, or {"asset": path, "type": type} from Resources.</summary>
        static Object ReadReference(JsonElement value, Type type, GameObject root)
        {
            string assetPath = GetString(value, "asset");
            if (assetPath != null)
            {
                string assetType = GetString(value, "type");
                return Resources.Load(assetPath, assetType != null ? ResolveType(assetType) : type);
            }
            string path = GetString(value, "ref");
            if (path == null || root == null)
            {
                throw new InvalidDataException("prefab: expected {\"ref\": …} or {\"asset\": …}, got " + value.GetRawText());
            }
            Transform t = path.Length == 0 || path == "." ? root.m_Transform : root.m_Transform.Find(path);
            if (t == null)
            {
                // Unity keeps loading when a referenced object is missing and leaves that
                // reference empty. Here a path that names no object in the prefab throws and the
                // load fails.
                throw new InvalidDataException("prefab: no object at " + path + " in " + root.name);
            }
            string componentType = GetString(value, "component");
            if (componentType != null)
            {
                return t.m_GameObject.GetComponent(ResolveType(componentType));
            }
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                return t.m_GameObject;
            }
            return t.m_GameObject.GetComponent(type);
        }

        /// <summary>A listener's argument: an object reference, or a plain string, number or bool.</summary>
        static object ReadLoose(JsonElement value, GameObject root)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.Object:
                    return ReadReference(value, typeof(Object), root);
                case JsonValueKind.String:
                    return value.GetString();
                case JsonValueKind.Number:
                    return value.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
