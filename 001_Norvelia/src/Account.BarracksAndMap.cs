#define VALIDATE_CHARACTER_SELECTION

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public partial class Account : MonoBehaviour
{
	public static bool ReviveCharacter(System.Guid characterGuid)
	{
		CharacterData character = GetCharacterByGuid(characterGuid);
		if (character == null)
		{
			Debug.LogErrorFormat("Account.ReviveCharacter : Invalid character Guid[{0}] No Character exists in Barracks with that cID.", characterGuid);
			return false;
		}

		if (character.CompletionTime == DataUtils.MaxValue)
		{
			int trainingTimeCost = character.TrainingTimeCost;

			trainingTimeCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.REVIVE_TIME, trainingTimeCost);
			character.CompletionTime = ServerTime.Now.AddSeconds(trainingTimeCost);
		}

		int revivalCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.REVIVE_FINISH, character.FinishTrainingCost);
		if (Gems < revivalCost)
		{
			ModalGemOffer.Show(revivalCost);
			character.CompletionTime = DataUtils.MaxValue;
			return false;
		}

		Gems -= revivalCost;
		character.CompletionTime = ServerTime.Now;
		if (CharacterModified != null)
		{
			CharacterModified(characterGuid);
		}

		if (BarracksModified != null)
		{
			BarracksModified();
		}
		if(ins.TrainingLog.ContainsKey(characterGuid)){
			AlertManager.TriggerEvent(ins.TrainingLog[characterGuid]);
		}
		GameOperations.RequestFinishTraining(characterGuid, revivalCost);
		return true;
	}

	public static void FinishAllTraining()
	{
		foreach (CharacterData chardata in account.CHaracters)
		{
			if (chardata.IsTraining)
			{
				FinishTraining(chardata.CharacterGuid, "Barracks");
			}
		}
	}

	public static bool PurchaseCharacter(int id)
	{
		if (!GameMetadata.Characters.ContainsKey(id))
		{
			Debug.LogError("Account.PurchaseCharacter : Invalid Character ID [" + id + "]");
			return false;
		}

		if (HasCharacter(id))
		{
			Debug.LogError("Account.PurchaseCharacter : Character ID [" + id + "] is already owned.");
			return false;
		}

		Character characterData = GameMetadata.Characters[id];
		GameOperations.RequestPurchaseCharacter(characterData.CharacterID);
		return true;
	}

	public static void SpecialPurchaseCharacter(int id, Action completedHandler, Action failedHandler)
	{
		if (!GameMetadata.Characters.ContainsKey(id))
		{
			Debug.LogError("Account.SpecialPurchaseCharacter : Invalid Character ID [" + id + "]");
			failedHandler();
			return;
		}

		if (HasCharacter(id))
		{
			Debug.LogError("Account.SpecialPurchaseCharacter : Character ID [" + id + "] is already owned.");
			failedHandler();
			return;
		}

		Character characterData = GameMetadata.Characters[id];
		
		GameOperations.RequestSpecialPurchaseCharacter(characterData.CharacterID);

		completedHandler();

	}

	public static bool EarlyPurchaseCharacter(int id)
	{
		if (!GameMetadata.Characters.ContainsKey(id))
		{
			Debug.LogError("Account.EarlyPurchaseCharacter : Invalid Character ID [" + id + "]");
			return false;
		}

		if (HasCharacter(id))
		{
			Debug.LogError("Account.EarlyPurchaseCharacter : Character ID [" + id + "] is already owned.");
			return false;
		}

		Character characterData = GameMetadata.Characters[id];
		GameOperations.RequestEarlyPurchaseCharacter(characterData.CharacterID);
		return true;
	}

	public static bool BoostCharacter(System.Guid characterGuid, int amount)
	{
		CharacterData character = GetCharacterByGuid(characterGuid);
		if (character == null)
		{
			Debug.LogErrorFormat("Account.BoostCharacter : Invalid character Guid[{0}] No Character exists in Barracks with that cID.", characterGuid);
			return false;
		}

		if (Orbs < amount)
		{
			amount = Orbs;
		}

		if (BoostTrackerId != characterGuid && BoostTracker > 0)
		{
			CommitBoostCharacter();
		}

		if (character.Level >= DataUtils.MaximumCharacterLevel)
		{
			ModalPushAlert.ShowAlert(Localization.GetString(2405), string.Empty, 0, string.Empty, 0, null);
			CommitBoostCharacter();
			return false;
		}

		BoostTrackerId = characterGuid;
		if (amount <= 0)
		{
			return false;
		}

		if (character.GetProjectedLevelForBoostAdjustment(amount) > character.Level)
		{
			for (; amount > 0 && character.GetProjectedLevelForBoostAdjustment(amount) > character.Level; amount--)
			{
			}

			amount++;
		}

		int startLevel = character.Level;

		// Save the training time for later
		int trainingTimeRemaining = (character.CompletionTime == DataUtils.MaxValue) ? 0 : character.TrainingTimeRemaining;
		isBoosting = true;

		Orbs -= amount;
		character.Boost += amount;

		BoostTracker += amount;

		if (CharacterBoostModified != null)
		{
			CharacterBoostModified(characterGuid);
		}
		int boostRequirement = CharacterData.GetBoostRequirementForLevel(character.Level);
		if (character.Boost >= boostRequirement)
		{
			character.Boost = character.Boost - boostRequirement;
			character.Level++;

			// When the level changes, we don't want training time to change
			if (trainingTimeRemaining != 0)
			{
				character.CompletionTime = ServerTime.Now.AddSeconds(trainingTimeRemaining);
			}

			if (CharacterLevelModified != null)
			{
				CharacterLevelModified(characterGuid);
			}
		}

		if (CharacterModified != null)
		{
			CharacterModified(characterGuid);
		}

		// If we were boosted up to the next level, we don't want to play the 'beep' sound again when the boosting is complete. We don't need to commit.
		if (character.Level != startLevel) return false;

		if (character.Level >= DataUtils.MaximumCharacterLevel) return false;

		return true;
	}

	public static void CommitBoostCharacter()
	{
		if (BoostTracker > 0 && BoostTrackerId != Guid.Empty)
		{
			if (!HasCharacter(BoostTrackerId))
			{
				return;
			}
			isBoosting = false;
			GameOperations.RequestBoostCharacter(BoostTrackerId, BoostTracker);
			BoostTracker = 0;
			BoostTrackerId = Guid.Empty;
		}
	}

	/// <summary>
	/// Boosts a Character locally with next to no validation. Server validation will fail if orb amount is > that of server side amount but will not change client state
	/// </summary>
	/// <param name="characterGuid">Character id.</param>
	/// <param name="amount">Orb Amount</param>
	public static void BoostCharacter_Local(System.Guid characterGuid, int amount)
	{
		CharacterData character = GetCharacterByGuid(characterGuid);
		if (character == null)
		{
			Debug.LogErrorFormat("Account.BoostCharacter_Local : Invalid character Guid[{0}] No Character exists in Barracks with that cID.", characterGuid);
			return;
		}

		if (character.Level >= DataUtils.MaximumCharacterLevel)
		{
			return;
		}
		if (amount <= 0)
		{
			return;
		}

		character.Boost += amount;
		int costToLevel = CharacterData.GetBoostRequirementForLevel(character.Level);
		while (character.Boost >= costToLevel)
		{
			character.Boost -= costToLevel;
			character.Level++;
			costToLevel = CharacterData.GetBoostRequirementForLevel(character.Level);

			// When the level changes, we don't want training time to change
			int trainingTimeRemaining = (character.CompletionTime == DataUtils.MaxValue) ? 0 : character.TrainingTimeRemaining;

			if (trainingTimeRemaining != 0)
			{
				character.CompletionTime = ServerTime.Now.AddSeconds(trainingTimeRemaining);
			}

			if (CharacterLevelModified != null)
			{
				CharacterLevelModified(characterGuid);
			}
		}

		if (CharacterModified != null)
		{
			CharacterModified(characterGuid);
		}
		return;
	}

	public static void UpgradeCharacter(System.Guid characterGuid)
	{
		CharacterData character = GetCharacterByGuid(characterGuid);
		if (character == null)
		{
			Debug.LogErrorFormat("Account.UpgradeCharacter : Invalid character Guid[{0}] No Character exists in Barracks with that cID.", characterGuid);
			return;
		}

		Character characterMetadata = character.GetMetadata();

		if (!characterMetadata.CanEvolve(character.Evolution, character.Level))
		{
			Debug.LogWarning("Account.UpgradeCharacter : This character is at Max Upgrade.");
			ModalPushAlert.ShowAlert(Localization.GetString(2406), string.Empty, 0, string.Empty, 0, null);

			return;
		}

		int cost = characterMetadata.GetEvolutionCost(character.Evolution);
		cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.CHARACTER_EVOLVE, cost);
		
		if (!ins.CanPurchase(CurrencyTypes.Gold, cost))
		{
			Debug.LogWarning("Account.UpgradeCharacter : Not enough Currency.");
			ModalPushAlert.ShowAlert(Localization.GetString(2385, DisplayUtils.GetCurrencyIcon(CurrencyTypes.Gold)), string.Empty, 0, string.Empty, 0, null);
			return;
		}

		Gold -= cost;

		CommitBoostCharacter();

		character.Evolution++;
		BarracksMenu.DefaultCharacterTarget = character.CharacterGuid;

		if (CharacterModified != null)
		{
			CharacterModified(characterGuid);
		}

		if (CharacterEvolutionModified != null)
		{
			CharacterEvolutionModified(characterGuid);
		}

		GameOperations.RequestUpgradeCharacter(characterGuid);
	}

	public static bool KillCharacter(Guid characterGuid)
	{
		CharacterData character = GetCharacterByGuid(characterGuid);
		if (character == null)
		{
			Debug.LogError("Account.KillCharacter : Invalid Barracks ID[" + characterGuid +
							 "] - Barracks contains no character with this ID.");
			return false;
		}

		character.Kill();

		Analytics.LogEvent("Character", "Defeated", character.GetEvolution().Name, 0);

		if (CharacterModified != null)
		{
			CharacterModified(characterGuid);
		}
		return true;
	}

	public static void DestroyCharacter(Guid characterGuid)
	{
		CharacterData character = GetCharacterByGuid(characterGuid);
		if (character == null)
		{
			Debug.LogErrorFormat("Account.DestroyCharacter : Invalid Barracks ID[{0}] - Barracks contains no character with this ID.", characterGuid);
			return;
		}

		destroyCharacterConfirmationId = characterGuid;

		var title = Localization.GetString(5236);
		var message = Localization.GetString(5237, character.GetName(), LogCharacters.Orb, character.GetMetadata().GetDestroyValue(character.Level));


			var actions = new Dictionary<string, Action>();
			actions.Add(Localization.GetString(Localization.CommonStrings.Yes), DestroyCharacterConfirmed);
			actions.Add(Localization.GetString(Localization.CommonStrings.No), null);

		ModalAlert.ShowAlert(title, message, actions);
	}

	private static void DestroyCharacterConfirmed()
	{
		if (destroyCharacterConfirmationId == Guid.Empty)
		{
			return;
		}
		CharacterData character = GetCharacterByGuid(destroyCharacterConfirmationId);
		if (character == null)
		{
			Debug.LogErrorFormat("Account.DestroyCharacter : Invalid Barracks ID[{0}] - Barracks contains no character with this ID.", destroyCharacterConfirmationId);
			return;
		}

		Orbs += character.GetMetadata().GetDestroyValue(character.Level);
		account.CHaracters.Remove(character);

		if (CharacterDestroyed != null)
		{
			CharacterDestroyed(destroyCharacterConfirmationId);
		}

		GameOperations.RequestDestroyCharacter(destroyCharacterConfirmationId);
		destroyCharacterConfirmationId = Guid.Empty;
	}



	public static List<int> GetCharacterPool(int rarity)
	{
		return GetCharacterPool(rarity, 100, true);
	}

	public static List<int> GetCharacterPool(int rarity, int castleLevel, bool includePreviousLevels = true)
	{
		var charIds = GameMetadata.GetCharacterPool(castleLevel, includePreviousLevels)
			.Where(c => GameMetadata.Characters[c].Rarity == rarity).ToList();

		if (castleLevel == 1 || includePreviousLevels)
		{
			if (GameMetadata.Characters[29].Rarity == rarity)
			{
				if (account.CHaracters.Any(c => c.CharacterId == 29))
				{
					charIds.Add(29);
				}
			}

			if (GameMetadata.Characters[1059].Rarity == rarity)
			{
				if (account.CHaracters.Any(c => c.CharacterId == 1059))
				{
					charIds.Add(1059);
				}
			}

			if (GameMetadata.Characters[1064].Rarity == rarity)
			{
				if (account.CHaracters.Any(c => c.CharacterId == 1064))
				{
					charIds.Add(1064);
				}
			}
			if (GameMetadata.Characters[1110].Rarity == rarity)
			{
				if (account.CHaracters.Any(c => c.CharacterId == 1110))
				{
					charIds.Add(1110);
				}
			}
		}
		
		return charIds;
	}

	public static bool PurchaseCharacterCrate(CharacterCrateTypes type)
	{
		if (type == CharacterCrateTypes.None)
		{
			Debug.LogError("Attempted to purchase a Character Crate of type 'None'");
			return false;
		}

		int cost = 0;
		bool spentToken = false;

		switch (type)
		{
			case CharacterCrateTypes.Standard:
				cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.FIGHTER_CRATE, DataUtils.GetCharacterCrateCost(type));
				if (account.StandardCharacterCrates > 0)
				{
					account.StandardCharacterCrates--;
					spentToken = true;
				}
				break;
			case CharacterCrateTypes.Premium:
				cost = DataUtils.GetCharacterCrateCost(type);
				if (account.PremiumCharacterCrates > 0)
				{
					account.PremiumCharacterCrates--;
					spentToken = true;
				}
				break;
			case CharacterCrateTypes.Elite:
				cost = DataUtils.GetCharacterCrateCost(type);
				if (account.EliteCharacterCrates > 0)
				{
					account.EliteCharacterCrates--;
					spentToken = true;
				}
				break;
		}

		if (!spentToken) // only modify/validate currency is no tokens were spent
		{
			if (!ins.CanPurchase(CurrencyTypes.Orbs, cost))
			{
				ModalGemOffer.Show(cost);
				return false;
			}

			ins.Purchase(CurrencyTypes.Orbs, cost);
		}

		GameOperations.RequestPurchaseCharacterCrate(type);

		return true;
	}

	public static bool SetActiveSkinPackage(System.Guid characterGuid, int skinId)
	{
		if (!HasCharacter(characterGuid))
		{
			Debug.LogErrorFormat("Unable to activate skin for unowned character [{0}]", characterGuid);
			return false;
		}

		CharacterData character = GetCharacterByGuid(characterGuid);
		if (!character.OwnedSkinPackages.Contains(skinId))
		{
			Debug.LogErrorFormat("Character [{0}] does not own the skin package with Id [{1}]", character.GetName(), skinId);
			return false;
		}

		Character metaData = GameMetadata.Characters[character.CharacterId];
		if (!metaData.Skins.ContainsKey(skinId))
		{
			Debug.LogErrorFormat("No skin package exist in GameMetadata with Id [{0}]", skinId);
			return false;
		}

		character.ActiveSkinPackage = skinId;

		if (CharacterSkinModified != null)
		{
			CharacterSkinModified(characterGuid);
		}

		GameOperations.RequestSetActiveSkinPackage(characterGuid, skinId);

		return true;
	}

	public static bool PurchaseCharacterSkin(System.Guid characterGuid, int skinId)
	{
		if (!HasCharacter(characterGuid))
		{
			Debug.LogErrorFormat("Unable to activate skin for unowned character [{0}]", characterGuid);
			return false;
		}

		CharacterData character = GetCharacterByGuid(characterGuid);
		if (character.OwnedSkinPackages.Contains(skinId))
		{
			Debug.LogErrorFormat("Character [{0}] already owns the skin package with Id [{1}]", character.GetName(), skinId);
			return false;
		}

		Character metaData = GameMetadata.Characters[character.CharacterId];
		if (!metaData.Skins.ContainsKey(skinId))
		{
			Debug.LogErrorFormat("No skin package exist in GameMetadata with Id [{0}]", skinId);
			return false;
		}

		CharacterSkin skinData = metaData.Skins[skinId];

		int cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.SKIN_ALL, skinData.Cost);
		cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.SKIN_ID, cost, skinData.SkinId); // call again with specific sale type or skin id

		if (!ins.CanPurchase(skinData.CurrencyType, cost))
		{
			Debug.LogWarning("Account.PurchaseSkinPackage : Not enough Currency.");
			if (skinData.CurrencyType == CurrencyTypes.Gold)
			{
				ModalPushAlert.ShowAlert(Localization.GetString(2385, DisplayUtils.GetCurrencyIcon(CurrencyTypes.Gold)), string.Empty, 0, string.Empty, 0, null);
			}
			else
			{
				ModalGemOffer.Show(cost);

			}
			return false;
		}

		ins.Purchase(skinData.CurrencyType, cost);

		character.OwnedSkinPackages.Add(skinId);
		character.ActiveSkinPackage = skinId;

		if (CharacterSkinModified != null)
		{
			CharacterSkinModified(characterGuid);
		}

		GameOperations.RequestPurchaseSkinPackage(characterGuid, skinId);

		return true;
	}

	public static bool HasCharacterSkin(System.Guid characterGuid, int packageId)
	{
		if (!HasCharacter(characterGuid))
		{
			// no character? no skin...
			return false;
		}

		CharacterData character = GetCharacterByGuid(characterGuid);
		return character.OwnedSkinPackages.Contains(packageId);
	}

	public static List<CharacterData> GetSortedCharacters()
	{
		List<CharacterData> deployable = new List<CharacterData>();
		List<CharacterData> unDeployable = new List<CharacterData>();
		List<CharacterData> sortedChars = new List<CharacterData>();

		foreach (CharacterData characterData in account.CHaracters)
		{
			if (characterData.IsDeployable)
			{
				deployable.Add(characterData);
			}
			else
			{
				unDeployable.Add(characterData);
			}
		}

		deployable.Sort(delegate(CharacterData x, CharacterData y) { return y.Level.CompareTo(x.Level); });
		unDeployable.Sort(delegate (CharacterData x, CharacterData y) { return y.Level.CompareTo(x.Level); });

		foreach (CharacterData character in deployable)
		{
			sortedChars.Add(character);
		}
		foreach (CharacterData character in unDeployable)
		{
			sortedChars.Add(character);
		}

		return sortedChars;
	}

	private void OnCharacterModified(System.Guid characterGuid)
	{
		if (CharacterModified != null)
		{
			CharacterModified(characterGuid);
		}
	}

	private void TrainingCompleted(object[] args = null)
	{
		if (args == null)
		{
			return;
		}

		if (args.Length == 0)
		{
			return;
		}

		System.Guid characterGuid = (System.Guid)args[0];
		if (CharacterModified != null)
		{
			CharacterModified(characterGuid);
		}

		if (ins.TrainingLog.ContainsKey(characterGuid))
		{
			ins.TrainingLog.Remove(characterGuid);
		}
	}

	private void Init_Barracks ()
	{
		GameOperations.OnCharacterModified += OnCharacterModified;
	}
	
	private void Reset_Barracks () {
		GameOperations.OnCharacterModified -= OnCharacterModified;
	}

	#region Map
	public static MapModes CurrentMapMode
	{
		get
		{
			switch (PlayerPrefs.GetString("map_t"))
			{
				case "z":
					return MapModes.ZONE;
				case "r":
					return MapModes.RAID;
			}

			return MapModes.WORLD;
		}
		set
		{
			switch (value)
			{
				case MapModes.RAID:
					PlayerPrefs.SetString("map_t", "r");
					break;
				case MapModes.ZONE:
					PlayerPrefs.SetString("map_t", "z");
					break;
				default:
					PlayerPrefs.SetString("map_t", "w");
					break;
			}
		}
	}

	public static int CurrentZone
	{
		get
		{
			int result = 1;
			if (Int32.TryParse(PlayerPrefs.GetString("map_cz"), out result))
			{
				return result;
			}

			return 1;
		}
		set
		{
			PlayerPrefs.SetString("map_cz", value.ToString());
		}
	}
	
	public static Zone GetZone(int id)
	{
		if (!GameMetadata.Zones.ContainsKey(id))
		{
			Debug.LogError("Account.GetZone : Invalid Zone ID[" + id + "] - No Zone exists with this ID in GameMetadata.");
			return null;
		}

		return GameMetadata.Zones[id];
	}

	public static List<Zone> GetAllZones()
	{
		return GameMetadata.Zones.Values.ToList();
	}

	public static Dictionary<int, Mission> Missions
	{
		get
		{
			return GameMetadata.Missions;
		}
	}
	
	public static int CurrentMission
	{
		get
		{
			int result = 1;
			if (Int32.TryParse(PlayerPrefs.GetString("map_cm"), out result))
			{
				return result;
			}

			return 1;
		}
		set
		{
			if (!Missions.ContainsKey(value))
			{
				Debug.LogError("Account.CurrentMission : No Mission exists in GameMetaData with ID [" + value + "]");
				return;
			}
			PlayerPrefs.SetString("map_cm", value.ToString());
		}
	}
	
	public static Mission GetMission(int id)
	{
		if (!Missions.ContainsKey(id))
		{
			Debug.LogError("Account.GetMission : Invalid Mission ID[" + id + "] - No Mission exists with this ID in GameMetadata.");
			return null;
		}

		return Missions[id];
	}

	public static List<Mission> GetAllMissionsForZone(int id)
	{
		Zone zoneData = GetZone(id);
		if (zoneData == null)
		{
			return null;
		}

		List<Mission> missions = new List<Mission>();
		foreach (int missionId in zoneData.MissionIDs)
		{
			Mission stageData = GetMission(missionId);
			if (stageData == null)
			{
				continue;
			}
			missions.Add(stageData);
		}
		return missions;
	}

	public static void OpenMapChest(bool isLocked)
	{
		if (account.NextMapChest > ServerTime.Now)
		{
			return;
		}

		if (isLocked)
		{
			OpenLockedChestConfirmation.Show();
		}
		else
		{
			account.NextMapChest = ServerTime.Now.AddHours(4);
			GameOperations.RequestOpenMapChest(false);
		}
	}

	public static bool CanOpenCampaignChest(int missionId)
	{
		if(!GameMetadata.Missions.ContainsKey(missionId))
		{
			return false;
		}
		if(!GameMetadata.Missions[missionId].HasCampaignChest)
		{
			return false;
		}
		if(!account.CampaignChestUnlocked(missionId))
		{
			return false;
		}
		if(!account.CampaignChestAvailable(missionId))
		{
			return false;
		}
		return true;
	}
	
	public static void OpenCampaignChest(int missionId)
	{
		if(!GameMetadata.Missions.ContainsKey(missionId))
		{
			return;
		}
		if(!GameMetadata.Missions[missionId].HasCampaignChest)
		{
			return;
		}
		if(!account.CampaignChestUnlocked(missionId))
		{
			return;
		}
		if(!account.CampaignChestAvailable(missionId))
		{
			return;
		}
		account.CampaignChests.Add(missionId);
		GameOperations.RequestOpenCampaignChest(missionId);
	}

	public static void ConfirmOpeningLockedChest()
	{
		int cost = 100;

		if (!ins.CanPurchase(CurrencyTypes.Orbs, cost))
		{
			ModalGemOffer.Show(cost, ReConfirmOpeningLockedChest_PurchaseSuccess, ReConfirmOpeningLockedChest_PurchaseFailed, ReConfirmOpeningLockedChest_PurchaseCanceled);
			return;
		}

		ins.Purchase(CurrencyTypes.Orbs, cost);
		account.NextMapChest = ServerTime.Now.AddHours(4);

		GameOperations.RequestOpenMapChest(true);
	}
	
	public static void ReConfirmOpeningLockedChest_PurchaseSuccess(TorlaNex.MightAndMayhem.Client.Data.OrderStatus order)
	{
		OpenLockedChestConfirmation.Show(); 
	}

	public static void ReConfirmOpeningLockedChest_PurchaseFailed(int val)
	{
	}

	public static void ReConfirmOpeningLockedChest_PurchaseCanceled()
	{
		// user canceled ... do nothing 
	}
	
	#endregion

	public static bool StartMission(int missionId, int difficulty, int boostId, List<CharacterData> team)
	{
#if VALIDATE_CHARACTER_SELECTION
		Mission mission = null;
		GameMetadata.Missions.TryGetValue(missionId, out mission);
		if (mission == null)
		{
			Debug.LogError("Account.StartMission : Invalid Mission ID [" + missionId + "] - No Mission exists with this ID.");
			return false;
		}

		foreach (CharacterData character in team)
		{
			if (character == null)
			{
				Debug.LogError("Account.StartMission : Invalid Character - Character is null.");
				return false;
			}
			if (!character.IsDeployable)
			{
				Debug.LogError("Account.StartMission : Invalid Character [" + character.GetName() + "] - Character is not deployable.");
				return false;
			}
		}
#endif

		List<Guid> actualTeam = new List<Guid>();
		foreach (CharacterData character in team)
		{
			actualTeam.Add(character.CharacterGuid);
		}

		GameOperations.RequestStartMission(missionId, difficulty, boostId, actualTeam);

		return true;
	}
}
