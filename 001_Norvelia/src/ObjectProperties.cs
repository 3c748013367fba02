/*
 * Holds per-object data on a GameObject: an int id, a Guid, a string id, one object of any type
 * and three keyed dictionaries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectProperties : MonoBehaviour
{
    public int Id;
    public Guid Guid;
    public string Sid;
    public object Data;

    public Dictionary<string, float> CustomValues;
    public Dictionary<string, string> CustomStrings;
    public Dictionary<string, object> CustomData;
}
