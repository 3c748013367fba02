/*
 * Attaches a per-object ObjectProperties component on first use and reads or writes its id, guid,
 * string id, data object and three keyed dictionaries (floats, strings, objects) through it. Every
 * accessor goes through GetProperties, so reading a value from an object that had none adds the
 * component as a side effect. Getters return a default (0, Guid.Empty, empty string or null) when
 * a dictionary or key is absent. Setters create the dictionary on demand and insert or overwrite
 * the key. The rest of the class lists an object's direct children and destroys them, optionally
 * keeping the objects in an ignore list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Lazily adds the component, so later calls on the same object return that same instance and
    /// the values stored through it.
    /// </summary>
    public static ObjectProperties GetProperties(this GameObject obj)
    {
        ObjectProperties props = obj.GetComponent<ObjectProperties>();

        if (props == null)
        {
            props = obj.AddComponent<ObjectProperties>();
        }

        return props;
    }

    public static int GetId(this GameObject obj)
    {
        ObjectProperties props = obj.GetProperties();

        if (props == null)
        {
            return 0;
        }

        return props.Id;
    }

    public static void SetId(this GameObject obj, int value)
    {
        ObjectProperties props = obj.GetProperties();

        if (props == null)
        {
            return;
        }

        props.Id = value;
    }

    public static Guid GetGuid(this GameObject obj)
    {
        ObjectProperties props = obj.GetProperties();

        if (props == null)
        {
            return Guid.Empty;
        }

        return props.Guid;
    }

    public static void SetGuid(this GameObject obj, Guid value)
    {
        ObjectProperties props = obj.GetProperties();

        if (props == null)
        {
            return;
        }

        props.Guid = value;
    }

    public static string GetSid(this GameObject obj)
    {
        ObjectProperties props = obj.GetProperties();

        if (props == null)
        {
            return string.Empty;
        }

        return props.Sid;
    }

    public static void SetSid(this GameObject obj, string value)
    {
        ObjectProperties props = obj.GetProperties();

        if (props == null)
        {
            return;
        }

        props.Sid = value;
    }

    public static object GetData(this GameObject obj)
    {
        ObjectProperties props = obj.GetProperties();

        if (props == null)
        {
            return null;
        }

        return props.Data;
    }

    public static void SetData(this GameObject obj, object value)
    {
        ObjectProperties props = obj.GetProperties();

        if (props == null)
        {
            return;
        }

        props.Data = value;
    }

    /// <summary>
    /// Returns 0 when the float dictionary was never created or lacks the key, so a stored 0 and a
    /// missing key look the same to callers.
    /// </summary>
    public static float GetValueByKey(this GameObject obj, string key)
    {
        ObjectProperties props = obj.GetProperties();

        if (props == null || props.CustomValues == null || !props.CustomValues.ContainsKey(key))
        {
            return 0;
        }

        return props.CustomValues[key];
    }

    /// <summary>
    /// Upsert: the dictionary is created on the first write, a new key is added and an existing key
    /// is overwritten, so calling twice with the same key leaves one entry holding the last value.
    /// </summary>
    public static void SetValueByKey(this GameObject obj, string key, float value)
    {
        ObjectProperties props = obj.GetProperties();

        if (props == null)
        {
            return;
        }

        if (props.CustomValues == null)
        {
            props.CustomValues = new Dictionary<string, float>();
        }

        if (!props.CustomValues.ContainsKey(key))
        {
            props.CustomValues.Add(key, value);
        }
        else
        {
            props.CustomValues[key] = value;
        }
    }

    /// <summary>
    /// Like GetValueByKey, a missing dictionary or key yields string.Empty rather than null.
    /// </summary>
    public static string GetStringByKey(this GameObject obj, string key)
    {
        ObjectProperties props = obj.GetProperties();

        if (props == null || props.CustomStrings == null || !props.CustomStrings.ContainsKey(key))
        {
            return string.Empty;
        }

        return props.CustomStrings[key];
    }

    public static void SetStringByKey(this GameObject obj, string key, string value)
    {
        ObjectProperties props = obj.GetProperties();

        if (props == null)
        {
            return;
        }

        if (props.CustomStrings == null)
        {
            props.CustomStrings = new Dictionary<string, string>();
        }

        if (!props.CustomStrings.ContainsKey(key))
        {
            props.CustomStrings.Add(key, value);
        }
        else
        {
            props.CustomStrings[key] = value;
        }
    }

    /// <summary>
    /// Returns null both for a missing key and for a key that was stored with a null value.
    /// </summary>
    public static object GetDataByKey(this GameObject obj, string key)
    {
        ObjectProperties props = obj.GetProperties();

        if (props == null || props.CustomData == null || !props.CustomData.ContainsKey(key))
        {
            return null;
        }

        return props.CustomData[key];
    }

    public static void SetDataByKey(this GameObject obj, string key, object value)
    {
        ObjectProperties props = obj.GetProperties();

        if (props == null)
        {
            return;
        }

        if (props.CustomData == null)
        {
            props.CustomData = new Dictionary<string, object>();
        }

        if (!props.CustomData.ContainsKey(key))
        {
            props.CustomData.Add(key, value);
        }
        else
        {
            props.CustomData[key] = value;
        }
    }

    /// <summary>
    /// GetComponentsInChildren returns the object's own transform and every descendant; keeping
    /// only those whose parent is this transform leaves the direct children in hierarchy order.
    /// Example: for A with child B and grandchild C, the search returns A, B and C, and only B is
    /// kept.
    /// </summary>
    public static List<Transform> GetImmediateChildren(this GameObject obj, bool includeInactive = false)
    {
        List<Transform> children = new List<Transform>();

        Transform parent = obj.transform;

        // With includeInactive false, children on inactive objects are left out and so are never
        // returned or destroyed by the methods below.
        Transform[] allChildren = obj.GetComponentsInChildren<Transform>(includeInactive);

        foreach (Transform child in allChildren)
        {
            if (child.parent == parent)
            {
                children.Add(child);
            }
        }

        return children;
    }


    /// <summary>
    /// Object.Destroy is deferred to the end of the frame, so the children remain in the hierarchy
    /// for the rest of the current frame.
    /// </summary>
    public static void DestroyImmediateChildren(this GameObject obj, bool includeInactive = false)
    {
        List<Transform> children = obj.GetImmediateChildren(includeInactive);

        foreach (Transform child in children)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// A null ignore list destroys every direct child, the same as the overload above.
    /// </summary>
    public static void DestroyImmediateChildren(this GameObject obj, List<GameObject> ignoreList, bool includeInactive = false)
    {
        List<Transform> children = obj.GetImmediateChildren(includeInactive);

        foreach (Transform child in children)
        {
            if (ignoreList != null)
            {
                bool ignore = false;

                foreach (GameObject ignoreObj in ignoreList)
                {
                    // Compares with Unity's equality, so only the very objects in the list are
                    // spared, not copies with the same name.
                    if (ignoreObj == child.gameObject)
                    {
                        ignore = true;
                        break;
                    }
                }

                if (ignore)
                {
                    continue;
                }
            }

            UnityEngine.Object.Destroy(child.gameObject);
        }
    }
}
