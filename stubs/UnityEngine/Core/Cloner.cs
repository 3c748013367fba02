// Part of the engine stand-in (stubs/UnityEngine): Instantiate's copying; a deep copy of an object tree with references inside the tree re-pointed to the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Copies objects as the engine's saving rules would: on the game's scripts the public and [SerializeField] fields of
    /// savable types (numbers, strings, enums, engine values, object references, [Serializable] classes, arrays and lists of
    /// these, UnityEvents); on the engine's own components every field not marked [NonSerialized]. Other fields keep the
    /// values the new object's constructor gave them.
    /// </summary>
    internal static class Cloner
    {
        const int MaxDepth = 10;

        static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();
        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceGo == null && sourceComponent == null)
            {
                return CloneAsset(original);
            }
            if (sourceGo == null)
            {
                sourceGo = sourceComponent.m_GameObject;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CreateTree(sourceGo, map);
            root.name = sourceGo.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                }
            }

            Transform t = root.m_Transform;
            Transform sourceT = sourceGo.m_Transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (position.HasValue)
                {
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (worldSpace)
                {
                    t.position = sourceT.position;
                    t.rotation = sourceT.rotation;
                }
            }
            else if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (sourceT.m_Parent != null)
            {
                t.position = sourceT.position;
                t.rotation = sourceT.rotation;
            }

            EngineLoop.ActivateTree(root);
            return map[original];
        }

        static Object CloneAsset(Object original)
        {
            Object copy = Resources.CreateBlank(original.GetType());
            CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>New objects and components for the whole tree, no field values yet, no messages sent.</summary>
        static GameObject CreateTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, false);
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.layer = source.layer;
            if (source.m_Transform is RectTransform)
            {
                copy.ReplaceTransformWithRect();
            }
            map[source] = copy;
            map[source.m_Transform] = copy.m_Transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AttachComponent(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                if (child.m_GameObject.m_Destroyed)
                {
                    continue;
                }
                GameObject childCopy = CreateTree(child.m_GameObject, map);
                childCopy.m_Transform.m_Parent = copy.m_Transform;
                copy.m_Transform.m_Children.Add(childCopy.m_Transform);
            }
            return copy;
        }

        // ---- Fields ----

        internal static bool IsEngineType(Type t)
        {
            return t.Assembly == s_EngineAssembly;
        }

        /// <summary>The fields the engine would save for this type, base classes included, down to (not into) Object.</summary>
        internal static List<FieldInfo> SavedFields(Type type)
        {
            List<FieldInfo> fields;
            if (s_Fields.TryGetValue(type, out fields))
            {
                return fields;
            }
            fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    if (!engine && (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || !IsSavable(f.FieldType)))
                    {
                        continue;
                    }
                    fields.Add(f);
                }
            }
            s_Fields[type] = fields;
            return fields;
        }

        /// <summary>Whether the engine saves fields of this type on a game script.</summary>
        internal static bool IsSavable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSavable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSavable(t.GetGenericArguments()[0]);
            }
            if (t.IsAbstract || t.IsInterface || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            return IsEngineType(t) && t.IsValueType || IsSerializableClass(t);
        }

        /// <summary>
        /// A script's saved fields as the engine's serializer leaves them: an array, list or string it saves is never null
        /// (empty instead), and a [Serializable] class field holds an instance, filled the same way.
        /// </summary>
        internal static void FillSavedDefaults(object target, int depth)
        {
            if (depth > 7)
            {
                return;
            }
            foreach (FieldInfo f in SavedFields(target.GetType()))
            {
                if (f.FieldType.IsValueType || f.GetValue(target) != null || typeof(Object).IsAssignableFrom(f.FieldType) || typeof(UnityEventBase).IsAssignableFrom(f.FieldType))
                {
                    continue;
                }
                Type t = f.FieldType;
                if (t == typeof(string))
                {
                    f.SetValue(target, string.Empty);
                }
                else if (t.IsArray)
                {
                    f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t.IsGenericType)
                {
                    f.SetValue(target, Activator.CreateInstance(t));
                }
                else if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    object value = Activator.CreateInstance(t, true);
                    FillSavedDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        /// <summary>A [Serializable] type of the game's or the engine's own (not a .NET library type).</summary>
        static bool IsSerializableClass(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Assembly != typeof(object).Assembly;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SavedFields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null value stays null in the copy, so a null string, array, list or [Serializable]
            // class field on the source is still null on the clone, whereas Unity's serializer
            // gives an empty string, an empty collection or a new instance when it instantiates.
            if (value == null)
            {
                return null;
            }
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType && IsEngineType(t))
            {
                return value;
            }
            UnityEventBase ev = value as UnityEventBase;
            if (ev != null)
            {
                return ev.CloneFor(x =>
                {
                    Object mapped;
                    return !ReferenceEquals(x, null) && map.TryGetValue(x, out mapped) ? mapped : x;
                });
            }
            if (depth >= MaxDepth)
            {
                return value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            if (IsSerializableClass(t))
            {
                object copy = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                    ? RuntimeHelpers.GetUninitializedObject(t)
                    : Activator.CreateInstance(t, true);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }
    }
}
