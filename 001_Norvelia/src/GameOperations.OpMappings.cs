/*
 * Builds the table that routes each server op code to its client handler, and defines the item and
 * result types that carry ops between the game and the network layer. The static constructor first
 * resets the request flags, version expectations, a lock object and a cost. It then fills
 * ServerOpMappings, which GameOperationsManager.FlushServer reads for every dequeued
 * ServerOperationItem. ServerOperationItem and ClientOperationItem wrap the network models as
 * IGameOperationItem, so both kinds can pass through GameOperationsQueue. ClientOperationItem also
 * holds a completion delegate, and GameOperationCompletedEventArgs bundles a byte result, an
 * error, a cancel flag and a user token.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Network.Models;
using TorlaNex.AppUtilities;

// Handlers for message types

public static partial class GameOperations {
    /// <summary>
    /// Runs once, before the first use of any static member of GameOperations, so the table exists
    /// before FlushServer's first lookup. The collection initializer calls Add for each entry, so a
    /// repeated key would throw inside this constructor and make the whole type unusable. An entry
    /// whose value is null marks a known code with no handler; FlushServer logs a warning for it. A
    /// code missing from the table is skipped with no log. Several codes share a handler:
    /// BattleResultsReceived and BattleResultsDelivered both go to BattleResultsServerOp, and
    /// CurrencyCountsModified and AccountCurrenciesModified both go to
    /// CurrencyCountsModifiedServerOp.
    /// </summary>
    static GameOperations() {
        // Both flags start false, so the announcement and the mailbox count as not yet requested
        // when the type is first used.
        SystemAnnouncementRequested = false;
        SystemMailboxRequested = false;

        // The expected client and metadata versions both start at 1, and the metadata hash starts
        // as null until something assigns it.
        ExpectedClientVersion = 1;
        ExpectedMetadataVersion = 1;
        ExpectedMetadataHash = null;

        // Starts false, so battle results are not ignored by default.
        IgnoreSendingBattleResults = false;

        // The revive-and-continue confirmation cost starts at zero until something assigns it.
        purchaseReviveAndContinueConfirmationCost = 0;

        // The lock object is created once here, so every use of _mapLock shares this same instance
        // for the life of the program.
        _mapLock = new object();

        // A mapping of server op codes with their respective functions.
        ServerOpMappings 
        = new Dictionary<GameServerOps, ServerOperationHandler> { 
            { GameServerOps.SessionValidationCompleted, SessionValidationCompletedServerOp },
            { GameServerOps.SessionValidationFailed, SessionValidationFailedServerOp },
            { GameServerOps.AccountAuthenticated, AccountAuthenticatedServerOp },
            { GameServerOps.AccountAuthenticationFailed, AccountAuthenticationFailedServerOp },
            { GameServerOps.AccountRegistered, AccountRegisteredServerOp },
            { GameServerOps.AccountRegistrationFailed, AccountRegistrationFailedServerOp },
            { GameServerOps.GameValidation, GameValidationServerOp },
            { GameServerOps.SystemAnnouncementReceived, SystemAnnoucementReceivedServerOp },
            { GameServerOps.SystemMessageReceived, SystemMessageReceivedServerOp },
            { GameServerOps.SystemMailboxReceived, SystemMailboxReceivedServerOp },
            { GameServerOps.SystemNoticeAdded, SystemNoticeReceivedServerOp },
            { GameServerOps.ArenaProgressDataReceived, null },
            { GameServerOps.ArenaProgressUpdated, null },
            { GameServerOps.ArenaView, null },
            { GameServerOps.ArenaViewUpdated, null },
            { GameServerOps.ArenaViewDataReceived, null },
            { GameServerOps.ArenaOpponentDataReceived, null },
            { GameServerOps.ArenaLootReceived, null },
            { GameServerOps.DailyRewardsReceived, DailyRewardReceivedServerOp },
            { GameServerOps.DailyQuestsReceived, DailyQuestsReceivedServerOp },
            { GameServerOps.DailyQuestRewardReceived, DailyQuestRewardReceivedServerOp },
            { GameServerOps.DailyQuestProgressModified, DailyQuestProgressModifiedServerOp },
            { GameServerOps.DailyQuestReset, null },
            { GameServerOps.AccountRewardRedeemed, AccountRewardRedeemedServerOp },
            { GameServerOps.AccountRewardsReceived, AccountRewardsReceivedServerOp },
            { GameServerOps.AccountRewardNotification, AccountRewardNotificationServerOp },
            { GameServerOps.DailyRewardOptionsReceived, DailyRewardOptionsReceivedServerOp },
            { GameServerOps.ArenaTournamentRewardReceived, ArenaTournamentRewardReceivedServerOp },
            { GameServerOps.AchievementProgressModified, AchievementProgressModified },
            { GameServerOps.ClientRedirected, null },
            { GameServerOps.RedirectStatusTransferToken, null },
            { GameServerOps.ClientStatusReset, null },
            { GameServerOps.ClientStatusCleared, null },
            { GameServerOps.CharacterAdded, CharacterAddedServerOp },
            { GameServerOps.CharacterModified, CharacterModifiedServerOp },
            { GameServerOps.CharacterTrained, null },
            { GameServerOps.CharacterUpgraded, CharacterUpgradedServerOp },
            { GameServerOps.CharacterCrateOpened, CharacterCrateOpenedServerOp },
            { GameServerOps.CharacterCratesReceived, CharacterCratesReceivedServerOp },
            { GameServerOps.CastleUpgraded, CastleUpgradedServerOp },
            { GameServerOps.ItemCrateOpened, ItemCrateOpenedServerOp },
            { GameServerOps.ItemCratesReceived, ItemCratesReceivedServerOp },
            { GameServerOps.BattleStarted, null },
            { GameServerOps.BattleProgressed, null },
            { GameServerOps.BattleResultsReceived, BattleResultsServerOp },
            { GameServerOps.BattleFrameReceived, null },
            { GameServerOps.BattleFramesReceived, null },
            { GameServerOps.GemsModified, GemsModifiedServerOp },
            { GameServerOps.GoldModified, GoldModifiedServerOp },
            { GameServerOps.OrbsModified, OrbsModifiedServerOp },
            { GameServerOps.DustModified, DustModifiedServerOp },
            { GameServerOps.TokensModified, TokensModifiedServerOp },
            { GameServerOps.CurrencyCountsModified, CurrencyCountsModifiedServerOp },
            { GameServerOps.CurrenciesGifted, null },
            { GameServerOps.CurrenciesRecalculated, null },
            { GameServerOps.CurrenciesReset, null },
            { GameServerOps.TreasureChestReceived, TreasureChestReceivedServerop },
            { GameServerOps.PurchaseStarted, OnPurchaseStartedServerOp },
            { GameServerOps.PurchaseVerified, OnPurchaseVerifiedServerOp },
            { GameServerOps.ShopBundlePurchased, OnShopBundlePurchasedOp },
            { GameServerOps.ItemUpgradeResponse, ItemUpgradeResponseServerOp },
            { GameServerOps.ItemAdded, ItemAddedServerOp },
            { GameServerOps.TrophyDataClosed, OnTrophiesModifiedReceived },
            { GameServerOps.LeaderBoardDataReceived, OnLeaderBoardDataReceived },
            { GameServerOps.LeaderBoardDataModified, null },
            { GameServerOps.ChatRoomLogModified, ChatLogReceviedServerOp },
            { GameServerOps.ChatMessageAdded, ChatMessageReceivedServerOp },
            { GameServerOps.ChatInboxModified, ChatInboxReceivedServerOp },
            { GameServerOps.PrivateMessageAdded, PrivateMessageReceivedServerOp },
            { GameServerOps.ChatMessageEdited, null },
            { GameServerOps.FriendMessageAdded, null },
            { GameServerOps.FriendRequestSent, FriendRequestSentServerOp },
            { GameServerOps.FriendRequestModified, FriendRequestReceivedServerOp },
            { GameServerOps.FriendRequestAccepted, FriendRequestAcceptedServerOp },
            { GameServerOps.DailyGiftsReceived, DailyGiftsReceivedServerOp },
            { GameServerOps.DailyGiftNotified, DailyGiftNotificationServerOp },
            { GameServerOps.DailyChestRedeemed, DailyChestRedeemedServerOp },
            { GameServerOps.ReferAFriendRequestProcessed, ReferAFriendRequestResponseServerOp },
            { GameServerOps.FriendsListUpdated, null },
            { GameServerOps.FriendRemoved, FriendRemovedServerOp },
            { GameServerOps.FriendsReceived, FriendListServerOp },
            { GameServerOps.FriendOnline, FriendOnlineServerOp },
            { GameServerOps.FriendOffline, FriendOfflineServerOp },
            { GameServerOps.FriendIgnored, FriendIgnoredServerOp },
            { GameServerOps.FriendStatsReceived, FriendStatsUpdatedServerOp },
            { GameServerOps.BattleRequested, StartBattleServerOp },
            { GameServerOps.BattleResultsDelivered, BattleResultsServerOp },
            { GameServerOps.BattleFrameDelivered, null },
            { GameServerOps.BattleStarting, StartBattleServerOp },
            { GameServerOps.BattleTerminated, TerminateBattleOps },
            { GameServerOps.BattleAssetsLoaded, AllBattleAssetsLoaded },
            { GameServerOps.DuelRequested, DuelRequested },
            { GameServerOps.DuelRejected, DuelRequestRejected },
            { GameServerOps.DuelAccepted, DuelRequestAccepted },
            { GameServerOps.DuelCanceled, DuelCanceled },
            { GameServerOps.BattleCanceled, BattleCanceled },
            { GameServerOps.BattleEventReceived, ReceiveBattleEventServerOp },
            { GameServerOps.BattleEnded, ReceiveBattleEndedServerOp },
            { GameServerOps.CharactersDamaged, NotifyCharactersDamagedServerOp },
            { GameServerOps.CharactersDefeated, NotifyCharactersDefeatedServerOp },
            { GameServerOps.RaidBattleCompleted, RaidBattleCompletedServerOp },
            { GameServerOps.RaidBattleFailed, RaidBattleFailedServerOp },
            { GameServerOps.RemoteAccountStatusUpdated, NotifyRemoteAccountStatusUpdatedServerOp },
            { GameServerOps.AllRemoteAccountStatusesUpdated, UpdateAllRemoteAccountStatusesServerOp },
            { GameServerOps.PurchaseReviveAndContinueSucceed, PurchaseReviveAndContinueSuccessOp },
            { GameServerOps.PurchaseReviveAndContinueFail, PurchaseReviveAndContinueFailedOp },
            { GameServerOps.CharacterChargingStarted, CharacterChargingStartedServerOp },
            { GameServerOps.CharacterChargingEnded, CharacterChargingEndedServerOp },
            { GameServerOps.CharacterChargingCompleted, CharacterChargingCompletedServerOp },
            { GameServerOps.EliteTournamentEntered, EliteTournamentEnteredServerOp },
            { GameServerOps.EliteTournamentRewardReceived, EliteTournamentRewardReceivedServerOp },
            { GameServerOps.CharacterDraftOptionsReceived, CharacterDraftOptionsReceivedServerOp },
            { GameServerOps.GuildListReceived, AllianceListReceivedServerOp },
            { GameServerOps.GuildDataReceived, AllianceDataReceivedServerOp },
            { GameServerOps.GuildCreated, AllianceCreatedServerOp },
            { GameServerOps.GuildMemberRequested, AllianceMembershipRequestedServerOp },
            { GameServerOps.GuildMemberAccepted, AllianceMembershipRequestAcceptedServerOp },
            { GameServerOps.GuildMemberRejected, AllianceMembershipRequestRejectedServerOp },
            { GameServerOps.GuildMemberLoggedIn, AllianceMemberLoggedInServerOp },
            { GameServerOps.GuildMemberLoggedOff, AllianceMemberLoggedOffServerOp },
            { GameServerOps.GuildMemberAdded, AllianceMemberAddedServerOp },
            { GameServerOps.GuildMemberRemoved, AllianceMemberLeftAllianceServerOp },
            { GameServerOps.GuildMemberPromoted, AllianceMemberPromotedServerOp },
            { GameServerOps.GuildMemberDemoted, AllianceMemberDemotedServerOp },
            { GameServerOps.GuildNameAlreadyTaken, AllianceNameAlreadyTakenServerOp },
            { GameServerOps.GuildAnnouncementReceived, AllianceAnnouncementReceivedServerOp },
            { GameServerOps.GuildChatLogModified, AllianceChatLogModifiedServerOp },
            { GameServerOps.GuildActivityLogModified, AllianceActivityLogModifiedServerOp },
            { GameServerOps.GuildRaidLogModified, AllianceRaidLogModifiedServerOp },
            { GameServerOps.GuildGemStorageModified, AllianceGemStorageModifiedServerOp },
            { GameServerOps.GuildGoldStorageModified, AllianceGoldStorageModifiedServerOp },
            { GameServerOps.GuildLeaderboardDataReceived, AllianceLeaderboardDataServerOp },
            { GameServerOps.GuildRaidStarted, AllianceRaidStartedServerOp },
            { GameServerOps.GuildRaidCompleted, AllianceRaidCompletedServerOp },
            { GameServerOps.GuildRaidEncounterStarted, AllianceRaidEncounterStartedServerOp },
            { GameServerOps.GuildRaidEncounterCompleted, AllianceRaidEncounterCompletedServerOp },
            { GameServerOps.GuildAchievementProgressModified, AllianceAchievementProgressModifiedServerOp },
            { GameServerOps.GuildAchievementCompleted, AllianceAchievementCompletedServerOp },
            { GameServerOps.GuildBoostActivated, AllianceBoostActivatedServerOp },
            { GameServerOps.GuildRaidEncounterResultsReceived, AllianceRaidEncounterResultsServerOp },
            { GameServerOps.GuildRewardAvailable, AllianceRewardAvailableServerOp },
            { GameServerOps.GuildRewardReceived, AllianceRewardReceivedServerOp },
            { GameServerOps.GuildLevelModified, AllianceLevelModifiedServerOp },
            { GameServerOps.GuildTransactionLogModified, AllianceTransactionLogModifiedServerOp },
            { GameServerOps.StartingCharactersSet, StartingCharactersSetServerOp },
            { GameServerOps.LanguageDataReceived, SendLanguageDataServerOp },
            { GameServerOps.ChatRoomAssigned, ChatRoomAssignedServerOp },
            { GameServerOps.HackGuildListReceived, HackAllianceListReceivedServerOp },
            { GameServerOps.GameMetadataLoaded, GameMetadataLoadHandler },
            { GameServerOps.GameMetadataUpdated, null },
            { GameServerOps.AccountDataLoaded, AccountDataLoadHandler },
            { GameServerOps.AccountDataModified, null },
            { GameServerOps.AccountCurrenciesModified, CurrencyCountsModifiedServerOp },
            { GameServerOps.AccountCostsModified, null },
        };
    }
}

/// <summary>
/// Wraps one op received from the server so it can sit in a GameOperationsQueue as an
/// IGameOperationItem. IncomingGameOpsHandler fills op, sequence and data from the network model,
/// and FlushServer casts each dequeued item back to this type before dispatch.
/// </summary>
public class ServerOperationItem :
    ServerOperationItemModel,
    IGameOperationItem
{
    /// <summary>
    /// The parameterless constructor lets IncomingGameOpsHandler build the item with an object
    /// initializer.
    /// </summary>
    public ServerOperationItem()
        : base() {
           
        }
    /// <summary>
    /// Has an empty body, so calls through IGameOperationItem leave the sequence as it was copied
    /// from the server model.
    /// </summary>
    public void SetSequence( int seq ) {
    }
}

/// <summary>
/// One outgoing op queued by the game. FlushClient copies only op, data, priority and sequence into
/// a fresh ClientOperationItemModel before serializing, so the handler field never reaches the
/// wire.
/// </summary>
public class ClientOperationItem : 
    ClientOperationItemModel,
    IGameOperationItem
{
    /// <summary>
    /// NonSerialized keeps this delegate out of any serializer that honours the attribute. The
    /// delegate stays with the local item only.
    /// </summary>
    [System.NonSerialized]
    public GameOperationCompletedHandler handler;

    public ClientOperationItem() : base() { }
    /// <summary>
    /// Writes the inherited sequence field, which FlushClient later copies into the request model
    /// sent to the server.
    /// </summary>
    public void SetSequence(int seq) {
        this.sequence = seq;
    }
}

/// <summary>
/// Carries the outcome of one operation: the raw result bytes, any exception, whether it was
/// cancelled, and a caller-supplied token. All four properties can be set again after construction.
/// </summary>
public class GameOperationCompletedEventArgs {
    /// <summary>
    /// Stores each argument as given, with no checks, so a failed operation can pass a null result
    /// together with a non-null exception.
    /// </summary>
    public GameOperationCompletedEventArgs(byte[] result, Exception ex, bool cancelled, object userToken) {
        this.Result = result;
        this.Error = ex;
        this.Cancelled = cancelled;
        this.UserState = userToken;
    }
    public byte[] Result { get; set; }
    public Exception Error { get; set; }
    public bool Cancelled { get; set; }
    /// <summary>
    /// An opaque object the caller passes in. It is handed back without being read here.
    /// </summary>
    public object UserState { get; set; }
}
