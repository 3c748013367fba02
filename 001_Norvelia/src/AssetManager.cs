/*
 * Queues requests to load prefabs from the Resources folder and to download or load asset bundles,
 * and serves each queue with its own coroutine on one lazily created manager object. The static
 * entry points add items to loadAssetQueue or loadBundleQueue. They start LoadAssets or
 * LoadAssetBundles by name only when the matching busy flag is false, so one coroutine drains each
 * queue from front to back. Prefab loading waits while bundle loading runs. Loaded bundles stay in
 * CachedAssetBundles, keyed by URL, until ClearBundleCache unloads them, and download results
 * collect in bundlesLoaded for one batch callback.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;

public class AssetManager : MonoBehaviour
{
	private bool isAssetLoading;
	private bool isBundleLoading;
	private bool isDownloading;
	/// <summary>
	/// Set by UpdateAllBundles; when LoadAssetBundles empties its queue it passes bundlesLoaded to
	/// downloadAllHandler, then clears the flag and the list.
	/// </summary>
	private bool downloadAll;
	private Action<List<DownloadResults>>	downloadAllHandler;

	/// <summary>
	/// Backing field for ins; the cancel and cache-clear methods test it directly so they don't
	/// create a manager as a side effect.
	/// </summary>
	public static AssetManager _singleton;

	//Checks thru the asset bundles by name for one that contains the Id
	private Dictionary<string, GameAssetInfo> IndexedBundles = new Dictionary<string, GameAssetInfo>();
	/// <summary>
	/// Keyed by the full bundle URL (asset server URL plus the lowercased file name); entries stay
	/// loaded in memory until ClearCache unloads them.
	/// </summary>
	private Dictionary<string, AssetBundle> CachedAssetBundles = new Dictionary<string, AssetBundle>();

	private List<LoadAssetQueueItem> loadAssetQueue = new List<LoadAssetQueueItem>();
	private List<LoadBundleQueueItem> loadBundleQueue = new List<LoadBundleQueueItem>();
	/// <summary>
	/// Gets a result for every download-only item, whether or not UpdateAllBundles queued it, and
	/// is cleared only after a batch handler run.
	/// </summary>
	private List<DownloadResults>	bundlesLoaded = new List<DownloadResults>();

	public static bool DisplayProgress = false;
	
	/// <summary>
	/// Builds the file-name index from GameMetadata.Assets; when two assets share a Filename, the
	/// later one in enumeration order wins, so GetBundleAssetId returns that asset's AssetID.
	/// </summary>
	public AssetManager()
	{	
		IndexedBundles.Clear();
		foreach(GameAssetInfo asset in GameMetadata.Assets.Values)
		{
			if (IndexedBundles.ContainsKey(asset.Filename))
			{
				IndexedBundles[asset.Filename] = asset;
			}
			else
			{
				IndexedBundles.Add(asset.Filename, asset);
			}
		}
	}


	//Fired when an asset bundle is downloaded (can be anywhere from 1 - many downloads per instance)
	public static event Action<AssetDownloadProgressInfo> AssetProgressUpdated;

	//------------------------------------------------------------------------
	//	Loads assets from resources folder.
	//------------------------------------------------------------------------
	public static bool LoadAsset(string asset, Action<GameObject> completionHandler)
	{
		// The request is queued, not loaded at once; the callback fires later from LoadAssets with
		// an instantiated copy, or with null on failure or cancellation. This method always
		// returns true.
		LoadAssetQueueItem loadItem = new LoadAssetQueueItem();
		loadItem.Asset = asset;
		loadItem.CompletionHandler = completionHandler;
		
		ins.loadAssetQueue.Add(loadItem);
		
		// Only one LoadAssets coroutine runs at a time; if it is already running, its while loop
		// picks up the new item.
		if (!ins.isAssetLoading)
		{
			ins.StartCoroutine("LoadAssets");
		}
		
		return true;
	}

	//------------------------------------------------------------------------
	//	This is the preferred method as it can send events of the download 
	//	progress.
	//	Downloads and loads (into memory) the asset bundle file.
	//------------------------------------------------------------------------
	public static bool LoadBundle(int databaseAssetId, Action<AssetBundle> completionHandler)
	{
		// An unknown id is rejected here, so items queued by this method always carry a non-null
		// Bundle.
		GameAssetInfo bundle = GetBundleInfo(databaseAssetId);
		
		if (bundle == null )
		{
			Debug.LogError("AssetManager.LoadAsset : Invalid Bundle Id [" + databaseAssetId + "]");
			return false;
		}
		
		LoadBundleQueueItem loadItem = new LoadBundleQueueItem();
		loadItem.Bundle = bundle;
		loadItem.downloadOnly = false;
		loadItem.LoadCompletionHandler = completionHandler;
		
		ins.loadBundleQueue.Add(loadItem);
		
		// Same single-runner rule as LoadAsset: an already running LoadAssetBundles drains this
		// item as well.
		if (!ins.isBundleLoading)
		{
			ins.StartCoroutine("LoadAssetBundles");
		}
		
		return true;
	}


	public static bool LoadBundle(string fileName, Action<AssetBundle> completionHandler)
	{
		// An unknown file name maps to -1, which GetBundleInfo rejects unless -1 is a key in
		// GameMetadata.Assets, so the call then returns false.
		return LoadBundle(GetBundleAssetId(fileName), completionHandler);
	}

	public static bool DownloadBundle(int databaseAssetId, Action<DownloadResults> completionHandler)
	{
		GameAssetInfo bundle = GetBundleInfo(databaseAssetId);
		
		if (bundle == null )
		{
			Debug.LogError("AssetManager.DownloadBundle : Invalid Bundle Id [" + databaseAssetId + "]");
			return false;
		}
		
		LoadBundleQueueItem loadItem = new LoadBundleQueueItem();
		loadItem.Bundle = bundle;
		// Download-only items report through DownloadCompletionHandler with a DownloadResults and
		// never hand the bundle itself to the caller.
		loadItem.downloadOnly = true;
		loadItem.DownloadCompletionHandler = completionHandler;
		
		ins.loadBundleQueue.Add(loadItem);
		
		if (!ins.isBundleLoading)
		{
			ins.StartCoroutine("LoadAssetBundles");
		}
		
		return true;

	}

	public static bool DownloadBundle(string fileName, Action<DownloadResults> completionHandler)
	{
		return DownloadBundle(GetBundleAssetId(fileName), completionHandler);
	}

	/// <summary>
	/// Queues a download-only item for each asset (optionally only Required ones) whose URL and
	/// version are not already in Unity's cache, and returns the list queued; all results reach
	/// completionHandler as one list when the queue drains.
	/// </summary>
	public static List<GameAssetInfo> UpdateAllBundles(Action<List<DownloadResults>> completionHandler, bool onlyRequired = false)
	{
		ins.downloadAll = true;
		ins.downloadAllHandler = completionHandler;

		List<GameAssetInfo> bundlesToLoad = new List<GameAssetInfo>();

		var assetServerUrl = NetworkManager.GetAssetServerUrl();

		foreach(var bundle in GameMetadata.Assets.Values)
		{
			if (onlyRequired && !bundle.Required)
			{
				continue;
			}

			//If it's the same version, don't update
			if (Caching.IsVersionCached(assetServerUrl + bundle.Filename, bundle.Version))
			{
				continue;
			}

			GameAssetInfo assetBundle = GetBundleInfo(bundle.AssetID); //This function will check for a null (maps from dictionary)
			
			if (assetBundle == null)
			{
				Debug.LogError("AssetManager.UpdateAllBundles : Invalid Bundle Id [" + bundle.AssetID + "]");
				continue;
			}
			bundlesToLoad.Add(assetBundle);

			LoadBundleQueueItem loadItem = new LoadBundleQueueItem();
			loadItem.Bundle = assetBundle;
			loadItem.downloadOnly = true;
			// Per-item callbacks stay null; the batch handler set above receives every result
			// instead.
			loadItem.DownloadCompletionHandler = null;
			
			ins.loadBundleQueue.Add(loadItem);
		}
		
		// With nothing to download, the handler is called at once with an empty list and the batch
		// flag is dropped; otherwise the coroutine starts if it is idle.
		if (bundlesToLoad.Count <= 0 && (completionHandler != null))
		{
			ins.downloadAll = false;
			completionHandler(new List<DownloadResults>());
		}
		else if (!ins.isBundleLoading)
		{
			ins.StartCoroutine("LoadAssetBundles");
		}

		return bundlesToLoad;
	}

	//THis will cancel all the queued assets
	public static void CancelAllAssetLoads()
	{
		// Testing the field rather than ins avoids creating a manager just to cancel.
		if (_singleton == null)
		{
			return;
		}

		// Acts only while LoadAssets is running; every item still queued gets a null callback
		// before the queue is emptied.
		if (ins.isAssetLoading)
		{
			ins.isAssetLoading = false;
			// Stopping by name matches the string-based StartCoroutine call; the stopped coroutine
			// never reaches its own cleanup, so the flag is reset here by hand.
			ins.StopCoroutine("LoadAssets");
			
			foreach (LoadAssetQueueItem loadAssetItem in ins.loadAssetQueue )
			{
				if (loadAssetItem.CompletionHandler != null)
				{
					loadAssetItem.CompletionHandler(null);
				}
			}
			
			ins.loadAssetQueue.Clear();
		}
	}

	public static void CancelAllBundleLoads()
	{
		// if we don't have a "singleton" bundle that means we never asked to download one, meaning our loop 
		// never started. This will lead to a race condition if we don't check for it.
		if (_singleton == null)
		{
			return;
		}
		
		if (ins.isBundleLoading)
		{
			// Both flags are reset by hand because the stopped coroutine never reaches its own
			// reset; download-only items then get a failed DownloadResults and load items get
			// null.
			ins.isBundleLoading = false;
			ins.isDownloading = false;
			ins.StopCoroutine("LoadAssetBundles");

			foreach(LoadBundleQueueItem loadBundleItem in ins.loadBundleQueue)
			{
				if (loadBundleItem.downloadOnly)
				{
					if (loadBundleItem.DownloadCompletionHandler != null )
					{
						loadBundleItem.DownloadCompletionHandler(new DownloadResults(loadBundleItem.Bundle, false));
					}
				}
				else
				{
					if (loadBundleItem.LoadCompletionHandler != null )
					{
						loadBundleItem.LoadCompletionHandler(null);
					}
				}
			}
			
			ins.loadBundleQueue.Clear();
		}
	}

	/// <summary>
	/// Returns null and logs for ids not in GameMetadata.Assets; every queueing method relies on
	/// this check.
	/// </summary>
	public static GameAssetInfo GetBundleInfo(int bundleId)
	{
		if (!GameMetadata.Assets.ContainsKey(bundleId))
		{
			Debug.LogError("AssetManager.GetBundleInfo : Invalid Bundle Id [" + bundleId + "]");
			return null;
		}

		return GameMetadata.Assets[bundleId];
	}

	/// <summary>
	/// Looks up the index built in the constructor; -1 marks an unknown file name.
	/// </summary>
	public static int GetBundleAssetId(string fileName)
	{
		if (!ins.IndexedBundles.ContainsKey(fileName))
		{
			Debug.LogError("AssetManager.GetBundleAssetId : Invalid Bundle File Name [" + fileName + "]");
			return -1;
		}
		
		return ins.IndexedBundles[fileName].AssetID;
	}

	public static void ClearBundleCache()
	{
		if (_singleton == null)
		{
			return;
		}

		ins.ClearCache();
	}

	/// <summary>
	/// Unload(false) releases each bundle but leaves objects already loaded from it alive; emptying
	/// the dictionary makes later requests read the bundle again through the download path.
	/// </summary>
	private void ClearCache()
	{
		if (CachedAssetBundles == null)
		{
			CachedAssetBundles = new Dictionary<string, AssetBundle>();
			return;
		}

		foreach(AssetBundle ab in CachedAssetBundles.Values)
		{
			if (ab != null)
			{
				ab.Unload(false);
			}
		}

		CachedAssetBundles.Clear();
	}



	//------------------------------------------------------------------------
	//	Handles loading queued assets.  Note:  This assumes all assets are
	//	prefabs loacted in the Resources folder.
	//
	//	Old Code was instantiating these in the BaseAssetSpawner, if the asset
	//	failed to load, then a procedural asset would be created instead of
	//	receiving a null GameObject in the Callback.
	//
	//	Assets Loaded from Bundles do not appear to have this problem.
	//------------------------------------------------------------------------
	private IEnumerator LoadAssets()
	{
		isAssetLoading = true;
		isDownloading = true;

		// Prefab loading waits in 0.1 second steps until any running bundle queue has fully
		// drained.
		while (isBundleLoading)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		if (DisplayProgress)
		{
			ModalWaitScreen.Show(Localization.GetString(3339));
		}
		
		while (loadAssetQueue.Count > 0)
		{
			// Items are always taken from the front and removed by reference once handled, so
			// requests complete in the order they were queued.
			LoadAssetQueueItem item = loadAssetQueue[0];

			if (item == null)
			{
				Debug.LogError("AssetManager.LoadAssets : LoadQueueItem is null at loadAssetQueue[0]");
				loadAssetQueue.RemoveAll(i => i == item);
				yield return null;
			}
			else
			{
				string ResourcePath = "Asset Bundles/"; //Just an obsfuscation call
				string charName = string.Empty;

				// The folder layout is chosen by the first character of the asset name; any other
				// first character leaves the path as just the base folder.
				switch(item.Asset[0])
				{
				case 'c':
				{
					// Characters use the text before the first 'e', uppercased, and the last
					// character as a subfolder: "c7e_x2" gives "Asset
					// Bundles/Characters/C7/prefabs/2/c7e_x2".
					charName = item.Asset.Split('e')[0].ToUpper();
					var gameObjectString = "1"; //1 is a gameobject not arm/chest/legs/face etc...

					//d suffix denotes a hair object and gets special handling
					if (item.Asset[item.Asset.Length-1] == 'd')
					{
						// For names ending in 'd' the subfolder is the third character from the
						// end: "c7e_x3hd" takes "3hd" and uses "3".
						gameObjectString = item.Asset.Substring(item.Asset.Length - 3)[0].ToString();
					}
					else
					{
						gameObjectString = item.Asset[item.Asset.Length-1].ToString();
					}

					ResourcePath += "Characters/" + charName + "/prefabs/" + gameObjectString + "/" + item.Asset;
						
					break;
				}
				
				case 'e':
				{
					// Environments use the text before the first underscore, uppercased: "ex_hill"
					// gives "Asset Bundles/Environments/Bundles/EX/ex_hill".
					charName = item.Asset.Split('_')[0].ToUpper();
					ResourcePath += "Environments/Bundles/" + charName + "/" + item.Asset;
						
					break;
				}
					
				case 'I':
				{
					ResourcePath += "Items/I1/"; //I1 signifies the version of the dataset that defines the resource path.
                    // A trailing 'd' is dropped for the folder but kept for the prefab name: "I5d"
                    // gives "Asset Bundles/Items/I1/I5/prefabs/I5d".
                    ResourcePath += item.Asset.EndsWith("d") ? item.Asset.Substring(0,item.Asset.Length - 1) : item.Asset;
					ResourcePath += "/prefabs/" + item.Asset;
						
					break;
				}
					
				default:
				{
					break;
				}
				}
								
				// Resources.Load returns null for a missing path, and the "as" cast yields null
				// for an asset that isn't a GameObject; both take the failure branch.
				GameObject asset = Resources.Load(ResourcePath, typeof(GameObject)) as GameObject;
				
				if (asset == null)
				{
					Debug.LogError("AssetManager.LoadAssets : Asset is null at path [" + ResourcePath + "]");

					if (item.CompletionHandler != null)
					{
						item.CompletionHandler(null);
					}
					
					loadAssetQueue.RemoveAll(i => i == item);
					yield return null;
				}
				else
				{
					// Each successful load waits 0.1 seconds before its callback, so consecutive
					// prefab callbacks are at least that far apart; failures move on after one
					// frame.
					yield return new WaitForSeconds(0.1f);
				
					if (item.CompletionHandler != null)
					{
						// Callers receive a new instance rather than the loaded prefab, so each
						// callback owns its own object.
						item.CompletionHandler(Instantiate(asset));
					}
					
					loadAssetQueue.RemoveAll(i => i == item);
				}
			}
		}
		
		if (DisplayProgress)
		{
			ModalWaitScreen.Hide();
		}
		
		loadAssetQueue.Clear();
		
		isAssetLoading = false;
		isDownloading = false;
	}

	private IEnumerator LoadAssetBundles()
	{
		// Sets the flag that LoadAssets waits on, so prefab loading stays blocked until this
		// coroutine finishes.
		isBundleLoading = true;
		isDownloading = true;
	
		if (DisplayProgress)
		{
			ModalWaitScreen.Show(Localization.GetString(3340));
		}

		yield return new WaitForSeconds(0.1f);

		// Holds the URL of the last failed attempt; the next item with that same URL takes the
		// refetch branch below instead of a normal download, and any success resets it to empty.
		string lastBundle = string.Empty;

		while (loadBundleQueue.Count > 0)
		{
			LoadBundleQueueItem item = loadBundleQueue[0];
			
			if (item == null)
			{
				Debug.LogError("AssetManager.LoadAssetBundles : LoadQueueItem is null at loadBundleQueue[0]");
				loadBundleQueue.RemoveAll(i => i == item);
				continue;
			}
						
			// URLs, and so the CachedAssetBundles keys, always use the lowercased file name.
			string bundleName = item.Bundle.Filename.ToLower();
			int version = item.Bundle.Version;
			
			// Unity's cache must be ready before LoadFromCacheOrDownload is called.
			while (!Caching.ready)
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			string BundleURL = NetworkManager.GetAssetServerUrl() + bundleName;
			// A bundle already held in memory is handed back without going to the network.
			AssetBundle assetBundle = GetCachedBundle(BundleURL);
						
			if (assetBundle == null)
			{
				//Ensure the BundleUrl is cached
				if (lastBundle != BundleURL)
				{
					bool timedOut = false;
					// Start time for the stall check inside the polling loop.
					var timeout = DateTime.UtcNow;

					// Serves the bundle from Unity's disk cache when this URL and version are
					// cached, otherwise downloads and caches it.
					WWW www = WWW.LoadFromCacheOrDownload (BundleURL, version);

					// Polls once per frame, reporting progress to the wait screen and to
					// AssetProgressUpdated; Asset is left empty because the progress is for the
					// whole bundle.
					while(!timedOut && !www.isDone && www.error == null)
					{
						if (DisplayProgress)
						{
							ModalWaitScreen.UpdateText(Localization.GetString(3341, bundleName, Mathf.CeilToInt(www.progress * 100)));
						}

						if (AssetProgressUpdated != null)
						{
							AssetDownloadProgressInfo info = new AssetDownloadProgressInfo();
							
							info.Asset 		= string.Empty;
							info.Bundle 	= item.Bundle;
							info.Progress 	= www.progress;
							
							AssetProgressUpdated(info);
						}

						// An attempt counts as timed out only if progress is still exactly 0 after
						// 5 seconds; a download that has started is never cut off by this check.
						if ((DateTime.UtcNow - timeout).TotalSeconds > 5){
							if (www.progress == 0){
								timedOut = true;
							}
						}

						yield return null;
					}

					// uh oh, it timed out. 
					if (timedOut == true)
					{
						// FailBundleItem has already removed the item, so continue skips the
						// removal at the end of the loop.
						FailBundleItem(item);
						lastBundle = BundleURL;
						continue;
					}

					if (item.downloadOnly)
					{
						if (www.error != null)
						{
							Debug.LogError("AssetManager.DownloadAssetBundles : Bundle Download Error [" + www.error + "]");
							FailBundleItem(item);
							
							yield return new WaitForSeconds(0.1f);

							lastBundle = BundleURL;

							continue;
						}

						lastBundle = string.Empty;
						
						//We don't care about updating the cache
						//These bundles are not needed NOW
						//Pass back the completion to getting back down to business
						if (item.DownloadCompletionHandler != null)
						{
							item.DownloadCompletionHandler(new DownloadResults(item.Bundle, true));
						}
						
						//Check for possible Batch handle
						bundlesLoaded.Add(new DownloadResults(item.Bundle, true));

						// Download-only bundles are unloaded at once; the downloaded data stays in
						// Unity's disk cache for a later load.
						www.assetBundle.Unload(false);
					}
					else
					{
						if (www.error != null)
						{
							Debug.LogError("AssetManager.DownloadAssetBundles : Bundle Download Error [" + www.error + "]");
							FailBundleItem(item);

							yield return new WaitForSeconds(0.1f);

							lastBundle = BundleURL;

							continue;
						}

						lastBundle = string.Empty;
						
						//The UI needs these Bundles now
						assetBundle = www.assetBundle;
						
						//Right after we load them, cache them for quick future updates
						if (CachedAssetBundles.ContainsKey(BundleURL))
						{
							CachedAssetBundles[BundleURL] = assetBundle;
						}
						else
						{
							CachedAssetBundles.Add(BundleURL, assetBundle);
						}
													
						//Pass back the completion to getting back down to business
						if (item.LoadCompletionHandler != null)
						{
							item.LoadCompletionHandler(assetBundle);
						}
					}
				}
				else
				{	
					//add a using so our disposal is handled. This disposes memory. Useful for reducing GC
					using(WWW www = WWW.LoadFromCacheOrDownload (BundleURL, version, 0))
					{
						// Reached when the previous attempt for this URL failed: the bundle is
						// fetched again with a CRC of 0, the item stays queued, and with
						// lastBundle cleared the next pass handles it normally.
						while(!www.isDone && www.error == null )
						{
							yield return null;
						}	
					}

					Debug.LogWarning("DownloadAssetBundles: Check sum failed successfully. (That's a good thing)");
					lastBundle = string.Empty;
					continue;
				}
			}
			else
			{
				//Bundle is in the catch, return the Bundle back
				if (item.LoadCompletionHandler != null)
				{
					// On a memory hit, load items get the bundle and download-only items are also
					// reported as successful.
					item.LoadCompletionHandler(assetBundle);
				}

				if (item.downloadOnly)
				{
					ReportDownload(item, true);
				}
			}

			// Removal is by reference, so every entry that is this same object leaves the queue.
			loadBundleQueue.RemoveAll(i => i == item);
		}
		
		isBundleLoading = false;
		isDownloading = false;

		// The batch handler runs only after the whole queue has drained, so results from other
		// download-only items queued meanwhile are included.
		if (downloadAll)
		{
			downloadAll = false;

			if (downloadAllHandler != null)
			{
				downloadAllHandler(bundlesLoaded);
			}
			bundlesLoaded.Clear();
		}

		loadBundleQueue.Clear();

		if (DisplayProgress)
		{
			ModalWaitScreen.Hide();
		}
	}

	/// <summary>
	/// Reports a download-only item both to its own handler and to the batch list.
	/// </summary>
	private void ReportDownload(LoadBundleQueueItem item, bool success)
	{
		if (item.DownloadCompletionHandler != null)
		{
			item.DownloadCompletionHandler(new DownloadResults(item.Bundle, success));
		}
		bundlesLoaded.Add(new DownloadResults(item.Bundle, success));
	}

	/// <summary>
	/// Every failure path ends here: download-only items report false, load items get null, and the
	/// item is removed so the loop moves on.
	/// </summary>
	private void FailBundleItem(LoadBundleQueueItem item)
	{
		if (item.downloadOnly)
		{
			ReportDownload(item, false);
		}
		else if (item.LoadCompletionHandler != null)
		{
			item.LoadCompletionHandler(null);
		}

		loadBundleQueue.RemoveAll(i => i == item);
	}

	private AssetBundle GetCachedBundle(string bundleUrl)
	{
		if (!CachedAssetBundles.ContainsKey(bundleUrl))
		{
			return null;
		}
		
		return CachedAssetBundles[bundleUrl];
	}

	/// <summary>
	/// Created on first use: reuses a GameObject named AssetManager if one exists, otherwise makes
	/// one under ManagerInit, then adds the component and keeps the object across scene loads.
	/// </summary>
	public static AssetManager ins
	{
		get
		{
			if ( _singleton == null )
			{
				GameObject go = GameObject.Find("AssetManager");
				if (go == null)
				{
					go = new GameObject("AssetManager");
					ManagerInit.AddChild(go.transform);
				}
				
				_singleton = go.AddComponent<AssetManager>();
				DontDestroyOnLoad(go);
			}
			return _singleton;
		}
		set
		{
			_singleton = value;
		}
	}
}

/// <summary>
/// Payload of AssetProgressUpdated; Progress is the WWW progress, from 0 to 1.
/// </summary>
public class AssetDownloadProgressInfo
{
	public string							Asset;
	public GameAssetInfo					Bundle;
	public float							Progress;
}

/// <summary>
/// A queued prefab request; LoadAssets turns Asset into a Resources path.
/// </summary>
public class LoadAssetQueueItem
{
	public string							Asset;
	public GameAssetInfo					Bundle;
	public Action<GameObject>				CompletionHandler;
}

/// <summary>
/// downloadOnly picks the callback: DownloadCompletionHandler when true, LoadCompletionHandler when
/// false.
/// </summary>
public class LoadBundleQueueItem
{
	public bool								downloadOnly;
	public GameAssetInfo					Bundle;
	public Action<AssetBundle>				LoadCompletionHandler;
	public Action<DownloadResults>			DownloadCompletionHandler;
}

public class DownloadResults
{
	public GameAssetInfo					Bundle;
	public bool								Success;
	
	public DownloadResults (GameAssetInfo bundle, bool success)
	{
		this.Bundle = bundle;
		this.Success = success;
	}
}
