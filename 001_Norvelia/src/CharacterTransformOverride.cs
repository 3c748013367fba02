/*
 * Moves, rotates and scales this object to the values of a serialized entry whose Id equals the
 * given key, in world or local space per entry.
 */
using System;
using UnityEngine;

public class CharacterTransformOverride : MonoBehaviour 
{
	public TransformOverrideData[] Data;
	
	public void Init(string type)
	{
		if(Data == null || Data.Length == 0) { return; }
		var cachedTransform = transform;
		if(cachedTransform == null){return;}
		foreach(var item in Data)
		{
			// Every matching entry is applied in order, so with duplicate Ids the last one wins,
			// and no match leaves the transform unchanged.
			if(item.Id != type) { continue; }
			if(item.useGlobal)
			{
				cachedTransform.position = item.Position;
				cachedTransform.eulerAngles = item.Rotation;
				// Scale is always set as local scale, even in global mode.
				cachedTransform.localScale = item.Scale;
			}
			else
			{
				cachedTransform.localPosition = item.Position;
				cachedTransform.localEulerAngles = item.Rotation;
				cachedTransform.localScale = item.Scale;
			}
		}
	}
}

[Serializable]
public class TransformOverrideData
{
	public bool useGlobal;
	public string Id = string.Empty;
	public Vector3 Position = Vector3.zero;
	public Vector3 Rotation = Vector3.zero;
	public Vector3 Scale = Vector3.one;
}
