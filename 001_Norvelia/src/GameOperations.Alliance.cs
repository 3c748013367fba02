/*
 * Handles the server's alliance reward notices and builds every alliance request the client sends.
 * Account.Alliance.UnclaimedRewards maps each account id to a list that works as a queue of
 * pending rewards. AllianceRewardAvailableServerOp appends a blank entry to the current account's
 * list, and AllianceRewardReceivedServerOp removes the oldest entry after passing the real reward
 * to listeners. Each client request serializes its optional payload into a ClientOperationItem and
 * hands it to GameOperationsManager.EnqueueClient. The membership, cancel and leave requests
 * change local Account state before they are queued, so the UI updates without waiting for a
 * server reply.
 */
using System;
using TorlaNex.AppUtilities;
using TorlaNex.MightAndMayhem.Client.Auth;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

//This is a partial class, so add your GameOpration Client requests here //
//or make a new partial class if you have a lot of server requests to make //
public static partial class GameOperations
{
    #region SERVER OPERATIONS

    //==Server Operations==//
    //These methods handle ServerOps from the server
    public static void AllianceRewardAvailableServerOp(ServerOperationItemModel sop)
    {
        // With no alliance loaded, the notice is dropped and OnAllianceRewardAvailable is not
        // raised.
        if (Account.Alliance == null) return;
        // The dictionary is created on first use.
        if (Account.Alliance.UnclaimedRewards == null)
            Account.Alliance.UnclaimedRewards = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<AllianceRewardDataModel>>();

        // This covers both a missing key and a key whose value is null, so the Add below always
        // has a list to append to.
        if (!Account.Alliance.UnclaimedRewards.ContainsKey(Account.AccountID))
            Account.Alliance.UnclaimedRewards.Add(Account.AccountID, new System.Collections.Generic.List<AllianceRewardDataModel>());
        else if (Account.Alliance.UnclaimedRewards[Account.AccountID] == null)
            Account.Alliance.UnclaimedRewards[Account.AccountID] = new System.Collections.Generic.List<AllianceRewardDataModel>();

        // The sop payload is never read. The entry is an empty AllianceRewardDataModel that only
        // counts one pending reward; the real contents arrive later in
        // AllianceRewardReceivedServerOp. For example, two availability notices followed by one
        // received reward leave one entry.
        Account.Alliance.UnclaimedRewards[Account.AccountID].Add(new AllianceRewardDataModel());

        // Listeners run after the entry is added, so they see the new count.
        if (OnAllianceRewardAvailable != null)
            OnAllianceRewardAvailable.Invoke();
    }
    public static void AllianceRewardReceivedServerOp(ServerOperationItemModel sop)
    {
        // Without an alliance, the reward is ignored before it is deserialized, and no event
        // fires.
        if (Account.Alliance == null) return;

        var alliance_reward = OpSerializer<AllianceRewardDataModel>.Deserialize(sop.data);

        // Crate counts are folded into the chest. Standard character crates are added to
        // CharacterCrates and standard item crates to ItemCrates. For example, Chest.ItemCrates 1
        // plus Crates.StandardItemCrates 2 gives 3. Chest is dereferenced without a check, so it
        // must be set whenever Crates is.
        if(alliance_reward.Crates != null)
        {
            alliance_reward.Chest.CharacterCrates += alliance_reward.Crates.StandardCharacterCrates;
            alliance_reward.Chest.PremiumCharacterCrates += alliance_reward.Crates.PremiumCharacterCrates;
            alliance_reward.Chest.ItemCrates += alliance_reward.Crates.StandardItemCrates;
            alliance_reward.Chest.PremiumItemCrates += alliance_reward.Crates.PremiumItemCrates;

            // Clearing Crates leaves the totals only in Chest, so listeners cannot count the same
            // crates twice.
            alliance_reward.Crates = null;

            // An EMPTY chest that received crates is relabelled AllianceRewardCrate; any other
            // chest type is kept.
            if (alliance_reward.Chest.ChestType == ChestTypes.EMPTY)
                alliance_reward.Chest.ChestType = ChestTypes.AllianceRewardCrate;
        }

        // Listeners get the merged reward before the oldest pending entry is removed, so they
        // still see the old count.
        if (OnAllianceRewardReceived != null)
            OnAllianceRewardReceived.Invoke(alliance_reward);

        //remove at 0
        if (Account.Alliance.UnclaimedRewards != null && Account.Alliance.UnclaimedRewards.ContainsKey(Account.AccountID) && Account.Alliance.UnclaimedRewards[Account.AccountID] != null && Account.Alliance.UnclaimedRewards[Account.AccountID].Count > 0)
            Account.Alliance.UnclaimedRewards[Account.AccountID].RemoveAt(0);
    }

    #endregion

    #region CLIENT OPERATIONS

    //==Client Operations==//
    //Theses methods handle ClientOps from the client
    public static void RequestAllianceList(string filter)
    {
        // The filter string is the whole payload.
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestAllianceList,
            data = OpSerializer<string>.Serialize(filter),
            priority = GameOpPriorities.Normal
        };

        // The request is only queued here; any reply arrives later as a server op.
        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestAllianceLeaderboard(LeaderboardTypes type)
    {
        // The leaderboard type enum is serialized as the payload.
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestAllianceLeaderboard,
            data = OpSerializer<LeaderboardTypes>.Serialize(type),
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestAllianceData()
    {
        // This request has no data, only the op code.
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestAllianceData,
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }

    public static void RequestCreateAlliance(NewAllianceModel model)
    {
        // The whole NewAllianceModel is serialized; the local alliance state is not touched.
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestCreateAlliance,
            data = OpSerializer<NewAllianceModel>.Serialize(model),
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestAllianceMembership(AllianceMembershipRequestModel model)
    {
        // The pending alliance id is stored locally before the request is queued, and nothing here
        // clears it if the server refuses.
        Account.account.PendingAllianceId = model.AllianceId;

        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestAllianceMembership,
            data = OpSerializer<AllianceMembershipRequestModel>.Serialize(model),
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);

        // This event means the request was queued, not that the server accepted it.
        if (OnAllianceMembershipRequestSent != null)
            OnAllianceMembershipRequestSent.Invoke();
    }
    public static void RequestCancelAllianceMembershipRequest()
    {
        // 0 is the value this file uses for no pending request.
        Account.account.PendingAllianceId = 0;

        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestCancelAllianceMembershipRequest,
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);

        if (OnAllianceMembershipRequestCanceled != null)
            OnAllianceMembershipRequestCanceled.Invoke();
    }
    public static void RequestAcceptAllianceMembershipRequest(int accountId)
    {
        // The payload is the account id of the applicant being accepted.
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestAcceptAllianceMembershipRequest,
            data = OpSerializer<int>.Serialize(accountId),
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestRejectAllianceMembershipRequest(int accountId)
    {
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestRejectAllianceMembershipRequest,
            data = OpSerializer<int>.Serialize(accountId),
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestLeaveAlliance()
    {
        // Local alliance membership is cleared first: Alliance becomes null, AllianceGuid becomes
        // Guid.Empty and the pending id becomes 0. After this, AllianceRewardAvailableServerOp and
        // AllianceRewardReceivedServerOp drop their notices.
        Account.Alliance = null;
		Account.account.AllianceGuid = Guid.Empty;
        Account.account.PendingAllianceId = 0;
        
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestLeaveAlliance,
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);

        // The main menu is shown right after queuing, without waiting for a reply.
        MainMenu.Show();
    }
    public static void RequestPromoteAllianceMember(int memberId)
    {
        // The payload is the member's id. Promote, demote and kick differ only in their op code.
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestPromoteAllianceMember,
            data = OpSerializer<int>.Serialize(memberId),
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestDemoteAllianceMember(int memberId)
    {
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestDemoteAllianceMember,
            data = OpSerializer<int>.Serialize(memberId),
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestKickAllianceMember(int memberId)
    {
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestKickAllianceMember,
            data = OpSerializer<int>.Serialize(memberId),
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void SubmitAllianceChatMessage(string message)
    {
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.SubmitAllianceChatMessage,
            data = OpSerializer<string>.Serialize(message),
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void EditAllianceAnnouncement(string message)
    {
        // The announcement carries the client's current language id along with its text.
        EditAllianceAnnouncementModel model = new EditAllianceAnnouncementModel();
        model.Message = message;
        model.MessageLanguageId = Localization.CurrentLanguage;

        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.EditAllianceAnnouncement,
            data = OpSerializer<EditAllianceAnnouncementModel>.Serialize(model),
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestAllianceGemDeposit(int amount)
    {
        // The amount is sent unchecked; any limits on it are outside this method.
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestAllianceGemDeposit,
            data = OpSerializer<int>.Serialize(amount),
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestAllianceGoldDeposit(int amount)
    {
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestAllianceGoldDeposit,
            data = OpSerializer<int>.Serialize(amount),
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestPurchaseAllianceBoost(int boostId)
    {
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestPurchaseAllianceBoost,
            data = OpSerializer<int>.Serialize(boostId),
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestPurchaseAllianceUpgrade()
    {
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestPurchaseAllianceUpgrade,
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestBeginAllianceRaid(int raidId, int difficulty)
    {
        // Raid id and difficulty are packed into a two-element array in that order, [raidId,
        // difficulty].
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestBeginAllianceRaid,
            data = OpSerializer<int[]>.Serialize(new int[] { raidId, difficulty }),
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestBeginAllianceRaidEncounter(int encounterId)
    {
        // This method queues the op RequestBeginNextAllianceRaidEncounter, with the encounter id
        // as payload.
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestBeginNextAllianceRaidEncounter,
            data = OpSerializer<int>.Serialize(encounterId),
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestStartAllianceRaidEncounterBattle(System.Collections.Generic.List<Guid> characters, int BattleBoostID = -1, TeamRoles role = TeamRoles.Attacker)
    {
        // A BattleBoostID of -1 is the default when no boost is passed, and the role defaults to
        // Attacker.
        var request = new StartBattleRequestModel()
        {
            BattleBoostID = BattleBoostID,
            Team = characters,
            Role = role
        };

        // Battle start and resume use Immediate rather than Normal, unlike the other alliance
        // requests.
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestStartAllianceRaidEncounterBattle,
            priority = GameOpPriorities.Immediate,
            data = OpSerializer<StartBattleRequestModel>.Serialize(request)
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestResumeAllianceRaidEncounterBattle()
    {
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestResumeAllianceRaidEncounterBattle,
            priority = GameOpPriorities.Immediate
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }

    public static void RequestAllianceReward()
    {
        // This asks the server for a reward and sends no payload.
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RequestAllianceReward,
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void ClaimAllianceReward()
    {
        // Claiming sends only the NotifyAllianceRewardClaimed op code. The local UnclaimedRewards
        // list is not changed here; an entry is removed only when AllianceRewardReceivedServerOp
        // runs.
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.NotifyAllianceRewardClaimed,
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }

    #endregion

}
