/*
 * Resolves UI sprite keys to sprites held in separately loaded module assets. Init loads the one
 * SpriteMap asset from Resources into the static Instance. Its OnEnable builds a name-to-index
 * table over moduleSprites. GetSprite looks a key up there to find its module name, then loads
 * that module on first use by matching it against modulePaths, keeps the instantiated copy in a
 * static cache and asks it for the sprite. A miss yields nullSprite, and the unload methods drop
 * cached modules so they load again on the next request.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Random = UnityEngine.Random;

/// <summary>
/// Asset container for UI sprites.
/// </summary>
public class SpriteMap : ScriptableObject {

	public const string path = "UI/Prefabs/Assets/SpriteMap";

	public const string modulePath = "UI/Prefabs/Assets/SpriteMapModule";

	public const string moduleFormat = "UI/Prefabs/Assets/SpriteMapModule_{0}";

	public Sprite nullSprite;

	public string[] modulePaths;
	public ModuleSprite[] moduleSprites;

	[Serializable]
	public class ModuleSprite
	{
		public string name;
		public string module;
	}

	/// <summary>
	/// Static, so it is rebuilt whenever any SpriteMap instance is enabled; when names repeat, the
	/// first entry wins.
	/// </summary>
	static Dictionary<string, int> mapIndex; //Maps the name to the moduleSprites index

	static Dictionary<string, SpriteMapModule> loadedModules;

	public static SpriteMap Instance;

	public static void Init(){
		if (Instance != null) {
			return;
		}

		Instance = Resources.Load (path, typeof(SpriteMap)) as SpriteMap;
	}

	public static Sprite GetSprite(string key){
		if (Instance == null) {
			Debug.LogWarningFormat ("Failed to GetSprite because SpriteMap has not been initialized.");

			return null;
		}

		return Instance.GetSprite_Internal (key);
	}


	void OnEnable(){
		loadedModules = new Dictionary<string, SpriteMapModule>();

		mapIndex = new Dictionary<string, int> ();
		if (moduleSprites != null) {
			for (var i = 0; i < moduleSprites.Length; i++) {
				if (mapIndex.ContainsKey (moduleSprites [i].name))
					continue;
				mapIndex.Add (moduleSprites [i].name, i);
			}
		}
	}

	Sprite LoadSprite(string module, string name){
		if (loadedModules.ContainsKey (module)) {
			var m = loadedModules [module];
			var s = m.GetSprite (name);
			if (s == null) {
				return nullSprite;
			}

			return s;
		}

		for (var i = 0; i < modulePaths.Length; i++) {
			// For module "Icons" this matches a path ending in
			// "UI/Prefabs/Assets/SpriteMapModule_Icons".
			if (modulePaths [i].EndsWith (string.Format(moduleFormat, module))) {
				var m = GameObject.Instantiate (
					Resources.Load<SpriteMapModule> (modulePaths [i])
				);
				loadedModules.Add (module, m);

				// Recurses once: the module is now cached, so the first branch answers.
				return LoadSprite (module, name);
			}
		}

		return nullSprite;
	}

	public Sprite GetSprite_Internal(string name){
		if (mapIndex.ContainsKey (name)) {
			var ms = moduleSprites [mapIndex [name]];
			return LoadSprite (ms.module, ms.name);
		}

		return nullSprite;
	}

	public static void UnloadSpriteModule(string moduleName, bool cleanupResources){
		if (loadedModules.ContainsKey (moduleName)) {
			var lm = loadedModules [moduleName];
			loadedModules.Remove (moduleName);
			Destroy(lm);
		}
		if (cleanupResources) {
			Resources.UnloadUnusedAssets ();
		}
	}

	public static void UnloadAllSprites(bool cleanupResources){
		var keys = new string[loadedModules.Count];
		loadedModules.Keys.CopyTo (keys, 0);
		foreach (var key in keys) {
			UnloadSpriteModule (key, false);
		}

		if(cleanupResources)
			Resources.UnloadUnusedAssets ();
	}
}
