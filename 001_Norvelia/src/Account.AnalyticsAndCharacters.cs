using UnityEngine;
using System.Collections.Generic;
using System;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Social.Models;
using TorlaNex.AppUtilities;

/// <summary>
/// Central place for managing User data when in a battle.
/// </summary>
public partial class Account
{
    /// <summary>
    /// Account Alerts
    /// 
    /// The method names are suggestive of the Alert Messages themselves.
    /// This file will not contain the workings for the OS Notifications and it will
    /// hold No Actions
    /// </summary>
    private void OnFriendIgnoredAlert(Friendship friend) {
        ModalPushAlert.ShowAlert(Localization.GetString(2422), friend.DisplayName, friend.DisplayNameLanguageId, string.Empty);
    }


    /// <summary>
	/// Called when a Daily Gift has been received.
	/// </summary>
	void OnDailyGiftNotification (DailyGiftItem item)
	{
        ModalPushAlert.ShowAlert(Localization.GetString(2423), item.SenderName, item.SenderNameLanguageId, string.Empty);
	}

	void OnAccountRewardNotification (AccountReward reward)
	{
		switch (reward.RewardCondition) {
			case AccountRewardConditions.Immediate:
                ModalPushAlert.ShowAlert(Localization.GetString(2424), reward.SenderName, reward.SenderNameLanguageId, string.Empty);
				break;
		}
	}
    //Registers the alert handlers
    void Init_Alerts()
    {
        //Alerts
        GameOperations.OnPrivateMessageReceived += OnPrivateMessageReceivedAlert;
        GameOperations.OnFriendRequestSent += OnFriendRequestSentAlert;
        GameOperations.OnFriendRequestFailed += OnFriendRequestFailedAlert;
        GameOperations.OnFriendRequestReceived += OnFriendRequestReceivedAlert;
        GameOperations.OnFriendRequestAccepted += OnFriendRequestAcceptedAlert;
        GameOperations.OnFriendRequestRejected += OnFriendRequestRejectedAlert;
        GameOperations.OnFriendRequestCanceled += OnFriendRequestCanceledAlert;
        GameOperations.OnFriendRemoved += OnFriendRemovedAlert;
        GameOperations.OnFriendOnlineStatusChanged += OnFriendOnlineStatusChangedAlert;
        GameOperations.OnFriendIgnored += OnFriendIgnoredAlert;
        GameOperations.OnDailyGiftNotification += OnDailyGiftNotification;
        GameOperations.OnAccountRewardNotification += OnAccountRewardNotification;
    }

    void Reset_Alerts()
    {
        GameOperations.OnPrivateMessageReceived -= OnPrivateMessageReceivedAlert;
        GameOperations.OnFriendRequestSent -= OnFriendRequestSentAlert;
        GameOperations.OnFriendRequestFailed -= OnFriendRequestFailedAlert;
        GameOperations.OnFriendRequestReceived -= OnFriendRequestReceivedAlert;
        GameOperations.OnFriendRequestAccepted -= OnFriendRequestAcceptedAlert;
        GameOperations.OnFriendRequestRejected -= OnFriendRequestRejectedAlert;
        GameOperations.OnFriendRequestCanceled -= OnFriendRequestCanceledAlert;
        GameOperations.OnFriendRemoved -= OnFriendRemovedAlert;
        GameOperations.OnFriendOnlineStatusChanged -= OnFriendOnlineStatusChangedAlert;
        GameOperations.OnFriendIgnored -= OnFriendIgnoredAlert;

        GameOperations.OnDailyGiftNotification -= OnDailyGiftNotification;
        GameOperations.OnAccountRewardNotification -= OnAccountRewardNotification;
    }


    /// <summary>
    /// Account Alliance
    /// It does not contain Alliance class.
    /// </summary>
    
    /// <summary>Returns whether or not alliances are accessible.</summary>
    public static bool AlliancesAccessible
    {
        // Alliances unlock at player level 20.
        get { return account.PlayerLevel >= 20; }
    }

    /// <summary>Checks whether or not an Alliance Boost has been activated and is in effect.</summary>
    /// <param name="boostId">ID for the boost.</param>
    public static bool HasActiveAllianceBoost(int boostId)
    {
        // Every lookup is guarded, so a missing alliance, boost entry or metadata reads as "not
        // active" instead of throwing.
        if (Alliance == null ||
            Alliance.Boosts == null ||
            !Alliance.Boosts.ContainsKey(boostId) ||
            !GameMetadata.AllianceBoosts.ContainsKey(boostId))
        {
            return false;
        }

        AllianceBoost boostMetadata = GameMetadata.AllianceBoosts[boostId];
        AllianceBoostData boostData = Alliance.Boosts[boostId];
        // A boost with no data, a start time that was never set, or an age past the metadata
        // duration in seconds counts as expired. For example, with a duration of 3600, a boost
        // started 3601 seconds ago is expired.
        if (boostData == null ||
            boostData.StartTime == DateTime.MinValue ||
            (ServerTime.Now - boostData.StartTime).TotalSeconds > boostMetadata.Duration)
        {
            // An expired boost is removed from the alliance's boost map as a side effect, so the
            // next check returns early.
            Alliance.Boosts.Remove(boostId);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Called when a campaign encounter starts so we can force any relevant dialogues to be displayed.
    /// 
    /// IMPORTANT
    ///         callbackFunction will be called after the dialogue completes. If there is no dialogue (or randomly not
    ///         shown) then callbackFunction will NEVER be called
    /// </summary>
    /// <param name="encounterId"></param>
    public static bool ShowEncounterFirstStartDialogue(int encounterId, Action callbackFunction)
    {
        // If we've already shown this CS, don't show it again
        if (PlayerPrefs.HasKey(string.Format("lre_sd{0}", encounterId))) {
            return false;
        }

        // Otherwise we'll show it now, and mark it as shown
        PlayerPrefs.SetInt(string.Format("lre_sd{0}", encounterId), 1);
        switch (encounterId) {
            case 1:
                return ForceShowDialogue(Dialogues.Encounter_1_FirstStart, callbackFunction);
            case 2:
                return ForceShowDialogue(Dialogues.Encounter_2_FirstStart, callbackFunction);
            case 3:
                return ForceShowDialogue(Dialogues.Encounter_3_FirstStart, callbackFunction);
            case 4:
                return ForceShowDialogue(Dialogues.Encounter_4_FirstStart, callbackFunction);
            case 5:
                return ForceShowDialogue(Dialogues.Encounter_5_FirstStart, callbackFunction);
            case 6:
                return ForceShowDialogue(Dialogues.Encounter_6_FirstStart, callbackFunction);
            case 7:
                return ForceShowDialogue(Dialogues.Encounter_7_FirstStart, callbackFunction);
            case 8:
                return ForceShowDialogue(Dialogues.Encounter_8_FirstStart, callbackFunction);
            case 9:
                return ForceShowDialogue(Dialogues.Encounter_9_FirstStart, callbackFunction);
            case 10:
                return ForceShowDialogue(Dialogues.Encounter_10_FirstStart, callbackFunction);
            case 11:
                return ForceShowDialogue(Dialogues.Encounter_11_FirstStart, callbackFunction);
            case 12:
                return ForceShowDialogue(Dialogues.Encounter_12_FirstStart, callbackFunction);
            case 13:
                return ForceShowDialogue(Dialogues.Encounter_13_FirstStart, callbackFunction);
            case 14:
                return ForceShowDialogue(Dialogues.Encounter_14_FirstStart, callbackFunction);
            case 15:
                return ForceShowDialogue(Dialogues.Encounter_15_FirstStart, callbackFunction);
		}

        // We didn't force show a dialogue
        return false;
    }
    /// <summary>
    /// This method works like the first-start check but uses its own key prefix and no callback.
    /// Only encounters 1 and 3 have a dialogue.
    /// </summary>
    public static bool ShowEncounterFirstHordeDialogue(int encounterId) {
        // If we've already shown this CS, don't show it again
        if (PlayerPrefs.HasKey(string.Format("lre_hd{0}", encounterId))) {
            return false;
        }

        // Otherwise we'll show it now, and mark it as shown
        PlayerPrefs.SetInt(string.Format("lre_hd{0}", encounterId), 1);
        switch (encounterId) {
            case 1:
                return ForceShowDialogue(Dialogues.Encounter_1_FirstHorde);
            case 3:
                return ForceShowDialogue(Dialogues.Encounter_3_FirstHorde);
        }

        // We didn't force show a dialogue
        return false;
    }
    /// <summary>
    /// Called when a campaign encounter starts so we can force any relevant dialogues to be displayed.
    /// 
    /// IMPORTANT
    ///         callbackFunction will be called after the dialogue completes. If there is no dialogue (or randomly not
    ///         shown) then callbackFunction will NEVER be called
    /// </summary>
    /// <param name="encounterId"></param>
    public static bool ShowEncounterStartRandomDialogue(int encounterId, Action callbackFunction) {
        // There is a random chance we'll show this CS
        if (MathUtils.GetRandomInt(0, 3) != 0) {
            return false;
        }

        switch (encounterId) {
            case 1:
                return ForceShowDialogue(Dialogues.Encounter_1_StartRandom, callbackFunction);
            case 2:
                return ForceShowDialogue(Dialogues.Encounter_2_StartRandom, callbackFunction);
            case 3:
                return ForceShowDialogue(Dialogues.Encounter_3_StartRandom, callbackFunction);
            case 4:
                return ForceShowDialogue(Dialogues.Encounter_4_StartRandom, callbackFunction);
            case 5:
                return ForceShowDialogue(Dialogues.Encounter_5_StartRandom, callbackFunction);
            case 6:
                return ForceShowDialogue(Dialogues.Encounter_6_StartRandom, callbackFunction);
            case 7:
                return ForceShowDialogue(Dialogues.Encounter_7_StartRandom, callbackFunction);
            case 8:
                return ForceShowDialogue(Dialogues.Encounter_8_StartRandom, callbackFunction);
            case 9:
                return ForceShowDialogue(Dialogues.Encounter_9_StartRandom, callbackFunction);
            case 10:
                return ForceShowDialogue(Dialogues.Encounter_10_StartRandom, callbackFunction);
            case 11:
                return ForceShowDialogue(Dialogues.Encounter_11_StartRandom, callbackFunction);
            case 12:
                return ForceShowDialogue(Dialogues.Encounter_12_StartRandom, callbackFunction);
            case 13:
                return ForceShowDialogue(Dialogues.Encounter_13_StartRandom, callbackFunction);
            case 14:
                return ForceShowDialogue(Dialogues.Encounter_14_StartRandom, callbackFunction);
            case 15:
                return ForceShowDialogue(Dialogues.Encounter_15_StartRandom, callbackFunction);
        }

        // We didn't force show a dialogue
        return false;
	}

    /// <summary>
    /// Called when a campaign encounter is lost so we can force any relevant dialogues to be displayed.
    /// 
    /// IMPORTANT
    ///         callbackFunction will be called after the dialogue completes. If there is no dialogue (or randomly not
    ///         shown) then callbackFunction will NEVER be called
    /// </summary>
    /// <param name="encounterId"></param>
    public static bool ShowEncounterDefeatRandomDialogue(int encounterId, Action callbackFunction) {
        // There is a random chance we'll show this CS
        if (MathUtils.GetRandomInt(0, 3) != 0) {
            return false;
        }

        switch (encounterId) {
            case 1:
                return ForceShowDialogue(Dialogues.Encounter_1_DefeatRandom, callbackFunction);
            case 2:
                return ForceShowDialogue(Dialogues.Encounter_2_DefeatRandom, callbackFunction);
            case 3:
                return ForceShowDialogue(Dialogues.Encounter_3_DefeatRandom, callbackFunction);
            case 4:
                return ForceShowDialogue(Dialogues.Encounter_4_DefeatRandom, callbackFunction);
            case 5:
                return ForceShowDialogue(Dialogues.Encounter_5_DefeatRandom, callbackFunction);
            case 6:
                return ForceShowDialogue(Dialogues.Encounter_6_DefeatRandom, callbackFunction);
            case 7:
                return ForceShowDialogue(Dialogues.Encounter_7_DefeatRandom, callbackFunction);
            case 8:
                return ForceShowDialogue(Dialogues.Encounter_8_DefeatRandom, callbackFunction);
            case 9:
                return ForceShowDialogue(Dialogues.Encounter_9_DefeatRandom, callbackFunction);
            case 10:
                return ForceShowDialogue(Dialogues.Encounter_10_DefeatRandom, callbackFunction);
            case 11:
                return ForceShowDialogue(Dialogues.Encounter_11_DefeatRandom, callbackFunction);
            case 12:
                return ForceShowDialogue(Dialogues.Encounter_12_DefeatRandom, callbackFunction);
            case 13:
                return ForceShowDialogue(Dialogues.Encounter_13_DefeatRandom, callbackFunction);
            case 14:
                return ForceShowDialogue(Dialogues.Encounter_14_DefeatRandom, callbackFunction);
            case 15:
                return ForceShowDialogue(Dialogues.Encounter_15_DefeatRandom, callbackFunction);
        }

        // We didn't force show a dialogue
        return false;
	}

	/// <summary>
    /// Called when a campaign encounter is won so we can force any relevant dialogues to be displayed.
    /// 
    /// IMPORTANT
    ///         callbackFunction will be called after the dialogue completes. If there is no dialogue (or randomly not
    ///         shown) then callbackFunction will NEVER be called
    /// </summary>
    /// <param name="encounterId"></param>
    public static bool ShowEncounterVictoryDialogue(int encounterId, Action callbackFunction)
    {
        // If we've already shown this CS, don't show it again
        if (PlayerPrefs.HasKey(string.Format("lre_vd{0}", encounterId))) {
            return false;
        }

        // Otherwise we'll show it now, and mark it as shown
        PlayerPrefs.SetInt(string.Format("lre_vd{0}", encounterId), 1);
        switch (encounterId) {
            case 1:
                return ForceShowDialogue(Dialogues.Encounter_1_Victory, callbackFunction);
            case 2:
                return ForceShowDialogue(Dialogues.Encounter_2_Victory, callbackFunction);
            case 3:
                return ForceShowDialogue(Dialogues.Encounter_3_Victory, callbackFunction);
            case 4:
                return ForceShowDialogue(Dialogues.Encounter_4_Victory, callbackFunction);
            case 5:
                return ForceShowDialogue(Dialogues.Encounter_5_Victory, callbackFunction);
            case 6:
                return ForceShowDialogue(Dialogues.Encounter_6_Victory, callbackFunction);
            case 7:
                return ForceShowDialogue(Dialogues.Encounter_7_Victory, callbackFunction);
            case 8:
                return ForceShowDialogue(Dialogues.Encounter_8_Victory, callbackFunction);
            case 9:
                return ForceShowDialogue(Dialogues.Encounter_9_Victory, callbackFunction);
            case 10:
                return ForceShowDialogue(Dialogues.Encounter_10_Victory, callbackFunction);
            case 11:
                return ForceShowDialogue(Dialogues.Encounter_11_Victory, callbackFunction);
            case 12:
                return ForceShowDialogue(Dialogues.Encounter_12_Victory, callbackFunction);
            case 13:
                return ForceShowDialogue(Dialogues.Encounter_13_Victory, callbackFunction);
            case 14:
                return ForceShowDialogue(Dialogues.Encounter_14_Victory, callbackFunction);
            case 15:
                return ForceShowDialogue(Dialogues.Encounter_15_Victory, callbackFunction);
		}

        // We didn't force show a dialogue
        return false;
    }

    /// <summary>
    /// Called when a campaign encounter is drops chest dialog.
    /// 
    /// IMPORTANT
    ///         callbackFunction will be called after the dialogue completes. If there is no dialogue (or randomly not
    ///         shown) then callbackFunction will NEVER be called
    /// </summary>
    /// <param name="encounterId"></param>
    public static bool ShowEncounterPostChestDropDialogue(int encounterId, Action callbackFunction)
    {
        // If we've already shown this CS, don't show it again
        if (PlayerPrefs.HasKey(string.Format("lre_pd{0}", encounterId))) {
            return false;
        }

        // Otherwise we'll show it now, and mark it as shown
        PlayerPrefs.SetInt(string.Format("lre_pd{0}", encounterId), 1);
        switch (encounterId) {
            case 10:
                return ForceShowDialogue(Dialogues.Encounter_10_PostChestDrop, callbackFunction);
            case 11:
                return ForceShowDialogue(Dialogues.Encounter_11_PostChestDrop, callbackFunction);
		}

        // We didn't force show a dialogue
        return false;
    }

    void Init_Alliances()
    {
    }

    void Reset_Alliances()
    {
        // The cached alliance is dropped so that HasActiveAllianceBoost reports false until it is
        // set again.
        Alliance = null;
    }


    /// <summary>
    /// Account Analytics
    /// 
    /// Analytics data is a combination of numbers we can pull - and calculate
    /// </summary>

    //General - totals and highest
    //Total pvp wins
	public static int Analytic_TotalPvpWins {
		get { return Account.account.AccountStats[AccountStatistics.TotalPvpWins]; }
	}

    //Flawless victories (count)
    public static int Analytic_FlawlessPvpVictories {
		get { return Account.account.AccountStats[AccountStatistics.FlawlessPvpVictories]; }
	}

    //Total battles count
    public static int Analytic_TotalPvpBattles {
		get { return Account.account.AccountStats[AccountStatistics.TotalPvpBattles]; }
	}

    //Total pvp knockouts
    public static int Analytic_TotalPvpKnockouts {
		get { return Account.account.AccountStats[AccountStatistics.TotalPvpKnockouts]; }
	}

    //Total pvp troops lost
    public static int Analytic_TotalPvpTroopsLost {
		get { return Account.account.AccountStats[AccountStatistics.TotalPvpTroopsLost]; }
	}

    //Total pve knockouts
    public static int Analytic_TotalPveKnockouts {
		get { return Account.account.AccountStats[AccountStatistics.TotalPveKnockouts]; }
	}

    //Total pve troops lost
    public static int Analytic_TotalPveTroopsLost {
		get { return Account.account.AccountStats[AccountStatistics.TotalPveTroopsLost]; }
	}

    //Currency
    //Orbs collected
    public static int Analytic_OrbsCollected {
		get { return Account.account.AccountStats[AccountStatistics.OrbsCollected]; }
	}

    //Gems collected
    public static int Analytic_GemsCollected {
		get { return Account.account.AccountStats[AccountStatistics.GemsCollected]; }
	}

    //Gold collected
    public static int Analytic_GoldCollected {
		get { return Account.account.AccountStats[AccountStatistics.GoldCollected]; }
	}

    //Gold spent
    public static int Analytic_GoldSpent {
		get { return Account.account.AccountStats[AccountStatistics.GoldSpent]; }
	}

    //Orbs spent
    public static int Analytic_OrbsSpent {
		get { return Account.account.AccountStats[AccountStatistics.OrbsSpent]; }
	}

    //Gems spent
    public static int Analytic_GemsSpent {
		get { return Account.account.AccountStats[AccountStatistics.GemsSpent]; }
	}

    //Upgrade parts found
    public static int Analytic_UpgradePartsFound {
		get { return Account.account.AccountStats[AccountStatistics.ItemsFound]; }
	}

    //boosts used in battle
    public static int Analytic_BattleBoostsUsed {
		get { return Account.account.AccountStats[AccountStatistics.BattleBoostsUsed]; }
	}

    //Loot bags collected
    public static int Analytic_LootBagsCollected {
		get { return Account.account.AccountStats[AccountStatistics.LootBagsCollected]; }
	}

    //Gold from loot bags
    public static int Analytic_GoldFromLootBags {
		get { return Account.account.AccountStats[AccountStatistics.GoldFromLootBags]; }
	}

    //Chests
    //Chests gifted
    public static int Analytic_ChestsGifted {
		get { return Account.account.AccountStats[AccountStatistics.ChestsGifted]; }
	}

    //Chests received
    public static int Analytic_ChestsReceived {
		get { return Account.account.AccountStats[AccountStatistics.ChestsReceived]; }
	}

    //Highest trophy count
    public static int Analytic_HighestTrophyCount {
		get { return Account.account.AccountStats[AccountStatistics.MaxTrophies]; }
	}

    //Troops
    //Favorite fighter
    public static int Analytic_FavoriteFighter {
        get {
            // Find the character with the highest DeploymentCount
            int deployments = -1;
            int characterId = -1;
            // The comparison is strict, so on a tie the first character in list order wins.
            foreach (CharacterData charData in Account.account.CHaracters) {
                if (charData.DeploymentCount > deployments) {
                    deployments = charData.DeploymentCount;
                    characterId = charData.CharacterId;
                }
            }

            // If no battles have been completed, there is no favorite
            if (deployments <= 0) {
                return -1;
            }

            // Character with the most deployments is the favorite
            return characterId;
        }
    }

    //Total troops unlocked (count)
    public static int Analytic_TroopsUnlocked {
        get {
            return Account.account.CHaracters.Count;
        }
    }

    //Total troops evolved (count)
    public static int Analytic_TroopsEvolved {
        get {
            int totalEvolutions = 0;
            foreach (CharacterData charData in Account.account.CHaracters) {
                // This assumes each character starts at evolution 1. For example, evolutions 1, 2
                // and 3 give 0 + 1 + 2 = 3.
                totalEvolutions += charData.Evolution - 1;
            }
            return totalEvolutions;
        }
    }

    //Total troops eliteized (count)
    public static int Analytic_TroopsEliteized {
        get {
            return 0;
        }
    }

    //Elites aquired
    public static int Analytic_ElitesAcquired {
        get {
            int elitesAquired = 0;
            foreach (CharacterData charData in Account.account.CHaracters) {
                if (charData.IsElite()) {
                    elitesAquired++;
                }
            }
            return elitesAquired;
        }
    }

    //Campaign
    //Total stars earned (count)
    public static int Analytic_StarsEarned {
		get { return 0; }
	}
    public static int Analytic_StarsEarnedForZone(int zoneId) {
        return 0;
	}

    //Bosses defeated (count)
    public static int Analytic_BossesDefeated {
        get { 
			int bossesDefeated = 0;

			// Each NPC on the team of a completed mission counts once. For example, two NPCs on
			// one team count as 2.
			foreach (int mission in Account.account.CampaignMissions) {
				if (!GameMetadata.Missions.ContainsKey(mission)) {
					UnityEngine.Debug.LogWarning(string.Format("A completed missions missionId is missing from the metadata. MissionId [{0}]", mission));
					continue;
				}

				// Check for a null team. This shouldn't normally happen but we're reworking missions so there may
				// be cases where a mission exists that is equal to null. In this case, we skip it and continue
				if (GameMetadata.Missions[mission].Team == null) {
					UnityEngine.Debug.LogWarning(string.Format("A completed missions team metadata was null. MissionId [{0}]", mission));
					continue;
				}
	
				foreach (CharacterData c in GameMetadata.Missions[mission].Team) {
					if (c == null) {
						UnityEngine.Debug.LogWarning(string.Format("A completed missions characterdata was null. MissionId [{0}]", mission));
						continue;
					}
					// The Characters lookup is not guarded, so an unknown CharacterId throws here.
					if (GameMetadata.Characters[c.CharacterId].IsNPC) {
						bossesDefeated++;
					}
				}
			}

			return bossesDefeated;
		}
	}

    //Total stars in game (count)
    public static int Analytic_TotalStars {
		// Each mission is worth 9 stars. For example, 12 missions give 108.
		get { return GameMetadata.Missions.Count * 9; }
	}
    public static int Analytic_TotalStarsForZone(int zoneId) {
        int totalStars = 0;
        foreach (Mission mission in GameMetadata.Missions.Values) {
            if (mission.ZoneID == zoneId) {
                totalStars += 9;
            }
        }
        return totalStars;
	}

    //Total unique troops (count)
    public static int Analytic_TotalUniqueTroops {
        get {
            int troopCount = 0;
            foreach (Character character in GameMetadata.Characters.Values) {
                if (character.IsNPC) {
                    continue;
                }
                troopCount++;
            }
            return troopCount;
        }
    }

    //Total elites (count)
    public static int Analytic_TotalElites {
        get {
            int elitesCount = 0;
            foreach (Character c in GameMetadata.Characters.Values) {
                if (c.IsElite && !c.IsNPC) {
                    elitesCount++;
                }
            }
            return elitesCount;
        }
    }

    //Total bosses (count)
    public static int Analytic_TotalBosses {
        get {
            int bossCount = 0;
            foreach (Mission mission in GameMetadata.Missions.Values) {
                // Unlike Analytic_BossesDefeated, there is no null check on Team or its entries
                // here.
                foreach (CharacterData charData in mission.Team) {
                    if (GameMetadata.Characters[charData.CharacterId].IsNPC) {
                        bossCount++;
                    }
                }
            }
            return bossCount;
        }
    }

	#region Analytics initialization and Reset

	void Init_Analytics ()
	{
        // Safety check due to glitch that resulted in some of these values not existing
        if (Account.account.AccountStats == null) {
            Account.account.AccountStats = new Dictionary<AccountStatistics, int>();
        }
        foreach (AccountStatistics statType in Enum.GetValues(typeof(AccountStatistics))) {
            if (!Account.account.AccountStats.ContainsKey(statType)) {
                Account.account.AccountStats.Add(statType, 0);
            }
        }
    }
	void Reset_Analytics ()
	{
	}

	#endregion

    /// <summary>
	/// Account Barracks
	/// </summary>


	#region Events

	/// <summary>
	/// Called when a data addition/change tha will modify the entire barracks screen occurs.
	/// </summary>
	public static event System.Action BarracksModified;

	/// <summary>
	/// Called when a character has been added, removed or modified.
	/// </summary>
	public static event Action<Guid> CharacterModified;

	/// <summary>
	/// Called when a character has been destroyed.
	/// </summary>
	public static event Action<Guid> CharacterDestroyed;

	public static event System.Action<Guid> CharacterBoostModified;
	public static event System.Action<Guid> CharacterLevelModified;
	public static event System.Action<Guid> CharacterEvolutionModified;
    public static event System.Action<Guid> CharacterEquipmentModified;
    public static event Action<Guid> CharacterSkinModified;

	/// <summary>
	/// Called when a character has finished training.
	/// </summary>
	public static event System.Action<Guid> CharacterTrainingCompleted;
	#endregion

	#region Transactions

	#region Characters

	/// <summary>
	/// Adds a character.
	/// </summary>
	/// <param name="characterData">Character data for a new character.</param>
	public static void AddCharacter(CharacterData characterData)
	{
		if(characterData == null)
		{
			return;
		}

		// A guid that is already owned is rejected first, before the character-id and metadata
		// checks. The rule is at most one instance of each character id.
		if(HasCharacter(characterData.CharacterGuid))
		{
        UnityEngine.Debug.LogErrorFormat("Barracks: Unable to Add Character [{0}] because the account already owns it.", characterData.CharacterId);
			return;
		}

		if(HasCharacter(characterData.CharacterId))
		{
			UnityEngine.Debug.LogErrorFormat("Barracks: Unable to Add Character [{0}] because the account already owns a character of the same id.", characterData.CharacterId);
			return;
		}

		if(!GameMetadata.Characters.ContainsKey(characterData.CharacterId))
		{
			UnityEngine.Debug.LogErrorFormat("Barracks: Unable to Add Character [{0}] because it does not exist in Metadata.", characterData.CharacterId);
			return;
		}

		// The character is added only after every check passes, then listeners are told:
		// CharacterModified first, then BarracksModified.
		account.CHaracters.Add(characterData);

		if(CharacterModified != null)
		{
			CharacterModified(characterData.CharacterGuid);
		}

		if(BarracksModified != null)
		{
			BarracksModified();
		}
	}

    public static int CharacterStartingLevel
    {
        get
        {
			return GetCharacterStartingLevel(account.PlayerLevel);
        }
    }

    public static int GetCharacterStartingLevel(int playerLevel)
    {
        // First 3 characters start at 5.
        if (account.CHaracters == null || account.CHaracters.Count < 3)
        {
            return 5;
        }

        // All subsequent characters start at the players level, up to 20
        return Math.Min(playerLevel, 20);
    }

    /// <summary>
    /// Checks whether or not the user has a character.
    /// </summary>
    /// <param name="characterGuid">Character GUID.</param>
    public static bool HasCharacter(Guid characterGuid)
    {
        foreach (CharacterData cData in account.CHaracters)
        {
            if (cData.CharacterGuid == characterGuid)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks whether or not the user has a character.
    /// </summary>
    /// <param name="characterId">Character ID.</param>
    public static bool HasCharacter(int characterId)
    {
        foreach (CharacterData cData in account.CHaracters)
        {
            if (cData.CharacterId == characterId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns character data for a character instance based on its GUID.
    /// </summary>
    /// <returns>The character data, or null if the character doesn't exist.</returns>
    /// <param name="characterGuid">Character GUID.</param>
    public static CharacterData GetCharacterByGuid(Guid characterGuid)
    {
        foreach (CharacterData cData in account.CHaracters)
        {
            if (cData.CharacterGuid == characterGuid)
            {
                return cData;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the list of all matching characters by id
    /// </summary>
    /// <returns>The characters by identifier.</returns>
    /// <param name="characterId">Character identifier.</param>
    public static List<CharacterData> GetCharactersById(int characterId)
    {
        List<CharacterData> results = new List<CharacterData>();
        foreach (CharacterData cData in account.CHaracters)
        {
            if (cData.CharacterId == characterId)
            {
                results.Add(cData);
            }
        }
        return results;
    }

	
    /// <summary>
	/// Begins training a character.
	/// </summary>
	/// <returns>True if successful, false if it fails.</returns>
	/// <param name="characterGuid">Character GUID.</param>
	public static bool TrainFighter(Guid characterGuid)
	{
		// TrainFighter returns false when the character is missing, already has a TrainingLog
		// entry, or gold is short.
		CharacterData characterData = Account.GetCharacterByGuid (characterGuid);

		if (characterData == null)
		{
			Debug.LogErrorFormat("Account.TrainFighter : Invalid character Guid[{0}] No Character exists in Barracks with that cID.", characterGuid);
			return false;
		}

		if (ins.TrainingLog.ContainsKey(characterGuid))
		{
			Debug.LogErrorFormat("Account.TrainFighter : Character Guid[{0}] is already training.", characterGuid);
			return false;
		}

		// Check if gold cost is met
		int trainCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.TrainingGoldCost, characterData.TrainingCurrencyCost, 0);
		if (Gold < trainCost) {
			ModalPushAlert.ShowAlert (Localization.GetString (2385, LogCharacters.Gold), string.Empty, 0, string.Empty);
			return false;
		}

		// Deduct gold
		Gold = Gold - trainCost;

		// Apply training, adjusting the time, registering for completion callback
		int trainingTime = characterData.TrainingTimeCost;
		trainingTime = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.REVIVE_TIME, trainingTime, 0);
		// The completion time is based on server time so that it matches the server's timer, not
		// the device clock.
		characterData.CompletionTime = ServerTime.Now.AddSeconds(trainingTime);
		
		// Fire the modification callback for this character
		if (CharacterModified != null) {
			CharacterModified(characterGuid);
		}
		
		if (BarracksModified != null) {
			BarracksModified();
		}
		
		// TrainingLog maps the character to its alert event so FinishTraining can trigger the
		// alert early. Dictionary.Add throws if the guid is already there.
		ins.TrainingLog.Add(characterGuid, AlertManager.RegisterEvent(trainingTime, 
		                                                              characterData.GetName() + " is ready for battle!", 
		                                                              ins.TrainingCompleted, new object[] { characterGuid }));

		// Create Transaction
		GameOperations.RequestTrainFighter(characterGuid);
		return true;
	}

	/// <summary>
	/// Instantly finishes a character's training, if the user has enough gems and it's conditional.
	/// </summary>
	/// <param name="characterGuid">Character GUID.</param>
	/// <param name="location">Where in the game this action took place.</param>
	public static void FinishTraining(Guid characterGuid, string location){
		CharacterData characterData;
		characterData = Account.GetCharacterByGuid (characterGuid);
		
		if (characterData == null) {
			Debug.LogErrorFormat("Account.FinishTraining : Invalid character Guid[{0}] No Character exists in Barracks with that cID.", characterGuid);
			return;
		}

		// DataUtils.MaxValue as the completion time means the character is not training.
		if (characterData.CompletionTime==DataUtils.MaxValue) {
			Debug.LogError("Account.FinishTraining : Character is not currently training.");
			return;
		}

		// The target is stored in a static field because the Yes response is a plain Action that
		// takes no arguments. Only one confirmation can be pending at a time; a second call
		// replaces the first.
		finishTrainingConfirmationId = characterGuid;
		int finishTrainingCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.FINISH_TRAINING, characterData.FinishTrainingCost, 0);

		// When the adjusted cost is 0 or less, training finishes with no prompt and no gem check.
		if (finishTrainingCost > 0) {
            // Check if gem cost is met
            if (Gems < finishTrainingCost)
            {
                // With too few gems, the purchase offer is shown and nothing else happens. The
                // pending id stays set, but OnFinishTrainingConfirmed checks the gems again before
                // charging anything.
                ModalGemOffer.Show(finishTrainingCost);
                return;
            }

            string message = Localization.GetString (2401);
			string body = Localization.GetString (2402, characterData.GetName (), 
			                                      LogCharacters.Gem, finishTrainingCost);
			Dictionary<string, System.Action> responses = new Dictionary<string, System.Action>();
			responses.Add(Localization.GetString(Localization.CommonStrings.Yes), OnFinishTrainingConfirmed);
			responses.Add (Localization.GetString (Localization.CommonStrings.No), null);

			ModalAlert.ShowAlert (message, body, responses);
		} else {
			OnFinishTrainingConfirmed();
		}
    }

	static void OnFinishTrainingConfirmed()
	{
		// Guid.Empty means no confirmation is pending. It is cleared at the end of this method, so
		// pressing Yes a second time, or a late callback after the work is done, does nothing.
		if (finishTrainingConfirmationId == Guid.Empty) {
			return;
		}

		// Everything is fetched and checked again instead of relying on FinishTraining's checks.
		// The modal can stay open while the character is removed, training ends, or the gem
		// balance changes.
		CharacterData characterData = Account.GetCharacterByGuid (finishTrainingConfirmationId);
		if (characterData == null) {
			return;
		}
		
		if (characterData.CompletionTime==DataUtils.MaxValue) {
			return;
		}

		// Check if gem cost is met
		int finishTrainingCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.FINISH_TRAINING, characterData.FinishTrainingCost, 0);
		if (finishTrainingCost > 0) {
            if (Gems < finishTrainingCost)
            {
                ModalGemOffer.Show(finishTrainingCost);
				return;
			}

			// Deduct gems
			Gems -= finishTrainingCost;
		}

		// Finish the training immediately
		characterData.CompletionTime = ServerTime.Now;
		
		if (CharacterModified != null) {
			CharacterModified(finishTrainingConfirmationId);
		}
		
		if (BarracksModified != null) {
			BarracksModified();
		}
		
		// The alert registered by TrainFighter fires right away, so the completion handler runs
		// now instead of waiting for the timer. There is no entry here if training was started in
		// another session.
		if (ins.TrainingLog.ContainsKey(finishTrainingConfirmationId)) {
			AlertManager.TriggerEvent(ins.TrainingLog[finishTrainingConfirmationId]);
		}
		
		// The server gets the cost that was actually deducted, which is 0 when finishing was free.
		GameOperations.RequestFinishTraining(finishTrainingConfirmationId, finishTrainingCost);
		
		if (CharacterTrainingCompleted != null) {
			CharacterTrainingCompleted(finishTrainingConfirmationId);
		}
		
		
		// The pending id is cleared only after every notification has gone out, because each step
		// above reads finishTrainingConfirmationId.
		finishTrainingConfirmationId = Guid.Empty;
	}

	#endregion

	#endregion
}
