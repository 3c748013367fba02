/*
 * Adds the achievement and social-alert parts of the static Account class, plus the shared static
 * and per-instance state that the other Init_ areas use. The constructor hooks instance handlers
 * to GameOperations events and then runs each area's Init_ method. Achievement state lives in
 * account.Achievements and is created lazily for any requested ID. Progress updates are checked
 * against GameMetadata rank thresholds, and rank-ups can show alerts and raise events. Reward
 * requests pay gems locally before notifying the server. The social handlers turn friend and
 * message events into push alerts, looking up names in friendList where only an account ID
 * arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TorlaNex.Authentication.Client.Models;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Network.Models;
using TorlaNex.Social.Models;

public partial class Account
{
    public static AllianceData Alliance;

    private static Guid finishTrainingConfirmationId;

    public static bool isBoosting = false;
    private static int BoostTracker;
    private static Guid BoostTrackerId;

    private static Guid destroyCharacterConfirmationId;

    public static Dictionary<int, bool> MissionStates;
    public static Dictionary<int, bool> ZoneStates;

    private static Guid confirmEquip_CharacterId;
    private static Guid confirmEquip_ItemId;
    private static int confirmEquip_ItemSlot;

    private static Guid confirmUnequip_CharacterId;
    private static int confirmUnequip_ItemSlot;

    private static Dictionary<Dialogues, System.Action> DialogueIndex;

    private static Action CachedCallback;

    private SystemAnnouncement currentSystemAnnouncement;
    private string currentAdBannerUrl;

    public static Account _singleton;
    public static AccountData _acctData;

    private static int purchaseBattleBoostConfirmationId;
    private static int purchaseBattleBoostConfirmationAmount;
    private static Action purchaseBattleBoostConfirmationSuccess;
    private static Action purchaseBattleBoostConfirmationFailed;

    public static bool HasReceivedChatLog = false;
    public static bool HasReceivedChatInbox = false;
    public static bool HasReceivedGiftChests = false;

    public static FriendRequestTypes ActiveFriendshipRequestType;

    private static int _fakeIdBase;

    private static string[] _tips;

    private Dictionary<Guid, int> TrainingLog = new Dictionary<Guid, int>();
    private List<SystemMessage> systemMailbox = new List<SystemMessage>();

    private List<LeaderboardAccountDataModel> cachedLeaderboardData_Account_AllTime = new List<LeaderboardAccountDataModel>();
    private List<LeaderboardAccountDataModel> cachedLeaderboardData_Account_Now = new List<LeaderboardAccountDataModel>();
    private List<LeaderboardAccountDataModel> cachedLeaderboardData_Account_Recent = new List<LeaderboardAccountDataModel>();
    private List<AllianceListData> cachedLeaderboardData_Alliance_AllTime = new List<AllianceListData>();
    private List<AllianceListData> cachedLeaderboardData_Alliance_Now = new List<AllianceListData>();
    private List<AllianceListData> cachedLeaderboardData_Alliance_Recent = new List<AllianceListData>();
    private Dictionary<LeaderboardTypes, LeaderboardDataModel> cachedLeaderboardData_Tournament = new Dictionary<LeaderboardTypes, LeaderboardDataModel>();

    private Dictionary<long, ChatMessage> chatLog = new Dictionary<long, ChatMessage>();
    private Dictionary<string, GameMessage> chatInbox = new Dictionary<string, GameMessage>();
    private Dictionary<long, DailyGiftItem> giftChests = new Dictionary<long, DailyGiftItem>();
    private Dictionary<int, Friendship> friendList = new Dictionary<int, Friendship>();

    /// <summary>
    /// Subscribes instance methods to static GameOperations events, so the handlers run on the
    /// Account instance built here.
    /// </summary>
    public Account()
    {
        GameOperations.OnAnnouncementReceived += OnAnnouncementReceived;
        GameOperations.OnSystemMessageReceived += OnSystemMessageReceived;
        GameOperations.OnSystemMailboxReceived += OnSystemMailboxReceived;
        GameOperations.OnSystemMessageOpened += OnSystemMessageOpened;
        GameOperations.OnEmailVerified += OnEmailVerified;
        GameOperations.OnChangeEmailSuccess += OnChangeEmailSuccess;
        GameOperations.OnForcedDisconnect += OnForcedDisconnect;
        GameOperations.OnConnectToFacebookSuccess += OnConnectToFacebookSuccess;
        GameOperations.OnSetDisplayNameCompleted += OnSetDisplayNameCompleted;

        // Each area's Init_ runs in this fixed order after the event hookups.
        Init_Achievements();
        Init_Analytics();
        Init_Barracks();
        Init_Shop();
        Init_Campaign();
        Init_Crafting();
        Init_CurrencyTransactions();
        Init_PvP();
        Init_Social();
        Init_Tutorial();
        Init_Alerts();
        Init_Dialogues();
        Init_WorldEvents();
        Init_DailyQuests();
        Init_Alliances();
        Init_EliteTournament();
    }

    #region Achievements
    public static event Action<int> AchievementCompleted;
    public static event Action<int> AchievementUpdated;
    public static event Action<int> AchievementRewarded;

    public static Dictionary<int, AchievementData> Achievements {
        get { return account.Achievements; }
    }

    /// <summary>
    /// Returns the entry for any ID, inserting a zeroed AchievementData first if it is missing.
    /// Unlike UpdateAchievementProgress, it does not check that the ID exists in GameMetadata.
    /// </summary>
    public static AchievementData GetAchievementData(int id)
    {
        if (!Achievements.ContainsKey(id))
        {
            // for now, achievement data will be automatically added if it doesn't exist
            AchievementData data = new AchievementData();
            data.AcheivementID = id;
            data.Rank = 0;
            data.Rewarded = 0;
            data.Progress = 0;

            Achievements.Add(id, data);
        }

        return Achievements[id];
    }

    public static void UpdateAchievementProgress(int id, int progress)
    {
        // IDs absent from metadata are ignored without logging, so no local entry is ever created
        // for them.
        if (!GameMetadata.Achievements.ContainsKey(id))
        {
            return;
        }

        if (!Achievements.ContainsKey(id))
        {
            AchievementData data = new AchievementData();
            data.AcheivementID = id;
            data.Rank = 0;
            data.Rewarded = 0;
            data.Progress = 0;

            Achievements.Add(id, data);
        }

        Achievement achievement = GameMetadata.Achievements[id];
        AchievementData achievementData = Achievements[id];
        // Progress is replaced, not added to, so callers must pass the running total.
        achievementData.Progress = progress;

        // AchievementUpdated fires on every accepted call, before any rank check, even when no
        // rank is gained.
        if (AchievementUpdated != null)
        {
            AchievementUpdated(id);
        }

        // check if this achievement has advanced ranks... reached a milestone in progress
        while (achievementData.Rank < achievement.Ranks.Length && achievementData.Progress >= achievement.Ranks[achievementData.Rank])
        {
            // advance rank up! (and show some sort of popup if this is an enabled achievement)
            achievementData.Rank++;

            // The enclosing loop can grant several ranks in one call. With Ranks {10, 50, 100},
            // Rank 0 and progress 60, Rank goes to 1, then to 2, and stops because 60 < 100. Ranks
            // advance even for disabled achievements, but only enabled ones show an alert and
            // raise AchievementCompleted, once per rank gained.
            if (achievement.Enabled)
            {
                ModalPushAlert.ShowAlert(Localization.GetString(2410, Localization.GetString(achievement.NameId)));

                if (AchievementCompleted != null)
                {
                    AchievementCompleted(id);
                }
            }
        }

    }

    /// <summary>
    /// Pays out at most one unclaimed rank per call and returns false when nothing can be paid.
    /// </summary>
    public static bool RequestAchievementReward(int id)
    {
        if (!GameMetadata.Achievements.ContainsKey(id))
        {
            Debug.LogError("Account.UpdateAchievement : Invalid Achievement ID[" + id + "] - Account contains no Achievement with this ID.");
            return false;
        }

        if (!account.Achievements.ContainsKey(id))
        {
            // for now, achievement data will be automatically added if it doesn't exist
            AchievementData data = new AchievementData();
            data.AcheivementID = id;
            data.Rank = 0;
            data.Rewarded = 0;

            account.Achievements.Add(id, data);
        }

        Achievement achievement = GameMetadata.Achievements[id];
        AchievementData achievementData = account.Achievements[id];

        // Rewarded counts ranks already paid, so a reward is due only while Rank exceeds it. With
        // Rank 2 and Rewarded 0, two calls pay Rewards[0] and then Rewards[1], and a third call
        // returns false.
        if (achievementData.Rank <= achievementData.Rewarded)
        {
            return false;
        }

        // Stops indexing past the end when metadata lists fewer rewards than ranks.
        if (achievementData.Rewarded >= achievement.Rewards.Length)
        {
            return false;
        }

        // Gems are credited locally and Rewarded is advanced before the server is told, so the
        // local state already reflects the payout.
        Gems += achievement.Rewards[achievementData.Rewarded];

        ModalPushAlert.ShowAlert(Localization.GetString(2411, achievement.Rewards[achievementData.Rewarded], DisplayUtils.GetCurrencyIcon(CurrencyTypes.Gems)));
        achievementData.Rewarded++;

        if (AchievementRewarded != null)
        {
            AchievementRewarded(id);
        }

        // The result of this call is not used; true is returned as soon as the local grant is
        // made.
        GameOperations.RequestAchievementReward(id);

        return true;
    }

    /// <summary>
    /// Empty; achievement state needs no setup beyond the lazy creation above.
    /// </summary>
    private void Init_Achievements()
    {
    }

    private void Reset_Achievements()
    {
    }
    #endregion Achievements

    #region Social

    void OnPrivateMessageReceivedAlert(GameMessage message)
    {
        ModalPushAlert.ShowAlert(Localization.GetString(2412), message.SourceName, message.SourceNameLanguageId);
    }

    void OnFriendRequestSentAlert(Friendship friend)
    {
        // The friend's name goes in the fourth and fifth arguments, with the second and third left
        // empty. The received alert instead passes the name second.
        ModalPushAlert.ShowAlert(Localization.GetString(2413), string.Empty, 0, friend.DisplayName, friend.DisplayNameLanguageId);
    }
    void OnFriendRequestFailedAlert(int accountId)
    {
        // Only the account ID is available here, and it is not used, so the alert carries generic
        // text with no name.
        ModalPushAlert.ShowAlert(Localization.GetString(2414));
    }

    void OnFriendRequestReceivedAlert(Friendship friend)
    {
        ModalPushAlert.ShowAlert(Localization.GetString(2415), friend.DisplayName, friend.DisplayNameLanguageId);
    }

    void OnFriendRequestAcceptedAlert(Friendship friend)
    {
        ModalPushAlert.ShowAlert(Localization.GetString(2416), string.Empty, 0, friend.DisplayName, friend.DisplayNameLanguageId);
    }

    /// <summary>
    /// Only the account ID arrives, so the display name must come from friendList. Unknown IDs
    /// produce no alert rather than a failed lookup.
    /// </summary>
    void OnFriendRequestRejectedAlert(int accountId)
    {
        if (!friendList.ContainsKey(accountId))
        {
            return;
        }

        ModalPushAlert.ShowAlert(Localization.GetString(2417), friendList[accountId].DisplayName, friendList[accountId].DisplayNameLanguageId);
    }

    void OnFriendRequestCanceledAlert(int accountId)
    {
        ModalPushAlert.ShowAlert(Localization.GetString(2418));
    }

    /// <summary>
    /// Depends on the friend still being in friendList when this runs. If the entry has already
    /// been removed, the alert is skipped.
    /// </summary>
    void OnFriendRemovedAlert(int accountId)
    {
        if (!friendList.ContainsKey(accountId))
        {
            return;
        }

        ModalPushAlert.ShowAlert(Localization.GetString(2419), friendList[accountId].DisplayName, friendList[accountId].DisplayNameLanguageId);
    }

    void OnFriendOnlineStatusChangedAlert(int accountId, bool isOnline)
    {
        if (!friendList.ContainsKey(accountId))
        {
            return;
        }

        // The same friendList entry supplies the name for both messages; only the localized text
        // differs between online and offline.
        if (isOnline)
        {
            ModalPushAlert.ShowAlert(Localization.GetString(2420), friendList[accountId].DisplayName, friendList[accountId].DisplayNameLanguageId);
        }
        else
        {
            ModalPushAlert.ShowAlert(Localization.GetString(2421), friendList[accountId].DisplayName, friendList[accountId].DisplayNameLanguageId);
        }
    }

    #endregion Social
}
