/*
 * Loads the active language's string table and serves lookups by integer key. Startup waits until
 * game metadata has loaded. It then takes the saved language id, or one derived from the device
 * language, and checks whether the cached file for that language matches the hash in the metadata.
 * If the file matches, it is read from disk; if not, the data is requested from the server, and
 * the response is written to disk along with its hash. Both paths end in loadLanguage, which
 * BZip2-decompresses and deserializes the table, saves the choice, raises OnLanguageChanged, and
 * re-runs every action registered through SetAction.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;
using UnityEngine;

public class Localization : MonoBehaviour
{
	/// <summary>
	/// Raised after each successful load, before the per-context actions run.
	/// </summary>
	public static Action OnLanguageChanged;

	/// <summary>
	/// Stays at -1 until the first load. setLanguage ignores a request for the id that is already
	/// current.
	/// </summary>
	public static int CurrentLanguage = -1;
	/// <summary>
	/// Set by the metadata-loaded handler; Start polls it once per frame.
	/// </summary>
	private static bool readyToInit = false;
	private static bool initialized = false;
	public static bool DefaultLanguageLoaded = false;
	/// <summary>
	/// Keyed by context object, so each context holds at most one action, and a later SetAction
	/// call replaces the earlier one.
	/// </summary>
	private static Dictionary<object, Action> onLanguageChangeActions = new Dictionary<object, Action>();
	private Dictionary<int, string> localizedStrings = new Dictionary<int, string>();
	/// <summary>
	/// Set in setLanguage and cleared only in loadLanguage. While it is set, further language
	/// requests are rejected with a warning.
	/// </summary>
	private bool languageUpdatePending;

    /// <summary>
    /// Each value is a key in the string table, used by GetString(CommonStrings); for example, Okay
    /// looks up key 3782.
    /// </summary>
    public enum CommonStrings
    {
        Yes = 91,
        No = 92,
        AP = 204,
        Okay = 3782,
        Confirm = 4909,
        Cancel = 157,
        Level = 23,
        Free = 3921,
        Send = 2245,
        Select = 2489,
        Purchase = 2490,
        Locked = 193,
        Crafted = 2748,
        Superior = 2749,
        Artifact = 2750,
        Legendary = 2751,
        Mythic = 2752,
        Item_Crate = 2747,
        Tap_To_Continue = 230,
        Are_you_sure = 110,
        Team_not_full = 111,
    }

    /// <summary>
    /// The handler is static and only sets a flag, so adding it again for each constructed instance
    /// has the same effect each time.
    /// </summary>
    public Localization()
	{
		GameMetadata.OnGameDataLoaded += GameMetadata_OnGameDataLoaded;
	}

	#region Init
	private static GameObject _singletonObject;
	private static Localization _singleton;
	/// <summary>
	/// Reuses a scene object named "Localization" when one exists. Otherwise it creates that object
	/// and parents it through ManagerInit.AddChild. It then gets the component from that object, or
	/// adds it.
	/// </summary>
	public static Localization instance
	{
		get
		{
			if (_singletonObject == null)
			{
				_singletonObject = GameObject.Find("Localization");
				if (_singletonObject == null)
				{
					_singletonObject = new GameObject("Localization");
                    ManagerInit.AddChild(_singletonObject.transform);
                }
			}
			if (_singleton == null)
			{
				_singleton = _singletonObject.GetComponent<Localization>();
				if (_singleton == null)
				{
					_singleton = _singletonObject.AddComponent<Localization>();
				}
			}
			return _singleton;
		}
	}

	private static void GameMetadata_OnGameDataLoaded()
	{
		readyToInit = true;
	}

	/// <summary>
	/// Delays init until metadata exists, because languageNeedsUpdate and loadLanguage both look
	/// languages up in GameMetadata.Languages.
	/// </summary>
	private IEnumerator Start()
	{
		while (!readyToInit)
		{
			yield return null;
		}
		init();
	}
    #endregion

	/// <summary>
	/// If no language ever loaded, this stores -1. init treats that as unset (&lt;= 0) and derives
	/// the language from the device again.
	/// </summary>
	private void OnDestroy()
	{
		
		GameOperations.OnLanguageDataReceived -= onLanguageDataReceived;

		PlayerPrefs.SetInt("DLS", CurrentLanguage);
		PlayerPrefs.Save();
	}

	public static void SetLanguage(int languageId)
	{
		if (!initialized)
		{
			Debug.LogErrorFormat("SetLanguage failed because Localization has not completed initialization.");
			return;
		}
		if (instance == null)
		{
			return;
		}
		instance.setLanguage(languageId);
	}

	/// <summary>
	/// The id is seeded before it is read back. The response handler is subscribed before the first
	/// setLanguage call, so a server reply to that first request is handled.
	/// </summary>
	private void init()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;
		if (!PlayerPrefs.HasKey("DLS") || PlayerPrefs.GetInt("DLS") <= 0)
		{
			int sl = getLanguageFromSystemLanguage();
			PlayerPrefs.SetInt("DLS", sl);
		}
		GameOperations.OnLanguageDataReceived += onLanguageDataReceived;
		setLanguage(PlayerPrefs.GetInt("DLS"));
	}

	/// <summary>
	/// The early exit for an unchanged id comes before the pending check, so re-selecting the
	/// current language never logs a warning.
	/// </summary>
	private void setLanguage(int languageId)
	{
		if (CurrentLanguage == languageId)
		{
			return;
		}
		if (languageUpdatePending)
		{
			Debug.LogWarning("Attempting to set language while a language update is currently in progress.");
			return;
		}
		languageUpdatePending = true;
		if (languageNeedsUpdate(languageId))
		{
			updateLanguage(languageId);
			return;
		}
		StartCoroutine(loadLanguageFromCache(languageId));
	}

	/// <summary>
	/// Returns false when the id is missing from metadata, so setLanguage then tries the cache.
	/// Returns true when the metadata entry or its hash is null, or when the local file is missing
	/// or cannot be checked. Otherwise it compares the metadata hash with the one saved by
	/// onLanguageDataReceived.
	/// </summary>
	private bool languageNeedsUpdate(int languageId)
	{
		if (!GameMetadata.Languages.ContainsKey(languageId))
		{
			Debug.LogErrorFormat("Update check failed for Language [{0}] because it does not exist in GameMetadata.", languageId);
			return false;
		}
		Language metaLanguage = GameMetadata.Languages[languageId];
		if (metaLanguage == null)
		{
			Debug.LogFormat("Language [{0}] is null in GameMetadata.", languageId);
			return true;
		}
		if (metaLanguage.Hash == null)
		{
			Debug.LogFormat("Language [{0}] Hash is null in GameMetadata.", languageId);
			return true;
		}
		string fileName = string.Format("{0}/LSP{1}.selrolin", Application.persistentDataPath, languageId);
		try
		{
			if (!File.Exists(fileName))
			{
				Debug.LogFormat("Local file does not exist for Language [{0} ({1})].", metaLanguage.Name, metaLanguage.Id);
				return true;
			}
		}
		catch
		{
			Debug.LogFormat("Local file check failed for Language [{0} ({1})].", metaLanguage.Name, metaLanguage.Id);
			return true;
		}
		// BitConverter gives uppercase hex separated by hyphens, which are turned into colons. For
		// example, bytes {0x0A, 0xFF} become "0A-FF" and then "0A:FF", the same form that is saved
		// under LSLV_<id>.
		string dataHash = BitConverter.ToString(metaLanguage.Hash).Replace('-', ':');
		string prefKey = string.Format("LSLV_{0}", languageId);
		string playerPrefHash = PlayerPrefs.HasKey(prefKey) ? PlayerPrefs.GetString(prefKey) : string.Empty;
		return dataHash != playerPrefHash;
	}

	private void updateLanguage(int languageId)
	{
		GameOperations.RequestLanguageData(languageId);
	}

	/// <summary>
	/// Replaces the whole table before CurrentLanguage changes, so listeners raised below already
	/// read the new strings. The server is told about the language only once an account exists.
	/// </summary>
	private void loadLanguage(LanguageData data)
	{
		if (!GameMetadata.Languages.ContainsKey(data.Id))
		{
			Debug.LogErrorFormat("Failed to load Language [{0}] because it does not exist in GameMetadata.", data.Id);
			return;
		}
		Language metaLanguage = GameMetadata.Languages[data.Id];
		localizedStrings = deserializeData(data.Data);
		CurrentLanguage = data.Id;
		languageUpdatePending = false;
		if (Account.account != null)
		{
			GameOperations.SetLanguage(CurrentLanguage);
		}
		// Passes true when no language was recorded under "LALID" or when the recorded one differs
		// from the language just loaded.
		AdManager.Init(!PlayerPrefs.HasKey("LALID") || PlayerPrefs.GetInt("LALID") != CurrentLanguage);
		PlayerPrefs.SetInt("LALID", CurrentLanguage);

		PlayerPrefs.SetInt("DLS", CurrentLanguage);
		
		PlayerPrefs.Save();
		if (OnLanguageChanged != null)
		{
			OnLanguageChanged();
		}
		updateActions();
		DefaultLanguageLoaded = true;
	}

	private Dictionary<int, string> deserializeData(byte[] serializedData)
	{
		byte[] unzippedBytes = decompressData(serializedData);
		return OpSerializer<Dictionary<int, string>>.Deserialize(unzippedBytes);
	}

	/// <summary>
	/// Passing false keeps BZip2 from closing the streams, and the using blocks dispose of them.
	/// </summary>
	private byte[] decompressData(byte[] data)
	{
		using (MemoryStream unzipStream = new MemoryStream(data))
		{
			using (MemoryStream dataStream = new MemoryStream())
			{
				BZip2.Decompress(unzipStream, dataStream, false);
				return dataStream.ToArray();
			}
		}
	}

	/// <summary>
	/// Copies the entries that have a non-null action into a new dictionary, then runs each one. An
	/// exception from one action is logged, and the remaining actions still run.
	/// </summary>
	private void updateActions()
	{
		Dictionary<object, Action> tmp = new Dictionary<object, Action>();
		foreach (KeyValuePair<object, Action> item in onLanguageChangeActions)
		{
			if (item.Key != null && item.Value != null)
			{
				tmp.Add(item.Key, item.Value);
			}
		}
		onLanguageChangeActions = tmp;
		foreach (Action action in onLanguageChangeActions.Values)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	/// <summary>
	/// Every failure logs and returns an empty string rather than throwing. Formatting is applied
	/// only when args are given; for example, a stored "Level {0}" with args {5} returns "Level 5".
	/// </summary>
	public static string GetString(int key, params object[] args)
	{
		
		if (!initialized)
		{
			Debug.LogErrorFormat("GetString failed because Localization has not completed initialization.");
			return string.Empty;
		}
		if (instance == null)
		{
			Debug.LogErrorFormat("GetString failed because instance is null.");
			return string.Empty;
		}
		if (instance.localizedStrings == null)
		{
			Debug.LogErrorFormat("GetString failed because localizedStrings is null.");
			return string.Empty;
		}
		if (!instance.localizedStrings.ContainsKey(key))
		{
			Debug.LogErrorFormat("GetString failed with invalid key [{0}]", key);
			return string.Empty;
		}
		if (args == null || args.Length == 0)
		{
			return instance.localizedStrings[key];
		}
		return string.Format(instance.localizedStrings[key], args);
	}

    public static string GetString(CommonStrings key)
    {
        return GetString((int)key);
    }

	/// <summary>
	/// By default the action runs at once, even before initialization, in which case its GetString
	/// calls log and return an empty string.
	/// </summary>
	public static void SetAction(Action action, object context, bool executeImmediately = true)
	{
		if (!onLanguageChangeActions.ContainsKey(context))
		{
			onLanguageChangeActions.Add(context, action);
		}
		else
		{
			onLanguageChangeActions[context] = action;
		}
		if (executeImmediately)
		{
			action();
		}
	}

	/// <summary>
	/// Maps the device language onto language ids 1 to 5. Unknown and every unlisted language fall
	/// back to 1.
	/// </summary>
	private int getLanguageFromSystemLanguage()
	{
		SystemLanguage deviceLanguage = Application.systemLanguage;
		switch (deviceLanguage)
		{
			case SystemLanguage.Afrikaans:
			case SystemLanguage.Arabic:
			case SystemLanguage.Belarusian:
			case SystemLanguage.Bulgarian:
			case SystemLanguage.Chinese:
			case SystemLanguage.Czech:
			case SystemLanguage.Danish:
			case SystemLanguage.Dutch:
			case SystemLanguage.English:
			case SystemLanguage.Estonian:
			case SystemLanguage.Finnish:
			case SystemLanguage.Greek:
			case SystemLanguage.Hebrew:
			case SystemLanguage.Hungarian:
			case SystemLanguage.Icelandic:
			case SystemLanguage.Indonesian:
			case SystemLanguage.Japanese:
			case SystemLanguage.Korean:
			case SystemLanguage.Latvian:
			case SystemLanguage.Lithuanian:
			case SystemLanguage.Norwegian:
			case SystemLanguage.Polish:
			case SystemLanguage.Portuguese:
			case SystemLanguage.Russian:
			case SystemLanguage.SerboCroatian:
			case SystemLanguage.Slovak:
			case SystemLanguage.Slovenian:
			case SystemLanguage.Swedish:
			case SystemLanguage.Thai:
			case SystemLanguage.Turkish:
			case SystemLanguage.Ukrainian:
			case SystemLanguage.Vietnamese:
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
				return 1;
			case SystemLanguage.Basque:
			case SystemLanguage.Catalan:
			case SystemLanguage.Spanish:
				return 2;
			case SystemLanguage.French:
				return 3;
			case SystemLanguage.Italian:
				return 4;
			case SystemLanguage.Faroese:
			case SystemLanguage.German:
			case SystemLanguage.Romanian:
				return 5;
			case SystemLanguage.Unknown:
			default:
				return 1;
		}
	}

	private IEnumerator loadLanguageFromCache(int languageId)
	{
		bool needsUpdate = true;
		string localPath = string.Format("{0}/LSP{1}.selrolin", Application.persistentDataPath, languageId);
		if (File.Exists(localPath))
		{
			WWW www = new WWW(@"file:///" + localPath);
			yield return www;
			if (www.bytes != null)
			{
				needsUpdate = false;
				LanguageData data = new LanguageData();
				data.Id = languageId;
				data.Data = www.bytes;
				loadLanguage(data);
			}
		}
		if (needsUpdate)
		{
			updateLanguage(languageId);
		}
	}

	/// <summary>
	/// A failed write is only logged, and the hash is saved anyway. The next languageNeedsUpdate
	/// check then finds a missing file and requests the data again.
	/// </summary>
	private void onLanguageDataReceived(LanguageData data)
	{
		if (!GameMetadata.Languages.ContainsKey(data.Id))
		{
			Debug.LogErrorFormat("onLanguageDataReceived: Update failed for Language [{0}] because it does not exist in GameMetadata.", data.Id);
			return;
		}
		Language metaLanguage = GameMetadata.Languages[data.Id];
		if (metaLanguage == null)
		{
			Debug.LogFormat("onLanguageDataReceived: Language [{0}] is null in GameMetadata.", data.Id);
			return;
		}
		if (metaLanguage.Hash == null)
		{
			Debug.LogFormat("onLanguageDataReceived: Language [{0}] Hash is null in GameMetadata.", data.Id);
			return;
		}
		string fileName = string.Format("{0}/LSP{1}.selrolin", Application.persistentDataPath, data.Id);
		try
		{
			File.WriteAllBytes(fileName, data.Data);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		string dataHash = BitConverter.ToString(metaLanguage.Hash).Replace('-', ':');
		string prefKey = string.Format("LSLV_{0}", data.Id);
		PlayerPrefs.SetString(prefKey, dataHash);
		PlayerPrefs.Save();
		Debug.LogFormat("Language [{0}] Successfully Updated!", data.Id);
		loadLanguage(data);
	}
}
