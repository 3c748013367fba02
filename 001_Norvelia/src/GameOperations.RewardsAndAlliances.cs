/*
 * Sends client requests to the server and applies server pushes to local account state for sandbox
 * battles, dialogue, rewards, achievements and alliances. Each outgoing method builds a
 * ClientOperationItem with an op code, an optional payload serialized by OpSerializer and a
 * priority, then hands it to GameOperationsManager.EnqueueClient. Each ServerOp handler
 * deserializes sop.data, updates the static Account state (mostly Account.Alliance) and then
 * raises a matching static event so listeners see the updated state. Most alliance handlers return
 * early while Account.Alliance is null, so incremental updates take effect only after full
 * AllianceData has been stored by the data-received or created handler.
 */
using System;
using System.Linq;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public static partial class GameOperations
{
    #region Client & Server Operations
    /// <summary>
    /// Before sending, drops every equipped item that is null or whose ItemId is absent from
    /// GameMetadata.Items, for both regular and horde characters of every player, then sends the
    /// whole SandboxData as LogBattleResults at High priority. The filtered lists are assigned
    /// back, so the pruning stays in the account's sandbox data after the call.
    /// </summary>
    public static void SaveSandboxData()
    {
        // With no sandbox data or no Players map there is nothing to send, so no operation is
        // queued.
        if (Account.account.SandboxData == null || Account.account.SandboxData.Players == null)
        {
            return;
        }
        foreach (BattleAccountModel accountModel in Account.account.SandboxData.Players.Values)
        {
            foreach (BattleCharacterModel characterModel in accountModel.Team.Characters)
            {
                // Where keeps the original order and ToList builds a new list that replaces the
                // old one. For example, [known item, null, item with an unknown id] becomes [known
                // item].
                characterModel.EquippedITems = characterModel.EquippedITems.Where(e =>
                {
                    return e != null && GameMetadata.Items.ContainsKey(e.ItemId);
                }).ToList();
            }
            // Horde characters get the same filter, so both character lists reach the server
            // pruned the same way.
            foreach (BattleCharacterModel hordeModel in accountModel.Team.HordeCharacters)
            {
                hordeModel.EquippedITems = hordeModel.EquippedITems.Where(e =>
                {
                    return e != null && GameMetadata.Items.ContainsKey(e.ItemId);
                }).ToList();
            }
        }
        // The payload is serialized after the loops, so the server receives the pruned item lists
        // rather than the originals.
        ClientOperationItem clientOperation = new ClientOperationItem()
        {
            op = GameClientOps.LogBattleResults,
            data = OpSerializer<BattleDataModel>.Serialize(Account.account.SandboxData),
            priority = GameOpPriorities.High,
        };
        GameOperationsManager.EnqueueClient(clientOperation);
    }

    /// <summary>
    /// The dialogue id is sent at Normal priority. Sandbox saves use High priority, so they may be
    /// sent first.
    /// </summary>
    public static void RegisterDialogueCompleted(int id)
    {
        // The only payload is the dialogue id as an int.
        ClientOperationItem clientOperation = new ClientOperationItem()
        {
            op = GameClientOps.RegisterDialogueCompleted,
            data = OpSerializer<int>.Serialize(id),
            priority = GameOpPriorities.Normal,
        };
        GameOperationsManager.EnqueueClient(clientOperation);
    }

    /// <summary>
    /// Sends only the op code with no payload, and this method itself takes no reply.
    /// </summary>
    public static void RequestPendingAccountRewards()
    {
        ClientOperationItem clientOperation = new ClientOperationItem()
        {
            op = GameClientOps.RequestPendingAccountRewards,
            priority = GameOpPriorities.Normal,
        };
        GameOperationsManager.EnqueueClient(clientOperation);
    }

    /// <summary>
    /// Sends a single reward id, serialized as a long, to redeem that one reward.
    /// </summary>
    public static void RedeemAccountReward(long rewardID)
    {
        ClientOperationItem clientOperation = new ClientOperationItem()
        {
            op = GameClientOps.RedeemAccountReward,
            priority = GameOpPriorities.Normal,
            data = OpSerializer<long>.Serialize(rewardID),
        };
        GameOperationsManager.EnqueueClient(clientOperation);
    }

    /// <summary>
    /// Unlike RedeemAccountReward, the one long sent here is a maximum reward id rather than the id
    /// of a single reward.
    /// </summary>
    public static void RedeemAllAccountRewards(long maxRewardID)
    {
        ClientOperationItem clientOperation = new ClientOperationItem()
        {
            op = GameClientOps.RedeemAllAccountRewards,
            priority = GameOpPriorities.Normal,
            data = OpSerializer<long>.Serialize(maxRewardID),
        };
        GameOperationsManager.EnqueueClient(clientOperation);
    }

    /// <summary>
    /// Grants 50 gems locally and queues the redeem op, at most once per account state: the flag
    /// check makes repeat calls do nothing. For example, with 100 gems the first call leaves 150
    /// and sets the flag, and a second call returns at once with 150 unchanged.
    /// </summary>
    public static void RedeemFacebookGems()
    {
        if (Account.account.ReceivedFacebookGems)
        {
            return;
        }
        // The gem total is raised before the server has answered, and this method does not wait
        // for that answer.
        Account.Gems += 50;

        // Mark the account as received itself here so it updates the UI faster and isn't 
        // waiting on the server to get back to us saying the above redeem was a success.
        Account.account.ReceivedFacebookGems = true;

        ClientOperationItem clientOperation = new ClientOperationItem()
        {
            op = GameClientOps.RedeemFacebookGems,
            priority = GameOpPriorities.Normal,
        };
        GameOperationsManager.EnqueueClient(clientOperation);
    }
    #endregion

    #region Server Operations
    /// <summary>
    /// Passes the AcheivementID and Progress from the payload to Account.UpdateAchievementProgress;
    /// a payload that deserializes to null is ignored.
    /// </summary>
    public static void AchievementProgressModified(ServerOperationItemModel sop)
    {
        AchievementData achievementChanged = OpSerializer<AchievementData>.Deserialize(sop.data);
        if (achievementChanged != null)
        {
            Account.UpdateAchievementProgress(achievementChanged.AcheivementID, achievementChanged.Progress);
        }
    }

    /// <summary>
    /// Asks for the reward of one achievement, sending its id as an int under the
    /// GetAchievementReward op at Normal priority.
    /// </summary>
    public static void RequestAchievementReward(int achievementId)
    {
        ClientOperationItem clientOperation = new ClientOperationItem()
        {
            op = GameClientOps.GetAchievementReward,
            data = OpSerializer<int>.Serialize(achievementId),
            priority = GameOpPriorities.Normal,
        };
        GameOperationsManager.EnqueueClient(clientOperation);
    }
    #endregion

    #region Alliances
    public static event Action<System.Collections.Generic.List<AllianceListData>> OnAllianceListReceived;
    /// <summary>
    /// Needs no current alliance: the list is handed to listeners as deserialized, without a null
    /// check, and is not stored on Account.
    /// </summary>
    public static void AllianceListReceivedServerOp(ServerOperationItemModel sop)
    {
        System.Collections.Generic.List<AllianceListData> alliances = OpSerializer<System.Collections.Generic.List<AllianceListData>>.Deserialize(sop.data);
        if (OnAllianceListReceived != null)
        {
            OnAllianceListReceived(alliances);
        }
    }

    public static event Action OnAllianceDataReceived;
    /// <summary>
    /// Replaces Account.Alliance with the received data and calls Init before raising the event, so
    /// listeners see an initialized alliance. A null payload leaves the existing alliance untouched
    /// and raises nothing.
    /// </summary>
    public static void AllianceDataReceivedServerOp(ServerOperationItemModel sop)
    {
        AllianceData data = OpSerializer<AllianceData>.Deserialize(sop.data);
        if (data == null)
        {
            return;
        }
        Account.Alliance = data;
        // Init has to follow the assignment and come before the event; the later incremental
        // handlers in this file work on the object stored here.
        Account.Alliance.Init();

        if (OnAllianceDataReceived != null)
        {
            OnAllianceDataReceived();
        }

        // Remote account statuses are requested only after listeners have run, and only when a
        // non-null alliance was stored.
        GameOperations.RequestRemoteAccountStatuses();
    }

    public static event Action OnAllianceCreated;
    /// <summary>
    /// Stores and initializes the new alliance exactly like AllianceDataReceivedServerOp, but
    /// raises OnAllianceCreated and requests no account statuses.
    /// </summary>
    public static void AllianceCreatedServerOp(ServerOperationItemModel sop)
    {
        AllianceData data = OpSerializer<AllianceData>.Deserialize(sop.data);
        if (data == null)
        {
            return;
        }
        Account.Alliance = data;
        Account.Alliance.Init();

        if (OnAllianceCreated != null)
        {
            OnAllianceCreated();
        }
    }

    public static event Action OnAllianceNameAlreadyTaken;
    /// <summary>
    /// Reads no payload; it only forwards the notice to listeners.
    /// </summary>
    public static void AllianceNameAlreadyTakenServerOp(ServerOperationItemModel sop)
    {
        if (OnAllianceNameAlreadyTaken != null)
        {
            OnAllianceNameAlreadyTaken();
        }
    }

    public static event Action OnAllianceGemStorageModified;
    /// <summary>
    /// The server sends the absolute gem total, not a change: if StoredGems is 1000 and the payload
    /// is 1200, it becomes 1200.
    /// </summary>
    public static void AllianceGemStorageModifiedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        Account.Alliance.StoredGems = OpSerializer<int>.Deserialize(sop.data);

        if (OnAllianceGemStorageModified != null)
        {
            OnAllianceGemStorageModified();
        }
    }

    public static event Action OnAllianceGoldStorageModified;
    /// <summary>
    /// Same as the gem handler, for StoredGold: the payload replaces the total rather than adding
    /// to it.
    /// </summary>
    public static void AllianceGoldStorageModifiedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        Account.Alliance.StoredGold = OpSerializer<int>.Deserialize(sop.data);

        if (OnAllianceGoldStorageModified != null)
        {
            OnAllianceGoldStorageModified();
        }
    }

    public static event Action<AllianceBoostData> OnAllianceBoostActivated;
    /// <summary>
    /// Stores the activated boost under its id, shows a localized alert naming it, then raises the
    /// event with the boost data.
    /// </summary>
    public static void AllianceBoostActivatedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        AllianceBoostData data = OpSerializer<AllianceBoostData>.Deserialize(sop.data);
        // ContainsKey followed by either assignment or Add makes this an upsert, so a boost
        // reactivated with the same id replaces the stored entry instead of adding a second one.
        if (Account.Alliance.Boosts.ContainsKey(data.Id))
        {
            Account.Alliance.Boosts[data.Id] = data;
        }
        else
        {
            Account.Alliance.Boosts.Add(data.Id, data);
        }

        // The boost's display name is found through GameMetadata.AllianceBoosts using the same id,
        // localized by NameId, and wrapped by LogColors.WrapTitle before being placed into
        // localized string 3306.
        ModalPushAlert.ShowAlert(Localization.GetString(3306, LogColors.WrapTitle(Localization.GetString(GameMetadata.AllianceBoosts[data.Id].NameId))));

        if (OnAllianceBoostActivated != null)
        {
            OnAllianceBoostActivated(data);
        }
    }

    public static event Action OnAllianceLevelModified;
    /// <summary>
    /// Sets the absolute alliance level from the payload; the alert then reads the value just
    /// stored, so it shows the new level.
    /// </summary>
    public static void AllianceLevelModifiedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        Account.Alliance.Level = OpSerializer<int>.Deserialize(sop.data);

        ModalPushAlert.ShowAlert(Localization.GetString(3307, Account.Alliance.Level));

        if (OnAllianceLevelModified != null)
        {
            OnAllianceLevelModified();
        }
    }

    public static event Action<AllianceMemberTransactionModel> OnAllianceTransactionLogModified;
    /// <summary>
    /// Appends the entry to TransactionLog first, whatever its currency; only Gems and Gold entries
    /// also change a member's running totals.
    /// </summary>
    public static void AllianceTransactionLogModifiedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        AllianceMemberTransactionModel transactionEntry = OpSerializer<AllianceMemberTransactionModel>.Deserialize(sop.data);
        if (transactionEntry == null)
        {
            return;
        }

        Account.Alliance.TransactionLog.Add(transactionEntry);

        // When we contribute update that amount locally to prevent having to request new data
        // from the server.
        if (Account.Alliance.Members.ContainsKey(transactionEntry.AccountId))
        {
            // If the account id is not among Members, the entry is still logged and no totals
            // change. For example, a member with GemContributions 40 and a Gems entry of 10 ends
            // at 50.
            AllianceMemberData member = Account.Alliance.Members[transactionEntry.AccountId];
            if (member != null)
            {
                if (transactionEntry.Currency == CurrencyTypes.Gems)
                {
                    member.GemContributions += transactionEntry.Amount;
                }
                else if (transactionEntry.Currency == CurrencyTypes.Gold)
                {
                    member.GoldContributions += transactionEntry.Amount;
                }
            }
        }

        if (OnAllianceTransactionLogModified != null)
        {
            OnAllianceTransactionLogModified(transactionEntry);
        }
    }

    public static event Action<AllianceMemberData> OnAllianceMemberLoggedIn;
    /// <summary>
    /// The whole member record is replaced with the server copy, so every field of an existing
    /// member, not only the login state, comes from the payload.
    /// </summary>
    public static void AllianceMemberLoggedInServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        AllianceMemberData member = OpSerializer<AllianceMemberData>.Deserialize(sop.data);
        if (member == null)
        {
            return;
        }

        if (Account.Alliance.Members.ContainsKey(member.AccountId))
        {
            Account.Alliance.Members[member.AccountId] = member;
        }
        else
        {
            Account.Alliance.Members.Add(member.AccountId, member);
        }

        if (OnAllianceMemberLoggedIn != null)
        {
            OnAllianceMemberLoggedIn(member);
        }
    }

    public static event Action<AllianceMemberData> OnAllianceMemberLoggedOff;
    /// <summary>
    /// Handles a log-off the same way as a log-in: the payload replaces or adds the member record.
    /// Only the event raised differs.
    /// </summary>
    public static void AllianceMemberLoggedOffServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        AllianceMemberData member = OpSerializer<AllianceMemberData>.Deserialize(sop.data);
        if (member == null)
        {
            return;
        }

        if (Account.Alliance.Members.ContainsKey(member.AccountId))
        {
            Account.Alliance.Members[member.AccountId] = member;
        }
        else
        {
            Account.Alliance.Members.Add(member.AccountId, member);
        }

        if (OnAllianceMemberLoggedOff != null)
        {
            OnAllianceMemberLoggedOff(member);
        }
    }

    public static event Action<AllianceMemberData> OnAllianceMemberAdded;
    /// <summary>
    /// Adds or replaces the member record. Every client except the added player's own shows an
    /// alert with the member's name.
    /// </summary>
    public static void AllianceMemberAddedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        AllianceMemberData member = OpSerializer<AllianceMemberData>.Deserialize(sop.data);
        if (member == null)
        {
            return;
        }

        if (Account.Alliance.Members.ContainsKey(member.AccountId))
        {
            Account.Alliance.Members[member.AccountId] = member;
        }
        else
        {
            Account.Alliance.Members.Add(member.AccountId, member);
        }

        // Anyone other than the person who was just accepted needs to know about this
        if (member.AccountId != Account.AccountID)
        {
            // The name is passed with its NameLanguageId so the alert can render it in the
            // language the name was written in.
            ModalPushAlert.ShowAlert(Localization.GetString(3308), member.Name, member.NameLanguageId);
        }

        if (OnAllianceMemberAdded != null)
        {
            OnAllianceMemberAdded(member);
        }
    }

    public static event Action<AlliancePendingMemberData> OnAllianceMembershipRequested;
    /// <summary>
    /// Records a join request under the requester's account id in PendingMembers; a repeat request
    /// from the same account replaces the earlier entry.
    /// </summary>
    public static void AllianceMembershipRequestedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        AlliancePendingMemberData member = OpSerializer<AlliancePendingMemberData>.Deserialize(sop.data);
        if (member == null)
        {
            return;
        }

        if (Account.Alliance.PendingMembers.ContainsKey(member.AccountId))
        {
            Account.Alliance.PendingMembers[member.AccountId] = member;
        }
        else
        {
            Account.Alliance.PendingMembers.Add(member.AccountId, member);
        }

        if (OnAllianceMembershipRequested != null)
        {
            OnAllianceMembershipRequested(member);
        }
    }

    public static event Action OnAllianceMembershipRequestSent;

    public static event Action OnAllianceMembershipRequestCanceled;

    public static event Action<AllianceMembershipAcceptanceModel> OnAllianceMembershipRequestAccepted;
    /// <summary>
    /// The model is deserialized before the alliance check because both branches need it. Without a
    /// local alliance, only the player's own acceptance is applied: AllianceGuid is stored and the
    /// pending id cleared, but no AllianceData is loaded here. Inside an alliance, the accepted
    /// account is removed from PendingMembers. The event fires in every case except when
    /// Account.account is null.
    /// </summary>
    public static void AllianceMembershipRequestAcceptedServerOp(ServerOperationItemModel sop)
    {
        AllianceMembershipAcceptanceModel model = OpSerializer<AllianceMembershipAcceptanceModel>.Deserialize(sop.data);
        if (Account.Alliance == null)
        {
            // In this case the player doesn't know their membership has been accepted, so their info isn't on
            // our local account let's pull in the saved data we did receive
            if (Account.account == null)
            {
                return;
            }
            if (model.AccountId == Account.AccountID)
            {
                Account.account.AllianceGuid = model.AllianceGuid;
                // Zero is the same value written on rejection and on leaving, clearing the pending
                // request for this account.
                Account.account.PendingAllianceId = 0;

                // The alert has no member name (empty string and language id 0) and takes the
                // alliance name from the model, together with its language id.
                ModalPushAlert.ShowAlert(Localization.GetString(3309), string.Empty, 0, model.AllianceName, model.AllianceNameLanguageId);
            }
        }
        else
        {
            // We're in the alliance, we should remove this pending member
            if (Account.Alliance.PendingMembers.ContainsKey(model.AccountId))
            {
                Account.Alliance.PendingMembers.Remove(model.AccountId);
            }
        }

        if (OnAllianceMembershipRequestAccepted != null)
        {
            OnAllianceMembershipRequestAccepted(model);
        }    
    }

    public static event Action<int> OnAllianceMembershipRequestRejected;
    /// <summary>
    /// The payload is only the rejected account id. Without a local alliance, only the player's own
    /// rejection clears the pending id and shows an alert; inside an alliance, the id is removed
    /// from PendingMembers.
    /// </summary>
    public static void AllianceMembershipRequestRejectedServerOp(ServerOperationItemModel sop)
    {
        int accountId = OpSerializer<int>.Deserialize(sop.data);
        if (Account.Alliance == null)
        {
            // In this case the player doesn't know their membership has been rejected, so their info isn't on
            // our local account let's cleanup some stuff
            if (Account.account == null)
            {
                return;
            }
            if (accountId == Account.AccountID)
            {
                Account.account.PendingAllianceId = 0;

                ModalPushAlert.ShowAlert(Localization.GetString(3310));
            }
        }
        else
        {
            // We're in the alliance, we should remove this pending member
            if (Account.Alliance.PendingMembers.ContainsKey(accountId))
            {
                Account.Alliance.PendingMembers.Remove(accountId);
            }
        }

        if (OnAllianceMembershipRequestRejected != null)
        {
            OnAllianceMembershipRequestRejected(accountId);
        }
    }

    public static event Action<int> OnAllianceMemberLeftAlliance;
    /// <summary>
    /// If the leaving account is the player's own, all local alliance state is cleared; for another
    /// known member, an alert is shown and the member is removed. An unknown id changes nothing,
    /// but the event still fires.
    /// </summary>
    public static void AllianceMemberLeftAllianceServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        int accountId = OpSerializer<int>.Deserialize(sop.data);

        if (accountId == Account.AccountID)
        {
            // Once Alliance is null, the handlers that check it ignore further alliance updates
            // until new AllianceData arrives.
            Account.Alliance = null;
            Account.account.AllianceGuid = Guid.Empty;
            Account.account.PendingAllianceId = 0;

            ModalPushAlert.ShowAlert(Localization.GetString(3311));
        }
        else if (Account.Alliance.Members.ContainsKey(accountId))
        {
            // The leaving member's name is read before Remove runs; reversing the two steps would
            // make the lookup fail.
            ModalPushAlert.ShowAlert(Localization.GetString(3312),
                Account.Alliance.Members[accountId].Name, Account.Alliance.Members[accountId].NameLanguageId);

            Account.Alliance.Members.Remove(accountId);
        }

        if (OnAllianceMemberLeftAlliance != null)
        {
            OnAllianceMemberLeftAlliance(accountId);
        }
    }

    public static event Action<int> OnAllianceMemberPromoted;
    /// <summary>
    /// Only Member to Captain alerts the promoted player alone. Captain to Leader shows an alert
    /// naming the member on every client that receives the op.
    /// </summary>
    public static void AllianceMemberPromotedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        int accountId = OpSerializer<int>.Deserialize(sop.data);
        // Promotion moves up one step: Member to Captain, or Captain to Leader. A Leader stays
        // unchanged. Unknown ids change nothing, but the event still fires.
        if (Account.Alliance.Members.ContainsKey(accountId))
        {
            if (Account.Alliance.Members[accountId].Rank == AllianceRanks.Member)
            {
                Account.Alliance.Members[accountId].Rank = AllianceRanks.Captain;
                if (accountId == Account.AccountID)
                {
                    // The rank was assigned just above, so GetLocalizationKeyForRank gives the key
                    // for the new rank.
                    ModalPushAlert.ShowAlert(Localization.GetString(3313, 
                        Localization.GetString(Account.Alliance.Members[accountId].GetLocalizationKeyForRank())), string.Empty, 0, Account.Alliance.Name, Account.Alliance.NameLanguageId);
                }
            }
            else if (Account.Alliance.Members[accountId].Rank == AllianceRanks.Captain)
            {
                Account.Alliance.Members[accountId].Rank = AllianceRanks.Leader;
                ModalPushAlert.ShowAlert(Localization.GetString(3314),
                    Account.Alliance.Members[accountId].Name, Account.Alliance.Members[accountId].NameLanguageId,
                    Account.Alliance.Name, Account.Alliance.NameLanguageId);
            }
        }

        if (OnAllianceMemberPromoted != null)
        {
            OnAllianceMemberPromoted(accountId);
        }
    }

    public static event Action<int> OnAllianceMemberDemoted;
    /// <summary>
    /// As with promotion, an id not among Members changes nothing and the event still fires; other
    /// players get no alert for a demotion.
    /// </summary>
    public static void AllianceMemberDemotedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        int accountId = OpSerializer<int>.Deserialize(sop.data);
        if (Account.Alliance.Members.ContainsKey(accountId))
        {
            // Demotion moves down one step: Leader to Captain, or Captain to Member. A Member
            // stays unchanged.
            if (Account.Alliance.Members[accountId].Rank == AllianceRanks.Leader)
            {
                Account.Alliance.Members[accountId].Rank = AllianceRanks.Captain;
            }
            else if (Account.Alliance.Members[accountId].Rank == AllianceRanks.Captain)
            {
                Account.Alliance.Members[accountId].Rank = AllianceRanks.Member;
            }
            // The rank is updated before this check, so the player's own alert names the rank they
            // now hold. It still shows when a Member's rank did not change.
            if (accountId == Account.AccountID)
            {
                ModalPushAlert.ShowAlert(Localization.GetString(3315,
                    Localization.GetString(Account.Alliance.Members[accountId].GetLocalizationKeyForRank())), string.Empty, 0, Account.Alliance.Name, Account.Alliance.NameLanguageId);
            }

        }

        if (OnAllianceMemberDemoted != null)
        {
            OnAllianceMemberDemoted(accountId);
        }
    }

    public static event Action OnAllianceAnnouncementReceived;
    /// <summary>
    /// Stores the new message together with its language id, so the two always match, then shows
    /// the alert and raises the event.
    /// </summary>
    public static void AllianceAnnouncementReceivedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        EditAllianceAnnouncementModel model = OpSerializer<EditAllianceAnnouncementModel>.Deserialize(sop.data);
        if (model == null)
        {
            return;
        }
        Account.Alliance.AnnouncementMessage = model.Message;
        Account.Alliance.AnnouncementMessageLanguageId = model.MessageLanguageId;

        // Notify the alliance that a new announcement was made
        ModalPushAlert.ShowAlert(Localization.GetString(3316));

        if (OnAllianceAnnouncementReceived != null)
        {
            OnAllianceAnnouncementReceived();
        }
    }

    public static event Action<ChatMessage> OnAllianceChatLogModified;
    /// <summary>
    /// Each message is appended at the end, so ChatLog keeps the order in which messages arrived.
    /// </summary>
    public static void AllianceChatLogModifiedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        ChatMessage chatMessage = OpSerializer<ChatMessage>.Deserialize(sop.data);
        if (chatMessage == null)
        {
            return;
        }

        Account.Alliance.ChatLog.Add(chatMessage);

        if (OnAllianceChatLogModified != null)
        {
            OnAllianceChatLogModified(chatMessage);
        }
    }

    public static event Action<AllianceLog> OnAllianceActivityLogModified;
    public static void AllianceActivityLogModifiedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        AllianceLog log = OpSerializer<AllianceLog>.Deserialize(sop.data);
        if (log == null)
        {
            return;
        }
        // ActivityLog can be null at this point, so the list is created on the first entry instead
        // of failing on Add.
        if (Account.Alliance.ActivityLog == null)
        {
            Account.Alliance.ActivityLog = new System.Collections.Generic.List<AllianceLog>();
        }

        Account.Alliance.ActivityLog.Add(log);

        if (OnAllianceActivityLogModified != null)
        {
            OnAllianceActivityLogModified(log);
        }

    }

    public static event Action<AllianceLog> OnAllianceRaidLogModified;
    public static void AllianceRaidLogModifiedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        AllianceLog log = OpSerializer<AllianceLog>.Deserialize(sop.data);
        if (log == null)
        {
            return;
        }

        // RaidLog is appended to directly.
        Account.Alliance.RaidLog.Add(log);

        if (OnAllianceRaidLogModified != null)
        {
            OnAllianceRaidLogModified(log);
        }
    }

    public static event Action<LeaderboardDataModel> OnAllianceLeaderboardReceived;
    /// <summary>
    /// Needs no current alliance: the leaderboard is handed to listeners and not stored, and a null
    /// payload raises nothing.
    /// </summary>
    public static void AllianceLeaderboardDataServerOp(ServerOperationItemModel sop)
    {
        LeaderboardDataModel data = OpSerializer<LeaderboardDataModel>.Deserialize(sop.data);
        if (data == null)
        {
            return;
        }

        if (OnAllianceLeaderboardReceived != null)
        {
            OnAllianceLeaderboardReceived(data);
        }
    }

    public static event Action<AllianceAchievementData> OnAllianceAchievementProgressModified;
    /// <summary>
    /// Upserts the achievement by id with the latest progress and shows no alert, unlike the
    /// completion handler.
    /// </summary>
    public static void AllianceAchievementProgressModifiedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        AllianceAchievementData data = OpSerializer<AllianceAchievementData>.Deserialize(sop.data);
        if (data == null)
        {
            return;
        }

        if (Account.Alliance.Achievements.ContainsKey(data.Id))
        {
            Account.Alliance.Achievements[data.Id] = data;
        }
        else
        {
            Account.Alliance.Achievements.Add(data.Id, data);
        }

        if (OnAllianceAchievementProgressModified != null)
        {
            OnAllianceAchievementProgressModified(data);
        }
    }

    public static event Action<AllianceAchievementData> OnAllianceAchievementCompleted;
    /// <summary>
    /// Stores the completed achievement the same way as a progress update, then shows an alert.
    /// </summary>
    public static void AllianceAchievementCompletedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        AllianceAchievementData data = OpSerializer<AllianceAchievementData>.Deserialize(sop.data);
        if (data == null)
        {
            return;
        }

        if (Account.Alliance.Achievements.ContainsKey(data.Id))
        {
            Account.Alliance.Achievements[data.Id] = data;
        }
        else
        {
            Account.Alliance.Achievements.Add(data.Id, data);
        }

        // Notify the alliance that this achievement was completed
        ModalPushAlert.ShowAlert(Localization.GetString(3317, 
            LogColors.WrapTitle(GameMetadata.AllianceAchievements[data.Id].Name)));

        if (OnAllianceAchievementCompleted != null)
        {
            OnAllianceAchievementCompleted(data);
        }
    }

    public static event Action OnAllianceRaidStarted;
    /// <summary>
    /// The payload replaces ActiveRaid completely. The encounter started, results and completed
    /// handlers below do the same and differ only in the event they raise.
    /// </summary>
    public static void AllianceRaidStartedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        Account.Alliance.ActiveRaid = OpSerializer<AllianceRaidData>.Deserialize(sop.data);

        if (OnAllianceRaidStarted != null)
        {
            OnAllianceRaidStarted();
        }
    }

    public static event Action OnAllianceRaidCompleted;
    public static void AllianceRaidCompletedServerOp(ServerOperationItemModel sop)
    {
        // Replaces the entire Account.Alliance with the payload, not just ActiveRaid, and runs
        // even when no alliance is currently stored.
        Account.Alliance = OpSerializer<AllianceData>.Deserialize(sop.data);

        if (OnAllianceRaidCompleted != null)
        {
            OnAllianceRaidCompleted();
        }
    }

    public static event Action OnAllianceRaidEncounterStarted;
    public static void AllianceRaidEncounterStartedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        Account.Alliance.ActiveRaid = OpSerializer<AllianceRaidData>.Deserialize(sop.data);

        if (OnAllianceRaidEncounterStarted != null)
        {
            OnAllianceRaidEncounterStarted();
        }
    }

    public static event Action OnAllianceRaidEncounterResults;
    public static void AllianceRaidEncounterResultsServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        Account.Alliance.ActiveRaid = OpSerializer<AllianceRaidData>.Deserialize(sop.data);

        if (OnAllianceRaidEncounterResults != null)
        {
            OnAllianceRaidEncounterResults();
        }
    }

    public static event Action OnAllianceRaidEncounterCompleted;
    public static void AllianceRaidEncounterCompletedServerOp(ServerOperationItemModel sop)
    {
        if (Account.Alliance == null)
        {
            return;
        }
        Account.Alliance.ActiveRaid = OpSerializer<AllianceRaidData>.Deserialize(sop.data);

        if (OnAllianceRaidEncounterCompleted != null)
        {
            OnAllianceRaidEncounterCompleted();
        }
    }

    public static event Action OnAllianceRewardAvailable;

    public static event Action<AllianceRewardDataModel> OnAllianceRewardReceived;
    #endregion
}
