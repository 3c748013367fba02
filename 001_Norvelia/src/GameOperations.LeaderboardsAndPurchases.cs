/*
 * Builds outgoing client operations and handles incoming server operations for leaderboards,
 * tournaments, daily rewards, chests, purchases, chat and friends. Each request method fills a
 * ClientOperationItem with an op code, an optional serialized payload and a priority, then passes
 * it to GameOperationsManager.EnqueueClient and returns at once without waiting for a reply. Each
 * server-op handler takes a ServerOperationItemModel, deserializes its data, sometimes updates
 * Account state or opens a modal, then raises a static event for listeners. RegisterOpHandler and
 * ClearOpHandler keep ServerOpMappings under _mapLock, where a null entry marks an op code as free
 * to be claimed. Some requests change local Account state before they enqueue, such as the ad
 * reward and the arena quest reward.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Network.Models;
using TorlaNex.Social.Models;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Operations have a uniquely identified Code, that is used by the server application to look up the method which should be invoked based on the client request type.
/// </summary>
public static partial class GameOperations
{
    /// <summary>
    /// Sends only the op code, with no data payload, at High priority; nothing here waits for or
    /// reads a response.
    /// </summary>
    public static void RequestEliteTournamentReward()
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.RequestEliteTournamentReward,
            priority = GameOpPriorities.High
        };

        GameOperationsManager.EnqueueClient(op);
    }

    #region Languages

    /// <summary>
    /// Raised only by SendLanguageDataServerOp, and only when the payload deserializes to a
    /// non-null LanguageData.
    /// </summary>
    public static event Action<LanguageData> OnLanguageDataReceived;
    /// <summary>
    /// Raised by ChatRoomAssignedServerOp after the chat log request has already been queued.
    /// </summary>
    public static event Action OnChatRoomAssigned;

    /// <summary>
    /// Languages Data received from the server
    /// </summary>
    /// <param name="sop"></param>
    public static void SendLanguageDataServerOp(ServerOperationItemModel sop)
    {
        // If the payload deserializes to null, the handler returns silently and no listener is
        // told.
        LanguageData data = OpSerializer<LanguageData>.Deserialize(sop.data);

        if (data == null)
        {
            return;
        }
        // Checking for null first avoids a NullReferenceException when nothing is subscribed; the
        // same pattern is used by every handler below.
        if (OnLanguageDataReceived != null)
        {
            OnLanguageDataReceived(data);
        }
    }

    /// <summary>
    /// The payload is ignored. The chat log is requested before listeners are notified, so the log
    /// request is already queued by the time subscribers react to the room assignment.
    /// </summary>
    public static void ChatRoomAssignedServerOp(ServerOperationItemModel sop)
    {
        RequestChatLog();
        if (OnChatRoomAssigned != null)
        {
            OnChatRoomAssigned();
        }
    }

    /// <summary>
    /// Requests the translations for the specified language
    /// </summary>
    /// <param name="languageId"></param>
    public static void RequestLanguageData(int languageId)
    {
        // The language id is the whole payload, serialized as a single int.
        var op = new ClientOperationItem()
        {
            op = GameClientOps.RequestLanguageData,
            data = OpSerializer<int>.Serialize(languageId),
            priority = GameOpPriorities.High
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Uses the same int payload as RequestLanguageData but a different op code; nothing here asks
    /// for the translations, which only RequestLanguageData does.
    /// </summary>
    public static void SetLanguage(int languageId)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.SetLanguage,
            data = OpSerializer<int>.Serialize(languageId),
            priority = GameOpPriorities.High
        };

        GameOperationsManager.EnqueueClient(op);
    }

    #endregion

    #region Leaderboard

    /// <summary>
    /// Carries the int deserialized from the trophies payload, passed on unchanged.
    /// </summary>
    public static event Action<int> OnTrophiesModified;
	public static event Action<LeaderboardDataModel> OnLeaderboardDataReceived;

	/// <summary>
	/// This is the server-op handler; the event with the lowercase "b", OnLeaderboardDataReceived,
	/// is what listeners subscribe to.
	/// </summary>
	public static void OnLeaderBoardDataReceived(ServerOperationItemModel sop)
	{
		LeaderboardDataModel leaderboardDataModel = OpSerializer<LeaderboardDataModel>.Deserialize(sop.data);

		// A null model is logged and the handler returns without raising the event.
		if (null == leaderboardDataModel)
		{
			Debug.Log ("Leaderboard Data is null");
			return;
		}

		Debug.Log (string.Format ("Leaderboard Type [{0}]", leaderboardDataModel.LeaderboardType));
		// The account and alliance lists may each be null; a count is logged only for a list that
		// is present, and the event is still raised with whatever lists exist.
		if(null != leaderboardDataModel.LeaderboardAccounts)
		{
			Debug.Log (string.Format ("Leaderboard Accounts [{0}]", leaderboardDataModel.LeaderboardAccounts.Count));
		}

		if(null != leaderboardDataModel.LeaderboardAlliances)
		{
			Debug.Log (string.Format ("Leaderboard Alliances [{0}]", leaderboardDataModel.LeaderboardAlliances.Count));
		}


		if(null != OnLeaderboardDataReceived)
		{
			OnLeaderboardDataReceived(leaderboardDataModel);
		}
	}

	/// <summary>
	/// The int payload is deserialized only when a subscriber exists, and is passed on without any
	/// check.
	/// </summary>
	public static void OnTrophiesModifiedReceived(ServerOperationItemModel sop)
    {
        if (OnTrophiesModified != null)
        {
            OnTrophiesModified(OpSerializer<int>.Deserialize(sop.data));
        }
    }

	/// <summary>
	/// The three arena-elite leaderboard types share GetArenaEliteLeaderboardData and all other
	/// types use GetLeaderboardData. The type is serialized in both cases, so the variants stay
	/// distinct; for example, ArenaEliteCharMetric is sent as GetArenaEliteLeaderboardData with
	/// ArenaEliteCharMetric as its payload.
	/// </summary>
	public static void RequestLeaderboardData(LeaderboardTypes type)
	{
	    GameClientOps op;
	    switch (type)
	    {
            case LeaderboardTypes.ArenaElite:
            case LeaderboardTypes.ArenaEliteCharMetric:
            case LeaderboardTypes.ArenaEliteFractionMaxTrophies:
                op = GameClientOps.GetArenaEliteLeaderboardData;
                break;

	        default:
	            op = GameClientOps.GetLeaderboardData;
	            break;
	    }
        
        var clientOp = new ClientOperationItem()
        {
            op = op,
            data = SerializeOp<LeaderboardTypes>(type),
            priority = GameOpPriorities.High
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }

    #endregion

    /// <summary>
    /// Carries no payload; only the op code and priority are sent.
    /// </summary>
    public static void RequestTournamentInfo()
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.GetTournamentInfo,
            priority = GameOpPriorities.High
        };

        GameOperationsManager.EnqueueClient(op);
    }
    /// <summary>
    /// Notifies the server that the local character is to set the specified title as their active title
    /// </summary>
    /// <param name="titleId"></param>
    public static void RequestActivateTitle(int titleId)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.ActivateTitle,
            data = SerializeOp<int>(titleId),
            priority = GameOpPriorities.High
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// The rank is the only payload; SerializeOp infers int from the argument.
    /// </summary>
    public static void ClaimArenaTournamentReward(int rank)
    {
        var opItem = new ClientOperationItem()
        {
            op = GameClientOps.RequestArenaTournamentReward,
            data = SerializeOp(rank),
            priority = GameOpPriorities.High
        };

        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Unlike ClaimArenaTournamentReward, no rank is sent, only the op code.
    /// </summary>
    public static void ClaimArenaTournamentSeasonReward()
    {
        var opItem = new ClientOperationItem()
        {
            op = GameClientOps.RequestArenaTournamentSeasonReward,
            priority = GameOpPriorities.High
        };

        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Raised by DailyRewardOptionsReceivedServerOp after Account.account.DailyRewardOptions has
    /// been replaced.
    /// </summary>
    public static event Action OnDailyRewardOptionsReceived;
    public static void RequestDailyReward(int rewardId)
    {
        // The request goes out only when rewardId is one of the current options; a null list, an
        // empty list or an absent id returns silently. For example, with options {4, 7, 9}, id 7
        // is sent and id 5 is dropped.
        if (Account.account.DailyRewardOptions == null || Account.account.DailyRewardOptions.Count == 0 || !Account.account.DailyRewardOptions.Contains(rewardId))
        {
            return;
        }

        var op = new ClientOperationItem()
        {
            op = GameClientOps.RequestDailyReward,
            data = OpSerializer<int>.Serialize(rewardId),
            priority = GameOpPriorities.Normal
        };
        GameOperationsManager.EnqueueClient(op);
    }

    public static void RequestDailyRewardReroll()
    {
        // A reroll needs a non-null, non-empty options list, but it sends no payload and does not
        // check which option is meant.
        if (Account.account.DailyRewardOptions == null)
        {
            return;
        }
        if (Account.account.DailyRewardOptions.Count == 0)
        {
            return;
        }

        var op = new ClientOperationItem()
        {
            op = GameClientOps.RequestDailyRewardReroll,
            priority = GameOpPriorities.Normal
        };
        GameOperationsManager.EnqueueClient(op);
    }

    public static void RequestDailyQuest()
    {
    }

    public static void RequestArenaQuestReward()
    {
        // At least 3 daily quests must be counted before the reward is requested. The counter is
        // reset to 0 locally before enqueueing, so a call straight after returns early; for
        // example, a counter of 3 sends one request and leaves 0.
        if (Account.account.DailyQuestCounter < 3)
        {
            return;
        }
        Account.account.DailyQuestCounter = 0;
        var op = new ClientOperationItem()
        {
            op = GameClientOps.RequestArenaQuestReward,
            priority = GameOpPriorities.Normal
        };
        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// The only payload is the bool telling whether the chest was locked.
    /// </summary>
    public static void RequestOpenMapChest(bool wasLocked)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.MapChestOpened,
            data = OpSerializer<bool>.Serialize(wasLocked),
            priority = GameOpPriorities.Normal
        };
        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// The mission id is sent as a single int payload.
    /// </summary>
    public static void RequestOpenCampaignChest(int missionId)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.CampaignChestOpened,
            data = OpSerializer<int>.Serialize(missionId),
            priority = GameOpPriorities.Normal
        };
        GameOperationsManager.EnqueueClient(op);
    }

    public static void RequestAdReward()
    {
        // LastAdWatched works here as the next time an ad is allowed: if that time is at or after
        // the current server time, the call is refused with a warning.
        if(Account.account.LastAdWatched >= ServerTime.Now)
        {
            Debug.LogWarning(string.Format("Attempted to watch an ad before it was available."));
            return;
        }

        // The next allowed time moves two hours from its previous value, not from now; for
        // example, a value of 14:00 at a current time of 15:00 becomes 16:00, so calls before
        // 16:00 are refused.
        Account.account.LastAdWatched = Account.account.LastAdWatched.AddHours(2);
        // Three gems are credited locally before the request is even queued.
        Account.Gems += 3;

        var op = new ClientOperationItem()
        {
            op = GameClientOps.RequestAdReward,
            priority = GameOpPriorities.Normal
        };
        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Daily reward state is reset before the payload is checked. The modal closes and the options
    /// are cleared even when the rewards fail to deserialize. A null DailyRewardOptions list is
    /// left as it is.
    /// </summary>
    public static void DailyRewardReceivedServerOp(ServerOperationItemModel sOp)
    {
        Account.account.LastDailyReward = ServerTime.Now;
        if (Account.account.DailyRewardOptions != null)
        {
            Account.account.DailyRewardOptions.Clear();
        }
        DailyRewardModal.Hide();

        // Everything above has already run by this point, so a payload that fails to deserialize
        // still closes the modal and clears the options.
        RewardDataModel rewards = DeserializeOp<RewardDataModel>(sOp.data);
        if(rewards == null)
        {
            return;
        }

        // An EMPTY-type chest carries at most one kind of content. The first positive field wins, in
        // the order battle boost, gems, gold, orbs, item. After the popup is dismissed, the
        // received crates are shown.
        if (rewards.Chest.ChestType == ChestTypes.EMPTY)
        {
            if (rewards.Chest.BattleBoost > 0)
            {
                Account.AddBattleBoost(rewards.Chest.BattleBoost, 1);
                // Chest.BattleBoost is passed where AddBattleBoost takes an id, with quantity 1
                // (the bundle handler passes a dictionary key and a count in the same positions).
                // The crates modal opens only from the popup's dismiss callback.
                ModalLootPopup.ShowBattleBoost(Localization.GetString(3684), rewards.Chest.BattleBoost, () => { ModalReceivedCrates.Show(rewards.Crates); }, Vector3.zero);
            }
            else if (rewards.Chest.Gems > 0)
            {
                // Gems, gold and orbs are added to the Account totals before the popup opens, so
                // the balance is already updated while the popup is showing.
                Account.Gems += rewards.Chest.Gems;
                ModalTextPopup.Show(Localization.GetString(3679), LogCharacters.Gem + rewards.Chest.Gems.ToString(), () => { ModalReceivedCrates.Show(rewards.Crates); }, Vector3.zero);
            }
            else if (rewards.Chest.Gold > 0)
            {
                Account.Gold += rewards.Chest.Gold;
                ModalTextPopup.Show(Localization.GetString(3679), LogCharacters.Gold + rewards.Chest.Gold.ToString(), () => { ModalReceivedCrates.Show(rewards.Crates); }, Vector3.zero);
            }
            else if (rewards.Chest.Orbs > 0)
            {
                Account.Orbs += rewards.Chest.Orbs;
                ModalTextPopup.Show(Localization.GetString(3679), LogCharacters.Orb + rewards.Chest.Orbs.ToString(), () => { ModalReceivedCrates.Show(rewards.Crates); }, Vector3.zero);
            }
            else if(rewards.Chest.Item > 0)
            {
                // The item is only displayed here; this branch adds nothing to any Account store.
                ModalLootPopup.ShowItem(Localization.GetString(3679), rewards.Chest.Item, () => { ModalReceivedCrates.Show(rewards.Crates); }, Vector3.zero);
            }
            else
            {
                // With no positive field in an EMPTY chest, the received crates are shown directly
                // with no popup.
                ModalReceivedCrates.Show(rewards.Crates);
            }
        }
        else
        { 
            // A chest of any other type goes to ModalChest, which gets the crates as its follow-up
            // callback.
            ModalChest.Show(rewards.Chest, true, () => { ModalReceivedCrates.Show(rewards.Crates); });
        }
    }

    /// <summary>
    /// Unlike the daily reward handler, this changes no Account state and always uses ModalChest,
    /// whatever the chest type; a null payload does nothing.
    /// </summary>
    public static void ArenaTournamentRewardReceivedServerOp(ServerOperationItemModel sOp)
    {
        RewardDataModel rewards = DeserializeOp<RewardDataModel>(sOp.data);
        if (rewards == null)
        {
            return;
        }
        
        ModalChest.Show(rewards.Chest, true, () => { ModalReceivedCrates.Show(rewards.Crates); });
    }

    public static void DailyRewardOptionsReceivedServerOp(ServerOperationItemModel sOp)
    {
        // The options list is replaced wholesale, and the event is raised even when it becomes
        // null, which RequestDailyReward and RequestDailyRewardReroll treat as having no options.
        Account.account.DailyRewardOptions = DeserializeOp<List<int>>(sOp.data);
        if (OnDailyRewardOptionsReceived != null)
        {
            OnDailyRewardOptionsReceived();
        }
    }

    public static void TreasureChestReceivedServerop(ServerOperationItemModel sOp)
    {
        // The console and wait screen are hidden before any branching, so they close even when the
        // workshop check below returns early.
        TreasureChest treasure = DeserializeOp<TreasureChest>(sOp.data);
        ModalCommandConsole.HideConsole();
        ModalWaitScreen.Hide();

        // Cache and Loot chests are repackaged as a one-crate bundle, while every other chest type
        // is shown through ModalChest.
        if(treasure.ChestType == ChestTypes.Cache || treasure.ChestType == ChestTypes.Loot)
        {
            //No crate popup is shown while the workshop menu is open
            if (WorkshopMenu.ActiveInstance != null)
            {
                return;
            }

            var crate = new ItemCrateDataModel();

            // This switch covers exactly the two types let through by the if: Cache maps to
            // AllianceCache and Loot maps to SuperSpecial.
            switch(treasure.ChestType)
            {
                case ChestTypes.Cache:
                    crate.Type = ItemCrateTypes.AllianceCache;
                    break;

                case ChestTypes.Loot:
                    crate.Type = ItemCrateTypes.SuperSpecial;
                    break;
            }
            // The chest's Item value is wrapped in a new ItemData, which becomes the crate's
            // single item.
            crate.Item = new ItemData(treasure.Item);

            ModalCrateBundle.Show(new List<ItemCrateDataModel>()
            {
                crate
            });
        }
        else
        {
            ModalChest.Show(treasure, true);
        }
    }


    /// <summary>
    /// Registers the specified operation code and the corresponding method to invoke when an event is raised for that operation.
    /// If the operation code is already mapped to a handler, the existing handler is kept and false is returned.
    /// </summary>
    /// <param name="op"></param>
    /// <param name="handler"></param>
    public static bool RegisterOpHandler(GameServerOps op, ServerOperationHandler handler)
    {
        // A key mapped to null counts as free. For example, ClearOpHandler(x) followed by
        // RegisterOpHandler(x, h) returns true, while registering twice without clearing returns
        // false and keeps the first handler.
        lock (_mapLock)
        {
            if (ServerOpMappings.ContainsKey(op))
            {
                if (ServerOpMappings[op] != null)
                {
                    return false;
                }

                ServerOpMappings[op] = handler;
            }
            else
            {
                ServerOpMappings.Add(op, handler);
            }

            return true;
        }
    }

    /// <summary>
    /// Clears the mapping of the event op code to event handler.
    /// </summary>
    /// <param name="op"></param>
    public static void ClearOpHandler(GameServerOps op)
    {
        // The key is kept and set to null instead of being removed, and a null entry is even added
        // for an op that was never registered, so ContainsKey stays true and RegisterOpHandler
        // takes its overwrite path.
        lock (_mapLock)
        {
            if (ServerOpMappings.ContainsKey(op))
            {
                ServerOpMappings[op] = null;
            }
            else
            {
                ServerOpMappings.Add(op, null);
            }
        }
    }

    #region Purchases

    public static event Action<OrderStatus> OnPurchaseStarted;
    public static event Action<OrderStatus> OnPurchaseVerified;

    public static void OnPurchaseStartedServerOp(ServerOperationItemModel sop)
    {
        // The result is not checked, so listeners may receive null if the payload does not
        // deserialize.
        OrderStatus info = DeserializeOp<OrderStatus>(sop.data);

        if (OnPurchaseStarted != null)
        {
            OnPurchaseStarted(info);
        }
    }

    public static void OnPurchaseVerifiedServerOp(ServerOperationItemModel sop)
    {
        OrderStatus info = DeserializeOp<OrderStatus>(sop.data);

        // Only a non-null order is recorded, but the event below is raised either way, so
        // listeners must handle a null status.
        if (info != null && info.PurchaseOrder != null)
        {
            Account.account.VerifiedPurchaseOrders.Add(info.PurchaseOrder);
        }

        if (OnPurchaseVerified != null)
        {
            OnPurchaseVerified(info);
        }
    }

    /// <summary>
    /// The bundle type is recorded at most once because of the Contains check, yet flags and boosts
    /// are added on every call. BattleBoosts maps boost id to quantity; for example, {5: 3} calls
    /// AddBattleBoost(5, 3). The wait screen is hidden only after the account has been updated.
    /// </summary>
    public static void OnShopBundlePurchasedOp(ServerOperationItemModel sop)
    {

        ShopBundleData bundle = DeserializeOp<ShopBundleData>(sop.data);
        if (bundle == null)
        {
            return;
        }

        if (!Account.account.PurchasedBundles.Contains(bundle.BundleType))
        {
            Account.account.PurchasedBundles.Add(bundle.BundleType);
        }

        foreach (int battleFlagId in bundle.BattleFlags)
        {
            Account.AddBattleFlag(battleFlagId);
        }

        foreach (int battleBoost in bundle.BattleBoosts.Keys)
        {
            Account.AddBattleBoost(battleBoost, bundle.BattleBoosts[battleBoost]);
        }

        ModalWaitScreen.Hide();
        ModalOpenShopBundle.Show(bundle, null);
    }

    /// <summary>
    /// Raises OnPurchaseVerified directly with the given status; unlike OnPurchaseVerifiedServerOp,
    /// it adds nothing to VerifiedPurchaseOrders.
    /// </summary>
    public static void TestSteamPurchaseVerified(OrderStatus orderStatus)
    {
        if(OnPurchaseVerified != null)
        {
            OnPurchaseVerified(orderStatus);
        }
    }

    /// <summary>
    /// The product id is the whole payload, serialized as an int.
    /// </summary>
    public static void RequestStartPurchase(int ProductID)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.BeginPurchase,
            data = OpSerializer<int>.Serialize(ProductID),
            priority = GameOpPriorities.Normal
        };
        GameOperationsManager.EnqueueClient(op);
    }

	/// <summary>
	/// Each platform's verify request serializes its own purchase model under its own op code; the
	/// call shape is otherwise the same.
	/// </summary>
	public static void RequestVerifyFacebookPurchase(FacebookPurchase data)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.VerifyFacebookPurchase,
            data = SerializeOp<FacebookPurchase>(data),
            priority = GameOpPriorities.Normal
        };
        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Sends the same SteamPurchase payload as RequestVerifySteamPurchase, but under the
    /// ProcessSteamPurchase op code.
    /// </summary>
    public static void RequestProcessSteamPurchase(SteamPurchase data)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.ProcessSteamPurchase,
            data = SerializeOp<SteamPurchase>(data),
            priority = GameOpPriorities.Normal
        };
        GameOperationsManager.EnqueueClient(op);
    }

    public static void RequestVerifySteamPurchase(SteamPurchase data)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.VerifySteamPurchase,
            data = SerializeOp<SteamPurchase>(data),
            priority = GameOpPriorities.Normal
        };
        GameOperationsManager.EnqueueClient(op);
    }

    public static void RequestVerifyGoogleIABPurchase(GooglePurchase info)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.VerifyGooglePurchase,
            data = SerializeOp<GooglePurchase>(info),
            priority = GameOpPriorities.Normal
        };
        GameOperationsManager.EnqueueClient(op);
    }

    public static void RequestVerifyAmazonPurchase(AmazonPurchase data)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.VerifyAmazonPurchase,
            data = SerializeOp<AmazonPurchase>(data),
            priority = GameOpPriorities.Normal
        };
        GameOperationsManager.EnqueueClient(op);
    }

    public static void RequestActivateBattleFlag(int battleFlagID)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.ActivateBattleFlag,
            data = SerializeOp<int>(battleFlagID),
            priority = GameOpPriorities.Normal
        };
        GameOperationsManager.EnqueueClient(op);
    }

    public static void RequestPurchaseBattleBoost(int battleBoostId, int quantity)
    {
        // The payload is a two-element array in a fixed order: the boost id first, then the
        // quantity.
        int[] data = new int[2] { battleBoostId, quantity};
        var op = new ClientOperationItem()
        {
            op = GameClientOps.PurchaseBattleBoost,
            data = SerializeOp<int[]>(data),
            priority = GameOpPriorities.Normal
        };
        GameOperationsManager.EnqueueClient(op);
    }

    public static void RequestPurchaseBattleFlag(int battleFlagId)
    {
        int data = battleFlagId;
        var op = new ClientOperationItem()
        {
            op = GameClientOps.PurchaseBattleFlag,
            priority = GameOpPriorities.Normal,
            data = SerializeOp<int>(data)
        };
        GameOperationsManager.EnqueueClient(op);

        // BattleFlags is indexed by the flag id; the cost and currency type come from metadata,
        // not from the caller, and this runs after the request has been queued.
        BattleFlag flag = GameMetadata.BattleFlags[battleFlagId];
        int cost = flag.PurchaseCost;
        if (flag.CurrencyTypeID == CurrencyTypes.Orbs)
        {
            // Orb prices are adjusted only by the FacebookOrbs sale. Other currencies get the BattleFlagGold
            // sale for this flag first, then the general VIP adjustment, which passes id 0.
            cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.FacebookOrbs, cost, flag.BattleFlagID);
        }
        else
        {
            cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.BattleFlagGold, cost, flag.BattleFlagID);
            cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.VIP, cost, 0);
        }
    }
    #endregion

    #region Chat
    public static event Action<List<ChatMessage>> OnChatLogReceived;
    public static event Action<ChatMessage> OnChatMessageReceived;
    public static event Action OnChatMessageSent;
    public static event Action<List<GameMessage>> OnChatInboxReceived;
    public static event Action<GameMessage> OnPrivateMessageReceived;
    public static event Action OnPrivateMessageSent;
    public static event Action<int> OnPrivateMessageMarkedAsRead;
    public static event Action<string> OnPrivateMessageDeleted;

    /// <summary>
    /// Each chat handler deserializes the payload only when a subscriber exists, so with no
    /// listeners the payload is never parsed.
    /// </summary>
    public static void ChatMessageReceivedServerOp(ServerOperationItemModel sOp)
    {
        if (OnChatMessageReceived != null)
        {
            ChatMessage message = DeserializeOp<ChatMessage>(sOp.data);
            OnChatMessageReceived(message);
        }
    }

    public static void ChatLogReceviedServerOp(ServerOperationItemModel sOp)
    {
        if (OnChatLogReceived != null)
        {
            List<ChatMessage> messages = DeserializeOp<List<ChatMessage>>(sOp.data);
            OnChatLogReceived(messages);
        }
    }

    public static void ChatInboxReceivedServerOp(ServerOperationItemModel sOp)
    {
        if (OnChatInboxReceived != null)
        {
            // Unlike the other chat handlers, the inbox handler returns before deserializing when
            // the raw data is null.
            if (null == sOp.data)
            {
                return;
            }

            List<GameMessage> messages = DeserializeOp<List<GameMessage>>(sOp.data);
            OnChatInboxReceived(messages);
        }
    }

    public static void PrivateMessageReceivedServerOp(ServerOperationItemModel sOp)
    {
        if (OnPrivateMessageReceived != null)
        {
            GameMessage message = DeserializeOp<GameMessage>(sOp.data);
            OnPrivateMessageReceived(message);
        }
    }

    /// <summary>
    /// A deleted message is identified by a string payload, while OnPrivateMessageMarkedAsRead
    /// carries an int.
    /// </summary>
    public static void PrivateMessageDeletedServerOp(ServerOperationItemModel sOp)
    {
        if (OnPrivateMessageDeleted != null)
        {
            OnPrivateMessageDeleted(DeserializeOp<string>(sOp.data));
        }
    }
    #endregion 

    #region Friends
    public static event Action<List<Friendship>> OnRequestFriendListReceived;
    public static event Action<Friendship> OnFriendRequestSent;
    public static event Action<int> OnFriendRequestFailed;
    public static event Action<Friendship> OnFriendRequestReceived;
    public static event Action<Friendship> OnFriendRequestAccepted;
    public static event Action<int> OnFriendRequestRejected;
    public static event Action<int> OnFriendRequestCanceled;
    public static event Action<int> OnFriendRemoved;
    /// <summary>
    /// The first argument is the account id and the second is true for online and false for
    /// offline.
    /// </summary>
    public static event Action<int, bool> OnFriendOnlineStatusChanged;
    public static event Action OnReportAbuseSuccess;
    public static event Action<Friendship> OnFriendIgnored;
    public static event Action<FriendStatsInfo> OnFriendStatsUpdated;
    public static event Action<List<DailyGiftItem>> OnDailyGiftsReceived;
    public static event Action<DailyGiftItem> OnDailyGiftNotification;

    /// <summary>
    /// Like the chat handlers, each friend handler deserializes only when a subscriber exists and
    /// passes the result on without checking it.
    /// </summary>
    public static void FriendListServerOp(ServerOperationItemModel sOp)
    {
        if (OnRequestFriendListReceived != null)
        {
            List<Friendship> response = DeserializeOp<List<Friendship>>(sOp.data);
            OnRequestFriendListReceived(response);
        }
    }

    public static void FriendRequestSentServerOp(ServerOperationItemModel sOp)
    {
        if (OnFriendRequestSent != null)
        {
            Friendship friendship = DeserializeOp<Friendship>(sOp.data);
            OnFriendRequestSent(friendship);
        }
    }

    /// <summary>
    /// The failed, rejected, canceled and removed handlers carry only the other account's id as an
    /// int.
    /// </summary>
    public static void FriendRequestFailedServerOp(ServerOperationItemModel sOp)
    {
        if (OnFriendRequestFailed != null)
        {
            int accountId = DeserializeOp<int>(sOp.data);
            OnFriendRequestFailed(accountId);
        }
    }

    public static void FriendRequestReceivedServerOp(ServerOperationItemModel sOp)
    {
        if (OnFriendRequestReceived != null)
        {
            Friendship friendship = DeserializeOp<Friendship>(sOp.data);
            OnFriendRequestReceived(friendship);
        }
    }

    public static void FriendRequestAcceptedServerOp(ServerOperationItemModel sOp)
    {
        if (OnFriendRequestAccepted != null)
        {
            Friendship request = DeserializeOp<Friendship>(sOp.data);
            OnFriendRequestAccepted(request);
        }
    }

    public static void FriendRequestRejectedServerOp(ServerOperationItemModel sOp)
    {
        if (OnFriendRequestRejected != null)
        {
            int accountId = DeserializeOp<int>(sOp.data);
            OnFriendRequestRejected(accountId);
        }
    }

    public static void FriendRequestCanceledServerOp(ServerOperationItemModel sOp)
    {
        if (OnFriendRequestCanceled != null)
        {
            int accountId = DeserializeOp<int>(sOp.data);
            OnFriendRequestCanceled(accountId);
        }
    }

    public static void FriendRemovedServerOp(ServerOperationItemModel sOp)
    {
        if (OnFriendRemoved != null)
        {
            int accountId = DeserializeOp<int>(sOp.data);
            OnFriendRemoved(accountId);
        }
    }

    public static void FriendOnlineServerOp(ServerOperationItemModel sOp)
    {
        if (OnFriendOnlineStatusChanged != null)
        {
            int accountId = DeserializeOp<int>(sOp.data);
            // Status changes are passed on only for ids already in Account.FriendList; for
            // example, an id of 42 that is not in the list raises no event. FriendOfflineServerOp
            // applies the same filter and differs only in passing false.
            if (Account.FriendList.ContainsKey(accountId))
            {
                OnFriendOnlineStatusChanged(accountId, true);
            }
        }
    }

    public static void FriendOfflineServerOp(ServerOperationItemModel sOp)
    {
        if (OnFriendOnlineStatusChanged != null)
        {
            int accountId = DeserializeOp<int>(sOp.data);
            if (Account.FriendList.ContainsKey(accountId))
            {
                OnFriendOnlineStatusChanged(accountId, false);
            }
        }
    }

    public static void FriendIgnoredServerOp(ServerOperationItemModel sOp)
    {
        if (OnFriendIgnored != null)
        {
            Friendship friendship = DeserializeOp<Friendship>(sOp.data);
            OnFriendIgnored(friendship);
        }
    }

    public static void FriendStatsUpdatedServerOp(ServerOperationItemModel sOp)
    {
        if (OnFriendStatsUpdated != null)
        {
            FriendStatsInfo stats = DeserializeOp<FriendStatsInfo>(sOp.data);
            OnFriendStatsUpdated(stats);
        }
    }
    #endregion
}
