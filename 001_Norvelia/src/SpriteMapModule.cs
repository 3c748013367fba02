using UnityEngine;
using System.Collections.Generic;
using System;
using Random = UnityEngine.Random;

/// <summary>
/// Asset container for UI sprites. Acts like a generic Dictionary.
/// </summary>
public class SpriteMapModule : ScriptableObject, IDictionary<string, Sprite> {

	/// <summary>
	/// Name of the atlas
	/// </summary>
	public string atlasName;

	/// <summary>
	/// The sprites in the atlas.
	/// </summary>
	public Sprite[] sprites;

	/// <summary>
	/// Returns all sprites contained by this module as a Dictionary.
	/// </summary>
	/// <value>The sprite map.</value>
	Dictionary<string, Sprite> spriteMap{ 
		get
		{
			// Outside play mode the map is rebuilt on every access, so edits to sprites show up
			// straight away. In play mode it is built once. Null entries are skipped, and a
			// duplicate sprite name makes Add throw.
			if (cachedMap == null || !Application.isPlaying) {
				cachedMap = new Dictionary<string, Sprite>();
				if(sprites == null)
					return cachedMap;
				for (int i = 0; i < sprites.Length; i++) {
					if (sprites [i])
						cachedMap.Add (sprites [i].name, sprites [i]);
				}
			}

			return cachedMap;
		}

		set
		{
			cachedMap = value;

			// The setter rewrites sprites from the map so the serialized array matches it. The
			// order follows dictionary enumeration.
			sprites = new Sprite[cachedMap.Count];

			var i = 0;
			foreach (var kvp in cachedMap) {
				sprites [i] = kvp.Value;
				i++;
			}
		}
	}

	/// <summary>
	/// Adds or updates sprites by a key value pair
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	public void AddOrUpdate(string key, Sprite value){
		var map = spriteMap;
		if (map.ContainsKey (key)) {
			map [key] = value;
		} else
			map.Add (key, value);

		spriteMap = map;
	}

	/// <summary>
	/// Gets sprite by name. Returns empty if not found;
	/// </summary>
	/// <returns>The <see cref="Sprite"/>.</returns>
	/// <param name="key">Key.</param>
	public Sprite GetSprite(string key){
		if (!ContainsKey (key)) {
			// A missing key falls back to the sprite named "empty". If that sprite is absent too,
			// the indexer throws KeyNotFoundException.
			return spriteMap["empty"];
		}
		return spriteMap[key];
	}

	#region IDictionary implementation
	Dictionary<string, Sprite> cachedMap;

	public void Add (string key, Sprite value)
	{
		var map = spriteMap;
		map.Add (key, value);
		spriteMap = map;
	}

	public bool ContainsKey (string key)
	{
		return spriteMap.ContainsKey (key);
	}

	public ICollection<string> Keys {
		get {
			// Null slots in sprites leave null keys at the same positions.
			string[] keys = new string[sprites.Length];
			for (int i = 0; i < sprites.Length; i++) {
				if (sprites [i])
					keys [i] = sprites [i].name;
			}

			return keys;
		}
	}

	public bool Remove (string key)
	{
		var map = spriteMap;
		var rm = map.Remove (key);
		spriteMap = map;
		return rm;
	}

	public bool TryGetValue (string key, out Sprite value)
	{
		return spriteMap.TryGetValue (key, out value);
	}

	public ICollection<Sprite> Values {
		get {
			return sprites;
		}
	}

	public Sprite this [string key] {
		get {
			return spriteMap[key];
		}
		set {
			// Like Add, this writes through the map setter so sprites is rewritten.
			AddOrUpdate (key, value);
		}
	}
	
	public System.Collections.IEnumerator GetEnumerator ()
	{
		return spriteMap.GetEnumerator ();
	}
	#endregion
	#region ICollection implementation
	public void Add (KeyValuePair<string, Sprite> item)
	{
		var map = spriteMap;
		map.Add (item.Key, item.Value);
		spriteMap = map;
	}

	public void Clear ()
	{
		sprites = new Sprite[0];
	}

	public bool Contains (KeyValuePair<string, Sprite> item)
	{
		return spriteMap.ContainsKey (item.Key) && spriteMap.ContainsValue (item.Value);
	}

	public void CopyTo (KeyValuePair<string, Sprite>[] array, int arrayIndex)
	{
		((ICollection<KeyValuePair<string, Sprite>>)spriteMap).CopyTo (array, arrayIndex);
	}

	public int Count {
		get {
			// This counts array slots, including null ones, so it can exceed the number of keys in
			// the map.
			return sprites.Length;
		}
	}

	public bool IsReadOnly {
		get {
			return false;
		}
	}

	public bool Remove (KeyValuePair<string, Sprite> item)
	{
		var map = spriteMap;
		var rm = map.Remove (item.Key);
		spriteMap = map;
		return rm;
	}
	#endregion
	#region IEnumerable implementation
	System.Collections.Generic.IEnumerator<KeyValuePair<string, Sprite>> System.Collections.Generic.IEnumerable<KeyValuePair<string, Sprite>>.GetEnumerator ()
	{
		return spriteMap.GetEnumerator ();
	}
	#endregion
}
