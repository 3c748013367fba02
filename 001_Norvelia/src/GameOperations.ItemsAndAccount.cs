/*
 * Builds client requests for the game server and handles the server operations that update the
 * local account. Each Request or Hack method packs its arguments into a ClientOperationItem. That
 * item holds an op code, a priority and usually a serialized payload, and goes to
 * GameOperationsManager.EnqueueClient without waiting for a reply. The ServerOp and Handler
 * methods take a ServerOperationItemModel and deserialize its data. They write into the shared
 * static Account and GameMetadata state, then raise static events so subscribers can react. At
 * startup, GameMetadataLoadHandler moves the game to the AccountDataLoad state, and
 * AccountDataLoadHandler then chooses between Running and LoginScreen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public static partial class GameOperations
{
    #region Server Operations
    /// <summary>
    /// Wraps the character and slot in an UnequipItemRequestModel so the server gets both in one
    /// payload; the slot number is not range-checked here.
    /// </summary>
    public static void RequestUnequipItem(Guid characterGuid, int itemSlot)
    {
        var data = new UnequipItemRequestModel()
        {
            CharacterGuid = characterGuid,
            ItemSlot = itemSlot
        };

        var op = new ClientOperationItem
        {
            op = GameClientOps.UnequipItem,
            data = OpSerializer<UnequipItemRequestModel>.Serialize(data),
            priority = GameOpPriorities.Normal,
        };

        // Only queues the request; no local equipment or inventory state is changed by this
        // method.
        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Request to sell an item instance.
    /// </summary>
    public static void RequestSellItem( Guid itemGuid)
    {
        // The payload is the bare Guid with no wrapper model, unlike the unequip request.
        var op = new ClientOperationItem
        {
            op = GameClientOps.SellItem,
            data = OpSerializer<System.Guid>.Serialize(itemGuid),
            priority = GameOpPriorities.Normal,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Request to sell several item instances.
    /// </summary>
    public static void RequestMassSellItems( List<Guid> itemGuids)
    {
        // The whole list is serialized into a single MassSellItem operation rather than one
        // SellItem per item; an empty list is still enqueued.
        var op = new ClientOperationItem
        {
            op = GameClientOps.MassSellItem,
            data = OpSerializer<List<Guid>>.Serialize(itemGuids),
            priority = GameOpPriorities.Normal,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void RequestUpgradeItem(Guid itemGuid)
    {
        // Same shape as RequestSellItem: the item's Guid alone is the payload.
        var op = new ClientOperationItem
        {
            op = GameClientOps.UpgradeItem,
            data = OpSerializer<System.Guid>.Serialize(itemGuid),
            priority = GameOpPriorities.Normal,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void RequestPurchaseItemCrate(ItemCrateTypes type)
    {
        // The enum is cast to int before serializing, so the server receives the numeric crate
        // value rather than a name.
        var op = new ClientOperationItem
        {
            op = GameClientOps.PurchaseItemCrate,
            data = OpSerializer<int>.Serialize((int) type),
            priority = GameOpPriorities.Normal,
        };

        GameOperationsManager.EnqueueClient(op);
    }

   

    #endregion

    #region Client Modification Hendlers

    /// <summary>
    /// Subscribers receive a currency value sent by the server. CurrencyCountsModifiedServerOp
    /// compares it with the current Account total, so it is handled as a total, not a difference.
    /// </summary>
    public static event Action<int> OnGoldModified;
    public static event Action<int> OnOrbsModified;
    public static event Action<int> OnGemsModified;
    /// <summary>
    /// Only DustModifiedServerOp raises this in this file, because the combined currency payload
    /// carries no dust.
    /// </summary>
    public static event Action<int> OnDustModified;

    /// <summary>
    /// When nothing is subscribed, the payload is not even deserialized, and none of these
    /// single-currency handlers writes to Account.
    /// </summary>
    public static void OrbsModifiedServerOp(ServerOperationItemModel sOp)
    {
        // The null check avoids invoking an event with no subscribers, which would throw a
        // NullReferenceException.
        if (OnOrbsModified != null)
        {
            var val = DeserializeOp<int>(sOp.data);
            OnOrbsModified(val);
        }
    }
    public static void GemsModifiedServerOp(ServerOperationItemModel sOp)
    {
        if (OnGemsModified != null)
        {
            var val = DeserializeOp<int>(sOp.data);
            OnGemsModified(val);
        }
    }

    public static void GoldModifiedServerOp(ServerOperationItemModel sOp)
    {
        if (OnGoldModified != null)
        {
            var val = DeserializeOp<int>(sOp.data);
            OnGoldModified(val);
        }
    }

    public static void DustModifiedServerOp(ServerOperationItemModel sOp)
    {
        if (OnDustModified != null)
        {
            var val = DeserializeOp<int>(sOp.data);
            OnDustModified(val);
        }
    }

    /// <summary>
    /// The payload is an int array read by position: index 0 is orbs, 1 is gold and 2 is gems. For
    /// example, [120, 5000, 30] gives orbs 120, gold 5000 and gems 30, and an array shorter than
    /// three throws. Events fire in the order orbs, gems, gold.
    /// </summary>
    public static void CurrencyCountsModifiedServerOp(ServerOperationItemModel sOp)
    {
        var valarr = DeserializeOp<int[]>(sOp.data);
        var orbs = valarr[0];
        var gold = valarr[1];
        var gems = valarr[2];

        // Fires only when the value differs from the local total. With Account.Orbs at 100 and
        // orbs at 120, subscribers get 120; at 100, nothing fires. Account itself is not updated
        // here.
        if (OnOrbsModified != null && orbs != Account.Orbs)
        {
            OnOrbsModified(orbs);
        }

        if (OnGemsModified != null && gems != Account.Gems)
        {
            OnGemsModified(gems);
        }

        if (OnGoldModified != null && gold != Account.Gold)
        {
            OnGoldModified(gold);
        }
    }
    #endregion

    #region Gold Purchase Operations

		/// <summary>
		/// Sends the amount as a float with High priority, while the item and crate requests above
		/// use Normal.
		/// </summary>
		public static void RequestPurchaseGold(float amount) {
			ClientOperationItem op = new ClientOperationItem{
				op = GameClientOps.PurchaseGold,
				data = SerializeOp<float>(amount),
				priority = GameOpPriorities.High,
			};

			GameOperationsManager.EnqueueClient(op);
		}
    #endregion

    #region Daily Quests

    /// <summary>
    /// Each quest event carries the quest ID, not the quest data, so subscribers look the entry up
    /// in Account.account.DailyQuests.
    /// </summary>
    public static event Action<int> OnDailyQuestProgressModified;
    public static event Action<int> OnDailyQuestCompleted;
    public static event Action<int> OnDailyQuestRewardReceived;
    public static event Action OnDailyQuestsReceived;

    /// <summary>
    /// Upserts one quest by ID. If quest 7 is stored with progress 2 and the server sends progress
    /// 5, the entry is replaced and the log reads "from 2 to 5". A quest not yet in the list is
    /// appended first, so its old progress equals its new one.
    /// </summary>
    public static void DailyQuestProgressModifiedServerOp(ServerOperationItemModel sop)
    {
        var data = OpSerializer<DailyQuestData>.Deserialize(sop.data);

        // Appending before the search means FindIndex below always finds a match and never returns
        // -1.
        if (!Account.account.DailyQuests.Any(i => i.ID == data.ID))
        {
            Account.account.DailyQuests.Add(data);
        }

        var index = Account.account.DailyQuests.FindIndex(i => i.ID == data.ID);
        var oldProgress = Account.account.DailyQuests[index].Progress;
        // The whole stored entry is replaced, so IsActive and any other fields also take the
        // server's values.
        Account.account.DailyQuests[index] = data;

        // This lookup runs after the local list is already changed; if it throws, the update stays
        // but no log or events happen.
        var gameData = GameMetadata.DailyQuests[data.ID];

        Debug.Log(string.Format("Daily Quest Progress Modified [{0}] from [{1}] to [{2}] of [{3}]", 
            Localization.GetString(gameData.TitleId),
            oldProgress,
            data.Progress,
            gameData.TargetValue));

        // Raised on every update, even when the progress value did not change.
        if (OnDailyQuestProgressModified != null)
        {
            OnDailyQuestProgressModified(data.ID);
        }

        // Completion requires both conditions. With a target of 10, progress 10 or 12 on an active
        // quest counts, and an inactive quest never does. Nothing records that completion was
        // already announced, so each later qualifying update fires again.
        if (data.Progress >= gameData.TargetValue && data.IsActive)
        {
            Debug.Log(string.Format("Daily Quest [{0}] Completed!", 
                Localization.GetString(gameData.TitleId)));

            if (OnDailyQuestCompleted != null)
            {
                OnDailyQuestCompleted(data.ID);
            }
        }
    }

    /// <summary>
    /// Replaces the entire list, so any quest not in the payload is dropped from local state.
    /// </summary>
    public static void DailyQuestsReceivedServerOp(ServerOperationItemModel sop)
    {
        Account.account.DailyQuests = OpSerializer<List<DailyQuestData>>.Deserialize(sop.data);

        if (OnDailyQuestsReceived != null)
        {
            OnDailyQuestsReceived();
        }
    }

    /// <summary>
    /// Credits the reward locally from metadata rather than from the payload, which holds only the
    /// quest ID. For example, a quest with RewardCurrencyType Gold and RewardValue 50 raises
    /// Account.Gold by 50.
    /// </summary>
    public static void DailyQuestRewardReceivedServerOp(ServerOperationItemModel sop)
    {
        var id = OpSerializer<int>.Deserialize(sop.data);
        var quest = GameMetadata.DailyQuests[id];

        // A currency type with no case here credits nothing, but the log and the reward event
        // below still run. The currency-modified events are not raised by this credit.
        switch (quest.RewardCurrencyType)
        {
            case CurrencyTypes.Dust:
                Account.Dust += quest.RewardValue;
                break;
            case CurrencyTypes.Gems:
                Account.Gems += quest.RewardValue;
                break;
            case CurrencyTypes.Gold:
                Account.Gold += quest.RewardValue;
                break;
            case CurrencyTypes.Orbs:
                Account.Orbs += quest.RewardValue;
                break;
            case CurrencyTypes.Tokens:
                Account.Tokens += quest.RewardValue;
                break;
        }

        Debug.Log(string.Format("Daily Quest [{0}] Reward Received!",
                Localization.GetString(quest.TitleId)));

        if (OnDailyQuestRewardReceived != null)
        {
            OnDailyQuestRewardReceived(id);
        }
    }

    /// <summary>
    /// The quest ID is the only payload for this and the next two quest requests.
    /// </summary>
    public static void RequestDailyQuestReward(int id)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.RequestDailyQuestReward,
            data = OpSerializer<int>.Serialize(id),
            priority = GameOpPriorities.Normal,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void RequestCycleDailyQuest(int id)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.RequestCycleDailyQuest,
            data = OpSerializer<int>.Serialize(id),
            priority = GameOpPriorities.Normal,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void RequestStartDailyQuest(int id)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.RequestStartDailyQuest,
            data = OpSerializer<int>.Serialize(id),
            priority = GameOpPriorities.Normal,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// No data is set, so the item keeps whatever default its data field has.
    /// </summary>
    public static void RequestUnlockDailyQuestSlot()
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.RequestUnlockDailyQuestSlot,
            priority = GameOpPriorities.Normal,
        };

        GameOperationsManager.EnqueueClient(op);
    }
    #endregion

    #region GameMetadata Operations
    /// <summary>
    /// Two nested try blocks give two failure levels. A failed save of the downloaded metadata is
    /// only logged, while a failed load or state transition moves the game to FatalException.
    /// </summary>
    public static void GameMetadataLoadHandler(ServerOperationItemModel sop)
    {
        try
        {
            try
            {
                // Saving runs before loading, and its failure does not stop the load from using
                // the same bytes.
                GameMetadata.Save(sop.data);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                Debug.LogWarning("Unable to save downloaded game structure, game will proceed with supplied metadata");
            }
            // Any exception from parsing falls to the outer catch, so the AccountDataLoad
            // transition below only happens after a successful load.
            GameMetadata.LoadGameStruct(sop.data);

            Game.TransitionGameState(GameRunningState.AccountDataLoad);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Game.TransitionGameState(GameRunningState.FatalException);
        }
    }
    #endregion

    #region Account Operations

    /// <summary>
    /// Loads the account, then checks in order for a reason to keep it. A null account goes to
    /// LoginScreen. Tutorial progress above zero, any campaign mission, or a registered user each
    /// go to Running, and the first match returns. An account with none of these goes to
    /// LoginScreen.
    /// </summary>
    public static void AccountDataLoadHandler(ServerOperationItemModel sop)
    {
        try
        {
            var accData = OpSerializer<FullAccountData>.Deserialize(sop.data);

            // The null check below looks at Account.account after this call, so it tests what the
            // loader stored rather than accData itself.
            Account.LoadAccountData(accData);

            // No Account
            if (Account.account == null)
            {
                Debug.Log("Login success but AccountData is null. Going to Login Screen.");
                Game.TransitionGameState(GameRunningState.LoginScreen);
                return;
            }

            // Tutorial Progress - if progressed, account is valid
            if (Account.TutorialProgress > 0)
            {
                Game.TransitionGameState(GameRunningState.Running);
                return;
            }

            // Played a Mission - if played, account is valid
            if (Account.account.CampaignMissions != null && Account.account.CampaignMissions.Count > 0)
            {
                Game.TransitionGameState(GameRunningState.Running);
                return;
            }

            // Registered - if registered, account is valid
            if (AuthManager.IsRegistered)
            {
                Game.TransitionGameState(GameRunningState.Running);
                return;
            }

            // Invalid Account - Has nothing, not started tutorial, not started campaign, and was never registered.
            Debug.Log("Account has no tutorial progress and has never completed a mission. Going to Login Screen.");
            Game.TransitionGameState(GameRunningState.LoginScreen);
        }
        catch (Exception e)
        {
            // Failures here are reported through SystemLogger rather than Debug.LogException, but
            // still end in FatalException.
            TorlaNex.AppUtilities.SystemLogger.LogException(e);
            Game.TransitionGameState(GameRunningState.FatalException);
        }
    }

    public static void RequestGameDataLoad()
    {
        // Carries no payload; the request is identified by its op code alone.
        var requestOp = new ClientOperationItem()
        {
            op = GameClientOps.LoadGameMetadata,
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(requestOp);
    }

    public static void RequestAccountDataLoad()
    {
        // Like the metadata request, this sends only an op code at High priority.
        var requestOp = new ClientOperationItem()
        {
            op = GameClientOps.ReloadAccountData,
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(requestOp);
    }
    #endregion

    #region Hack Server Operations

    /// <summary>
    /// Logs all alliances as one multi-line message. A null list logs nothing, and an empty list
    /// logs only the "Alliances:" header.
    /// </summary>
    public static void HackAllianceListReceivedServerOp(ServerOperationItemModel sop)
    {
        var alliances = OpSerializer<List<AllianceListData>>.Deserialize(sop.data);
        if (alliances == null)
        {
            return;
        }

        var sb = new StringBuilder();
        sb.Append("Alliances:\n");
        foreach (var alliance in alliances)
        {
            // Each line reads like "<12> Name: Members 8 / N", where N is the same
            // AllianceData.MaxMembers for every line.
            sb.Append(string.Format("<{0}> {1}: Members {2} / {3}\n", alliance.AllianceId, alliance.Name, alliance.MemberCount, AllianceData.MaxMembers));
        }

        Debug.Log(sb.ToString());
    }

    /// <summary>
    /// The debug currency requests below all send a single int at High priority and change no local
    /// totals themselves.
    /// </summary>
    public static void HackAddOrbs(int val)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackAddOrbs,
            priority = GameOpPriorities.High,
            data = SerializeOp<int>(val),
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackAddGems(int val)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackAddGems,
            priority = GameOpPriorities.High,
            data = SerializeOp<int>(val),
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackAddGold(int val)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackAddGold,
            priority = GameOpPriorities.High,
            data = SerializeOp<int>(val),
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackAddDust(int val)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackAddDust,
            priority = GameOpPriorities.High,
            data = SerializeOp<int>(val),
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackAddCharacter(int id, int evo, int level)
    {
        // Positions matter: the array is id, evo, level, so HackAddCharacter(5, 2, 30) sends [5,
        // 2, 30].
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackAddCharacter,
            priority = GameOpPriorities.High,
            data = SerializeOp<int[]>(new int[] { id, evo, level }),
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackAddAllCharacters()
    {
        // The bulk variants send no payload, while the single variants send one ID.
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackAddAllCharacters,
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackAddItem(int id)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackAddItem,
            priority = GameOpPriorities.High,
            data = SerializeOp<int>(id),
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackAddAllItems()
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackAddAllItems,
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackAddBattleBoost(int id)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackAddBattleBoost,
            priority = GameOpPriorities.High,
            data = SerializeOp<int>(id),
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackAddAllBattleBoosts()
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackAddAllBattleBoosts,
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackAddBattleFlag(int id)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackAddBattleFlag,
            priority = GameOpPriorities.High,
            data = SerializeOp<int>(id),
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackAddAllBattleFlags()
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackAddAllBattleFlags,
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }


    /// <summary>
    /// Sends the trophy value itself at High priority, not an amount to add.
    /// </summary>
    public static void HackSetTrophies(int val)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackSetTrophies,
            priority = GameOpPriorities.High,
            data = SerializeOp<int>(val),
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Reuses the normal StartMission op code and marks the request with BattleTypes.Hack. ToList
    /// copies the team into a new list and throws ArgumentNullException if team is null.
    /// </summary>
    public static void HackStartMission(int missionID, int difficulty, List<Guid> team)
    {
        var m = new StartBattleRequestModel()
        {
            BattleType = BattleTypes.Hack,
            MissionID = missionID,
            Difficulty = difficulty,
            Team = team.ToList(),
        };
        var op = new ClientOperationItem
        {
            op = GameClientOps.StartMission,
            data = OpSerializer<StartBattleRequestModel>.Serialize(m),
            priority = GameOpPriorities.High,
        };
        GameOperationsManager.EnqueueClient(op);
    }


    public static void HackSendTreasureChest(ChestTypes chestType = ChestTypes.NORMAL, int chestLvl = 1)
    {
        // Payload order is chest type then level, so the defaults send [(int)ChestTypes.NORMAL,
        // 1].
        int[] c = { (int)chestType, chestLvl };
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackSendTreasureChest,
            priority = GameOpPriorities.High,
            data = OpSerializer<int[]>.Serialize(c),
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackSendCharacterCrate(CharacterCrateTypes type = CharacterCrateTypes.Standard)
    {
        // The crate type is cast to int, and Standard is used when no argument is given.
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackSendCharacterCrate,
            priority = GameOpPriorities.High,
            data = OpSerializer<int>.Serialize((int)type),
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackSendItemCrate(ItemCrateTypes type = ItemCrateTypes.Standard)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackSendItemCrate,
            priority = GameOpPriorities.High,
            data = OpSerializer<int>.Serialize((int)type),
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackResetAcountData()
    {
        // Sets an explicit empty byte array as the payload rather than leaving data unset.
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackResetAccount,
            priority = GameOpPriorities.High,
            data = new byte[] { },
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackEndAllBattles()
    {
        // Sends no payload; HackEndBattle below sends the Guid of one battle instead.
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackEndAllBattles,
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackEndBattle(Guid battleGuid)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackEndBattle,
            data = OpSerializer<Guid>.Serialize(battleGuid),
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackResetDailyReward()
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackResetDailyReward,
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackAddTokens(int val)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackAddTokens,
            priority = GameOpPriorities.High,
            data = SerializeOp<int>(val),
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackResetDraft()
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackResetDraft,
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    #endregion

    /// <summary>
    /// Uses the HackDebugTime op code although it sits outside the Hack region.
    /// </summary>
    public static void RequestDebugTime()
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackDebugTime,
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// The error model is serialized whole and sent with High priority.
    /// </summary>
    public static void LogClientError(TorlaNex.Authentication.Client.Models.ClientErrorLogModel data)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.LogClientError,
            data = OpSerializer<TorlaNex.Authentication.Client.Models.ClientErrorLogModel>.Serialize(data),
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// The alliance name string is the whole payload; the join-by-name request uses the same shape.
    /// </summary>
    public static void HackCreateAlliance(string allianceName)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackCreateAlliance,
            data = OpSerializer<string>.Serialize(allianceName),
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackJoinAllianceByName(string allianceName)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackJoinAllianceByName,
            data = OpSerializer<string>.Serialize(allianceName),
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// The alliance ID travels as a plain int, as in HackDisbandAllianceById.
    /// </summary>
    public static void HackJoinAllianceById(int allianceId)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackJoinAllianceById,
            data = OpSerializer<int>.Serialize(allianceId),
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackCompleteActiveRaidEncounter()
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackCompleteActiveRaidEncounter,
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Local alliance state is cleared before the request is queued, so the client shows no
    /// alliance at once whatever the server later does.
    /// </summary>
    public static void HackLeaveAlliance()
    {
        Account.Alliance = null;
        Account.account.AllianceGuid = Guid.Empty;
        Account.account.PendingAllianceId = 0;

        var op = new ClientOperationItem
        {
            op = GameClientOps.HackLeaveAlliance,
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackDisbandAllianceById(int allianceId)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackDisbandAllianceById,
            data = OpSerializer<int>.Serialize(allianceId),
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackDisbandAllAlliances()
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackDisbandAllAlliances,
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// The filter string is sent as given; the result arrives through
    /// HackAllianceListReceivedServerOp.
    /// </summary>
    public static void HackListAlliances(string filter)
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackListAlliances,
            data = OpSerializer<string>.Serialize(filter),
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackEndAllianceRaid()
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackEndAllianceRaid,
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void HackFinishCampaign()
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.HackCompleteCampaign,
            priority = GameOpPriorities.High,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Replaces the stored tournament data wholesale before notifying subscribers, so handlers see
    /// the new data.
    /// </summary>
    public static void EliteTournamentEnteredServerOp(ServerOperationItemModel sop)
    {
        var eliteTournamentData = OpSerializer<EliteTournamentData>.Deserialize(sop.data);
        Account.account.EliteTournamentData = eliteTournamentData;
        
        if (OnEliteTournamentEnteredEvent != null)
        {
            OnEliteTournamentEnteredEvent();
        }
    }

    /// <summary>
    /// Writes into the existing EliteTournamentData, so that object must already be set, for
    /// example by EliteTournamentEnteredServerOp. If it is null, this throws.
    /// </summary>
    public static void CharacterDraftOptionsReceivedServerOp(ServerOperationItemModel sop)
    {
        var characterDraftOptions = OpSerializer<List<int>>.Deserialize(sop.data);
        Account.account.EliteTournamentData.CharacterOptions = characterDraftOptions;
    }

    /// <summary>
    /// The payload is ignored, and rewards are computed locally from the current victory count. The
    /// crate counts are added to the account, then the completion modal opens with
    /// DraftBattleMenu.OnRewardReceived as its callback.
    /// </summary>
    public static void EliteTournamentRewardReceivedServerOp(ServerOperationItemModel sop)
    {
        var crateData = EliteTournament.GetDraftRankRewards(Account.CurrentDraftVictories);

        Account.account.StandardCharacterCrates += crateData.StandardCharacterCrates;
        Account.account.PremiumCharacterCrates += crateData.PremiumCharacterCrates;
        Account.account.StandardItemCrates += crateData.StandardItemCrates;
        Account.account.PremiumItemCrates += crateData.PremiumItemCrates;

        ModalDraftCompleted.Show(DraftBattleMenu.OnRewardReceived);
        // Logs the victory count as a string label for the draft completion analytics event.
        Analytics.LogEvent("Draft", "Completed", Account.CurrentDraftVictories.ToString());
    }

    public static void RequestEnterEliteTournament()
    {
        var op = new ClientOperationItem
        {
            op = GameClientOps.RequestEnterEliteTournament,
            priority = GameOpPriorities.Normal,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// The chosen character ID is the only payload.
    /// </summary>
    public static void RequestSubmitDraftCharacterSelection(int characterId)
    {
        var op = new ClientOperationItem
        {
            op =GameClientOps.RequestSubmitDraftCharacterSelection,
            priority = GameOpPriorities.Normal,
            data = SerializeOp<int>(characterId),
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void RequestSubmitDraftItemSelection(int characterId, int itemId)
    {
        // Positions matter: the array is [characterId, itemId].
        var op = new ClientOperationItem
        {
            op = GameClientOps.RequestSubmitDraftItemSelection,
            priority = GameOpPriorities.Normal,
            data = SerializeOp<int[]>(new[] {  characterId, itemId }),
        };

        GameOperationsManager.EnqueueClient(op);
    }

    public static void RequestSubmitDraftCompleted()
    {
        // Sends only the op code, with no payload, to mark the draft as finished.
        var op = new ClientOperationItem
        {
            op = GameClientOps.RequestSubmitDraftCompleted,
            priority = GameOpPriorities.Normal,
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Bundles the boost ID and team character IDs into one request model and queues it with High
    /// priority, unlike the other draft requests.
    /// </summary>
    public static void RequestQueueForEliteTournamentBattle(int seletedBattleBoost, List<int> selectedCharacters)
    {
        var request = new StartDraftBattleRequestModel()
        {
            BattleBoostID = seletedBattleBoost,
            Team = selectedCharacters
        };

        var op = new ClientOperationItem
        {
            op = GameClientOps.RequestQueueForEliteTournamentBattle,
            priority = GameOpPriorities.High,
            data = OpSerializer<StartDraftBattleRequestModel>.Serialize(request),
        };

        GameOperationsManager.EnqueueClient(op);
    }
}
