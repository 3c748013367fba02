/*
 * Holds the game's metadata tables as static state, all backed by one GameStruct. Data comes in
 * either as BZip2-compressed bytes, which are unpacked and deserialized with OpSerializer, or from
 * a cached copy on disk. The cached copy is loaded only when its SHA1 hash matches
 * GameOperations.ExpectedMetadataHash. Loading binds character and ability references, sets
 * GameMetadataLoaded and raises OnGameDataLoaded. The world-event properties work out the current
 * rotation slot from server time, and the sale helpers apply any active discount to a cost.
 */
using UnityEngine;
using ICSharpCode.SharpZipLib.BZip2;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.AppUtilities;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client;

public static class GameMetadata
{
	#region Data Properties

	/// <summary>
	/// Backing store for every accessor below. Only Assets checks it for null, so the other
	/// accessors need a load to have happened first.
	/// </summary>
	private static GameStruct gameStruct = null;

	public static GameDataModel GameData { get; private set;}
	private static bool _gameDataDirty = false;
	public static GameDataModel GameDataPatch { get; private set;}

	#endregion
	#region Data Accessors

	public static int Version                                               { get { return gameStruct.Version; } private set { gameStruct.Version = value; } }

	public static Dictionary<int, DailyReward> DailyRewards 						   { get { return gameStruct._DailyRewards; }            private set { gameStruct._DailyRewards = value; } }
	public static Dictionary<int, Achievement> Achievements 						   { get { return gameStruct._Achievements; }            private set { gameStruct._Achievements = value; } }
	public static Dictionary<int, AnalyticData> Analytics							   { get { return gameStruct._Analytics; }                private set { gameStruct._Analytics = value; } }
	public static Dictionary<int, Character> Characters                                { get { return gameStruct._Characters; }               private set { gameStruct._Characters = value; } }
	public static Dictionary<int, BattleBoost> BattleBoosts							   { get { return gameStruct._BattleBoosts; }             private set { gameStruct._BattleBoosts = value; } }
	public static Dictionary<int, BattleFlag> BattleFlags							   { get { return gameStruct._BattleFlags; }              private set { gameStruct._BattleFlags = value; } }
	public static Dictionary<int, Item> Items 										   { get { return gameStruct._Items; }                    private set { gameStruct._Items = value; } }
	public static Dictionary<int, Region> Regions									   { get { return gameStruct._Regions; }                  private set { gameStruct._Regions = value; } }
	public static Dictionary<int, Mission> Missions									   { get { return gameStruct._Missions; }                 private set { gameStruct._Missions = value; } }
	public static Dictionary<int, Zone> Zones 										   { get { return gameStruct._Zones; }                    private set { gameStruct._Zones = value; } }
	public static Dictionary<int, Ability> Abilities								   { get { return gameStruct._Abilities; }                private set { gameStruct._Abilities = value; } }
	public static Dictionary<int, AbilityEffect> AbilityEffects 						   { get { return gameStruct._AbilityEffects; }           private set { gameStruct._AbilityEffects = value; } }
	public static Dictionary<TargetingMethods, TargetingMethod> TargetingMethods	   { get { return gameStruct._TargetingMethods; }         private set { gameStruct._TargetingMethods = value; } }
	public static Dictionary<int, GameAssetInfo> Assets                                { get { return (gameStruct == null) ? null : gameStruct._AssetManifest; } private set { gameStruct._AssetManifest = value; } }
	public static Dictionary<CurrencyTypes, CurrencyTypeModel> Currencies			   { get { return gameStruct._Currencies; }               private set { gameStruct._Currencies = value; } }
	public static Dictionary<int, ShopProduct> ShopProducts							   { get { return gameStruct._ShopProducts; }             private set { gameStruct._ShopProducts = value; } }
	public static Dictionary<int, EmotePackage> EmotePackages						   { get { return gameStruct._EmotePackages; }            private set { gameStruct._EmotePackages = value; } }

	/// <summary>
	/// Unlike the tables above, these setters are public and write straight into the loaded
	/// GameStruct.
	/// </summary>
	public static Dictionary<int, WorldEvent> WorldEvents							   { get { return gameStruct._WorldEvents; }              set { gameStruct._WorldEvents = value; } }
	public static Dictionary<int, DailyQuest> DailyQuests							   { get { return gameStruct._DailyQuests; }              set { gameStruct._DailyQuests = value; } }
	public static Dictionary<int, AllianceAchievement> AllianceAchievements			   { get { return gameStruct._AllianceAchievements; }     set { gameStruct._AllianceAchievements = value; } }
	public static Dictionary<int, AllianceBoost> AllianceBoosts						   { get { return gameStruct._AllianceBoosts; }           set { gameStruct._AllianceBoosts = value; } }
	public static Dictionary<int, AllianceRaid> AllianceRaids						   { get { return gameStruct._AllianceRaids; }            set { gameStruct._AllianceRaids = value; } }
	public static Dictionary<int, AllianceRaidEncounter> AllianceRaidEncounters		   { get { return gameStruct._AllianceRaidEncounters; }   set { gameStruct._AllianceRaidEncounters = value; } }
	public static Dictionary<int, AllianceFlagIcon> AllianceFlagIcons				   { get { return gameStruct._AllianceFlagIcons; }        set { gameStruct._AllianceFlagIcons = value; } }
	public static List<Sale> Sales													   { get { return gameStruct._Sales; }        			  set { gameStruct._Sales = value; } }


	public static Dictionary<int, ShopBundle> ShopBundles							 { get { return gameStruct._ShopBundles; }				set { gameStruct._ShopBundles = value; } }

	public static Dictionary<int, Language> Languages                                 { get { return gameStruct._Languages; }                    set { gameStruct._Languages = value; } }

	/// <summary>
	/// Length of the active window within each slot; the code uses WorldEventDowntimeDuration as
	/// the full slot length.
	/// </summary>
	public static TimeSpan WorldEventDuration { get { return gameStruct._WorldEventDuration; } set { gameStruct._WorldEventDuration = value; } }
	public static TimeSpan WorldEventDowntimeDuration { get { return gameStruct._WorldEventDowntimeDuration; } set { gameStruct._WorldEventDowntimeDuration = value; } }

	public static int CurrentWorldEventId
	{
		get
		{
			if (WorldEvents == null) { SystemLogger.LogError("Accessor for CurrentWorldEventId failed. GameMetadata.WorldEvents is null.", "ACCOUNT"); return 0; }
			if (WorldEvents.Count == 0) { SystemLogger.LogError("Accessor for CurrentWorldEventId failed. GameMetadata.WorldEvents is empty.", "ACCOUNT"); return 0; }

			// Server time is wrapped into a cycle of count × slot length, then divided by the slot
			// length. For example, with 3 events and 8-hour slots, 10 hours into the 24-hour cycle
			// gives position 1, the second key.
			int eventPosition = Convert.ToInt32((ServerTime.Now.Ticks % (WorldEvents.Count * WorldEventDowntimeDuration.Ticks)) / WorldEventDowntimeDuration.Ticks);
			if (eventPosition >= WorldEvents.Count || eventPosition < 0) { SystemLogger.LogError(string.Format("Invalid eventPosition [{0}] in accessor for CurrentWorldEventId", eventPosition), "ACCOUNT"); return 0; }

			// The result depends on the Dictionary's key enumeration order, which is how events
			// map to slots.
			return WorldEvents.Keys.ToList()[eventPosition];
		}
	}

	public static int NextWorldEventId
	{
		get
		{
			if (WorldEvents == null) { SystemLogger.LogError("Accessor for CurrentWorldEventId failed. GameMetadata.WorldEvents is null.", "ACCOUNT"); return 0; }
			if (WorldEvents.Count == 0) { SystemLogger.LogError("Accessor for CurrentWorldEventId failed. GameMetadata.WorldEvents is empty.", "ACCOUNT"); return 0; }


			// Same calculation one slot later, so the last position wraps to 0: with 3 events,
			// position 2 now means next is 0.
			int eventPosition = Convert.ToInt32(((ServerTime.Now + WorldEventDowntimeDuration).Ticks % (WorldEvents.Count * WorldEventDowntimeDuration.Ticks)) / WorldEventDowntimeDuration.Ticks);
			if (eventPosition >= WorldEvents.Count || eventPosition < 0) { SystemLogger.LogError(string.Format("Invalid eventPosition [{0}] in accessor for CurrentWorldEventId", eventPosition), "ACCOUNT"); return 0; }

			return WorldEvents.Keys.ToList()[eventPosition];
		}
	}

	/// <summary>
	/// For example, with a 6-hour duration in an 8-hour slot, 7 hours elapsed means the event is
	/// inactive and 1 hour of downtime remains.
	/// </summary>
	public static bool CurrentWorldEventActive { get { return (CurrentWorldEventTimeLapsed < WorldEventDuration); } }
	public static DateTime CurrentWorldEventStart { get { return ServerTime.Now.Subtract(CurrentWorldEventTimeLapsed); } }
	/// <summary>
	/// Marks the end of the whole slot, which is when the next event starts, not the end of the
	/// active window.
	/// </summary>
	public static DateTime CurrentWorldEventEnd { get { return CurrentWorldEventStart.Add(WorldEventDowntimeDuration); } }
	/// <summary>
	/// Time since the current slot began, found as server ticks modulo the slot length.
	/// </summary>
	public static TimeSpan CurrentWorldEventTimeLapsed { get { return TimeSpan.FromTicks((ServerTime.Now.Ticks % WorldEventDowntimeDuration.Ticks)); } }
	public static TimeSpan CurrentWorldEventTimeRemaining { get { return WorldEventDuration - CurrentWorldEventTimeLapsed; } }
	public static TimeSpan CurrentWorldEventDowntimeRemaining { get { return WorldEventDowntimeDuration - CurrentWorldEventTimeLapsed; } }

	/// <summary>
	/// Returns the first sale in list order whose type and TypeId match and whose start and end
	/// dates include now, inclusive at both ends; otherwise it returns null.
	/// </summary>
	public static Sale GetSaleForSaleType(SaleTypes type, int id = 0)
	{
		if (Sales == null || Sales.Count == 0) { return null; }

		foreach (Sale sale in Sales)
		{
			if (sale.Type != type) { continue; }
			if (sale.TypeId != id) { continue; }
			if (sale.StartDate > ServerTime.Now || sale.EndDate < ServerTime.Now) { continue; }

			return sale;
		}

		return null;
	}

	public static int GetCostAdjustmentForSaleType(SaleTypes type, int baseCost, int id = 0)
	{
		var sale = GetSaleForSaleType(type, id);
		if (sale == null) { return baseCost; }

		// For example, with base 100, multiplier 0.75 and adjustment -10, the cast gives 75 and
		// the result is 65. The int cast truncates, and the result never drops below 0.
		var floatingTotal = baseCost * sale.CostMultiplier;
		var adjustedTotal = Math.Max(0, (int)floatingTotal + sale.CostAdjustment);

		return adjustedTotal;
	}

	#endregion
	#region Utility

	/// <summary>
	/// Holds the compressed bytes exactly as passed to Save; the hash check in LoadGameData runs on
	/// this compressed form.
	/// </summary>
	private static string filePath = Application.persistentDataPath + "/GameStruct.selrolin";
	public static bool GameMetadataLoaded = false;

	public static List<int> GetCharacterPool(int castleLevel, bool includePreviousLevels = true)
	{
		if (includePreviousLevels)
		{
			// Characters with a StartingLevel of 0 or less are left out. For castle level 3 the
			// pool holds levels 1 to 3; the other branch keeps only level 3.
			return Characters.Values.Where(c => c.StartingLevel > 0 && c.StartingLevel <= castleLevel).Select(c => c.CharacterID).ToList();
		}
		else
		{
			return Characters.Values.Where(c => c.StartingLevel == castleLevel).Select(c => c.CharacterID).ToList();
		}
	}

	public static void Init()
	{
		if (_gameDataDirty){}
	}

	private static byte[] DecompressMetadata(byte[] compOpData)
	{
		using (MemoryStream compStream = new MemoryStream(compOpData))
		using (MemoryStream outStream = new MemoryStream())
		{
			// With the last argument false, the streams stay open so the using blocks can dispose
			// them, and ToArray still works.
			BZip2.Decompress(compStream, outStream, false);
			return outStream.ToArray();
		}
	}

	public static void LoadGameStruct(byte[] compGameStruct)
	{
		byte[] gameBytes = DecompressMetadata(compGameStruct);
		GameStruct opData = OpSerializer<GameStruct>.Deserialize(gameBytes);
		LoadGameStruct(opData);
	}

	public static void LoadGameStruct(GameStruct newGameStruct)
	{
		// Assigned before binding because Characters and Abilities read through gameStruct.
		gameStruct = newGameStruct;

		foreach (var character in Characters.Values)
		{
			character.BindEvolutionAbilities();
		}

		foreach (var ability in Abilities.Values)
		{
			ability.BindEffects();
		}

		// Binding finishes before the flag and the event, so subscribers see fully linked data.
		GameMetadataLoaded = true;

		if (OnGameDataLoaded != null)
			OnGameDataLoaded();
	}

	public static void Save(byte[] compStruct)
	{
		try
		{
			File.WriteAllBytes(filePath, compStruct);
		}
		catch (Exception e)
		{
			Debug.LogError("Failed to write game metadata structure file");
			Debug.LogException(e);
		}
	}

	public static bool LoadGameData()
	{
		try
		{
			if (File.Exists(filePath))
			{
				byte[] compData = File.ReadAllBytes(filePath);
				// With no expected hash known, the cache is never used and the method returns
				// false.
				if (GameOperations.ExpectedMetadataHash != null)
				{
                    byte[] hash = System.Security.Cryptography.SHA1.Create().ComputeHash(compData);
					// Startup progress is advanced once the hash is computed, whether or not it
					// matches.
					StartupScreen.TargetProgressValue = 0.4f;

					if (hash.SequenceEqual(GameOperations.ExpectedMetadataHash))
					{
						LoadGameStruct(compData);
						return true;
					}
					else
					{
						UnityEngine.Debug.LogWarning("Computed metadata hash does not match hash of cached data");
					}
				}
			}
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}

		// Reached when the file is missing, no hash is expected, the hash does not match, or
		// reading or loading throws.
		return false;
	}

	/// <summary>
	/// gameStruct is left in place, so the table accessors still return the previously loaded data.
	/// </summary>
	public static void ForceReset()
	{
		GameMetadataLoaded = false;
		_gameDataDirty = false;
		GameData = null;
		GameDataPatch = null;
	}

	#endregion
	#region Events
	/// <summary>
	/// Raised at the end of every LoadGameStruct call, including loads from the cached file.
	/// </summary>
	public static event Action OnGameDataLoaded = null;
	#endregion
}
