/*
 * Handles incoming server operations for system notices, mailbox, announcements and account
 * rewards, and queues outgoing client requests for messages, account settings, promo codes, push
 * tokens, agreements, the goldmine and profile items. ServerOpMappings maps each server op code to
 * a handler. Each handler deserializes the operation's data with OpSerializer and then either
 * raises a static event or opens a modal dialog. Every request method builds a ClientOperationItem
 * with an op code, a priority and an optional serialized payload, then hands it to
 * GameOperationsManager.EnqueueClient. The announcement and mailbox requests are guarded by flags,
 * so each is sent at most once while its flag stays set.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.Social.Models;
using ProtoBuf;
using UnityEngine.SceneManagement;

public static partial class GameOperations
{
    /// <summary>
    /// Set by RequestSystemAnnouncement before it queues its request. Once true, later calls return
    /// without queuing anything, including calls made before the server has replied.
    /// </summary>
    private static bool SystemAnnouncementRequested;
    /// <summary>
    /// Set by RequestGetSystemMailbox before it queues its request. Once true, later calls return
    /// without queuing a duplicate mailbox request.
    /// </summary>
    private static bool SystemMailboxRequested;

    /// <summary>
    /// The handlers below raise these events only when something has subscribed. With no subscriber
    /// they skip deserialization, so that payload is dropped, not buffered.
    /// </summary>
    public static event Action<SystemAnnouncement> OnAnnouncementReceived;
    public static event Action<SystemMessage> OnSystemMessageReceived;
    public static event Action<List<SystemMessage>> OnSystemMailboxReceived;
    public static event Action<string> OnSystemMessageOpened;
    public static event Action OnEmailVerified;
    public static event Action OnChangeEmailSuccess;
    public static event Action OnForcedDisconnect;

    public static event Action OnConnectToFacebookSuccess;
    public static event Action<string> OnSetDisplayNameCompleted;

	public static int ExpectedClientVersion = -1;
	public static int ExpectedMetadataVersion = -1;
	public static byte[] ExpectedMetadataHash = null;
    public static bool IgnoreSendingBattleResults = false;

	public static List<PersistedCharacterHealthModification> applyRemoteDamageData;

	private static int purchaseReviveAndContinueConfirmationCost;
	private static Action purchaseReviveAndContinueConfirmationFailed;

	public static Action OnEliteTournamentEnteredEvent;

    private static readonly object _mapLock = new object();

    /// <summary>
    /// Keyed by GameServerOps, so a dispatcher can look up the handler for an incoming op and pass
    /// it the operation item. The dictionary is public and mutable, so other code can add or
    /// replace handlers at runtime.
    /// </summary>
    public static Dictionary<GameServerOps, ServerOperationHandler> ServerOpMappings = new Dictionary<GameServerOps, ServerOperationHandler>()
    {
        { GameServerOps.SystemNotice, SystemNoticeReceivedServerOp },
        { GameServerOps.SystemMailbox, SystemMailboxReceivedServerOp },
        { GameServerOps.AnnouncementReceived, SystemAnnoucementReceivedServerOp },
        { GameServerOps.AccountRewards, AccountRewardsReceivedServerOp },
        { GameServerOps.AccountRewardNotification, AccountRewardNotificationServerOp },
        { GameServerOps.AccountRewardClaimed, AccountRewardRedeemedServerOp },
    };

    private static Action onGiftChestRedeemedHandler;

    /// <summary>
    /// Thin wrapper over OpSerializer&lt;T&gt;, where T is inferred from the argument. Sender and
    /// receiver must agree on T for a payload to round-trip. For example, message ids are sent as a
    /// plain string, and the agreement flags as a bool array.
    /// </summary>
    public static byte[] SerializeOp<T>(T obj)
    {
        return OpSerializer<T>.Serialize(obj);
    }

    public static T DeserializeOp<T>(byte[] s)
    {
        return OpSerializer<T>.Deserialize(s);
    }

    #region Server Message Handlers

    public static event Action<List<AccountReward>> OnAccountRewardsReceived;
    public static event Action<AccountReward> OnAccountRewardNotification;

    /// <summary>
    /// Each line of text comes from the localization table when its id is nonzero and from the raw
    /// field otherwise. For example, TitleId 0 shows notice.Title as sent, while any other TitleId
    /// shows Localization.GetString(TitleId). The alert is given no callback.
    /// </summary>
    public static void SystemNoticeReceivedServerOp(ServerOperationItemModel sOp)
    {
        var notice = DeserializeOp<SystemNotice>(sOp.data);

        ModalAlert.ShowAlert(
            notice.TitleId == 0 ? notice.Title : Localization.GetString(notice.TitleId),
            notice.MessageId == 0 ? notice.Message : Localization.GetString(notice.MessageId),
            (Action)null);
    }

    /// <summary>
    /// The mailbox list is deserialized only when a listener exists, then passed straight to
    /// OnSystemMailboxReceived.
    /// </summary>
    public static void SystemMailboxReceivedServerOp(ServerOperationItemModel sOp)
    {
        if (OnSystemMailboxReceived != null)
        {
            var mail = DeserializeOp<List<SystemMessage>>(sOp.data);
            OnSystemMailboxReceived(mail);
        }
    }

    /// <summary>
    /// Same subscriber-first pattern as the mailbox handler, but for a single SystemMessage raised
    /// through OnSystemMessageReceived.
    /// </summary>
    public static void SystemMessageReceivedServerOp(ServerOperationItemModel sOp)
    {
        if (OnSystemMessageReceived != null)
        {
            var message = DeserializeOp<SystemMessage>(sOp.data);
            OnSystemMessageReceived(message);
        }
    }

    /// <summary>
    /// Raises OnAnnouncementReceived with the deserialized announcement. If nobody is listening,
    /// the payload is never read.
    /// </summary>
    public static void SystemAnnoucementReceivedServerOp(ServerOperationItemModel sOp)
    {
        if (GameOperations.OnAnnouncementReceived != null)
        {
            var announcement = DeserializeOp<SystemAnnouncement>(sOp.data);
            GameOperations.OnAnnouncementReceived(announcement);
        }
    }

    /// <summary>
    /// Passes the full list of pending account rewards to OnAccountRewardsReceived, provided a
    /// subscriber exists.
    /// </summary>
    public static void AccountRewardsReceivedServerOp(ServerOperationItemModel sOp)
    {
        if (GameOperations.OnAccountRewardsReceived != null)
        {
            var rewards = DeserializeOp<List<AccountReward>>(sOp.data);
            OnAccountRewardsReceived(rewards);
        }
    }

    /// <summary>
    /// Deserializes one AccountReward and raises OnAccountRewardNotification. Nothing happens when
    /// that event has no subscriber.
    /// </summary>
    public static void AccountRewardNotificationServerOp(ServerOperationItemModel sOp)
    {
        if (GameOperations.OnAccountRewardNotification != null)
        {
            var reward = DeserializeOp<AccountReward>(sOp.data);
            OnAccountRewardNotification(reward);
        }
    }

    /// <summary>
    /// Picks a reward dialog by RewardType, and ObjectId means something different in each branch.
    /// It is a battle boost value, a gem amount or a crate count for chests and crates, and a
    /// character or item id otherwise. Experience and any unlisted type show nothing. The crate
    /// branches pass a null callback, so OnAccountRewardClaimed runs only from the chest, character
    /// and item dialogs.
    /// </summary>
    public static void AccountRewardRedeemedServerOp(ServerOperationItemModel sOp)
    {
        var reward = DeserializeOp<RedeemedAccountReward>(sOp.data);

        switch (reward.RewardType)
        {
            case AccountRewardTypes.BattleBoost:
                {
                    var chest = new TreasureChest() {BattleBoost = reward.ObjectId, ChestType = ChestTypes.RewardMedium};
                    ModalChest.Show(chest, true, OnAccountRewardClaimed);
                }
                break;
            case AccountRewardTypes.Experience: break;
            case AccountRewardTypes.Character:
                {
                    // Looks up the awarded character in GameMetadata.Characters by ObjectId. The
                    // evolution-1 name is used as the analytics label.
                    Analytics.LogEvent("Character", "Awarded", GameMetadata.Characters[reward.ObjectId].GetEvolution(1).Name);
                    var chars = new List<int>();
                    chars.Add(reward.ObjectId);
                    ModalUnlockedCharacters.Show(chars, OnAccountRewardClaimed);
                }
                break;
            case AccountRewardTypes.Gems:
                {
                    var chest = new TreasureChest() {Gems = reward.ObjectId, ChestType = ChestTypes.RewardMedium};
                    ModalChest.Show(chest, true, OnAccountRewardClaimed);
                }
                break;
            case AccountRewardTypes.Item:
                {
                    // Wraps the single awarded item in a Prestige crate so the existing
                    // crate-bundle dialog can display it.
                    var crate = new ItemCrateDataModel();
                    crate.Type = ItemCrateTypes.Prestige;
                    crate.Item = new ItemData(reward.ObjectId, 0);
                    var list = new List<ItemCrateDataModel>();
                    list.Add(crate);
                    ModalCrateBundle.Show(list, OnAccountRewardClaimed);
                }
                break;
            case AccountRewardTypes.StandardCharacterCrates:
                ModalReceivedCrates.Show(new CrateRewardModel() { StandardCharacterCrates = reward.ObjectId }, null);
                break;
            case AccountRewardTypes.PremiumCharacterCrates:

                ModalReceivedCrates.Show(new CrateRewardModel() { PremiumCharacterCrates = reward.ObjectId }, null);
                break;
            case AccountRewardTypes.StandardItemCrates:

                ModalReceivedCrates.Show(new CrateRewardModel() { StandardItemCrates = reward.ObjectId }, null);
                break;
            case AccountRewardTypes.PremiumItemCrates:
                ModalReceivedCrates.Show(new CrateRewardModel() { PremiumItemCrates = reward.ObjectId }, null);
                break;
        }
    }

    /// <summary>
    /// Passed as the completion callback to the chest, character and item dialogs. It clears
    /// MainMenu.WaitingForReward.
    /// </summary>
    private static void OnAccountRewardClaimed()
    {
        MainMenu.WaitingForReward = false;
    }
    #endregion

    #region Client Operations

    /// <summary>
    /// The flag is set before the operation is queued, so a second call is ignored even while the
    /// first request is still pending. The request carries no payload.
    /// </summary>
    public static void RequestSystemAnnouncement()
    {
        if (SystemAnnouncementRequested)
            return;
        SystemAnnouncementRequested = true;
        var op = new ClientOperationItem()
        {
            op = GameClientOps.GetSystemAnnouncement,
            priority = GameOpPriorities.Background
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Same one-shot guard as RequestSystemAnnouncement. Only the first call queues
    /// GetSystemMailbox, at background priority.
    /// </summary>
    public static void RequestGetSystemMailbox()
    {
        if (SystemMailboxRequested)
            return;

        SystemMailboxRequested = true;
        var op = new ClientOperationItem()
        {
            op = GameClientOps.GetSystemMailbox,
            priority = GameOpPriorities.Background
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Sends only the message id at background priority. Opening a message uses Normal priority.
    /// </summary>
    public static void RequestMarkSystemMessageAsRead(string messageid)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.MarkSystemMessageRead,
            data = SerializeOp(messageid),
            priority = GameOpPriorities.Background
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Queued at Normal priority, unlike the background mark-as-read request for the same id.
    /// </summary>
    public static void RequestOpenSystemMessage(string messageid)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.OpenSystemMessage,
            data = SerializeOp(messageid),
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Bundles the account guid, the new name and the current language into one request. If
    /// Facebook is logged in but AuthManager reports the account as unregistered, a Facebook bind
    /// is also requested right after queuing, without waiting for the name change to complete.
    /// </summary>
    public static void RequestSetDisplayName(string newName)
    {
        var request = new SetDisplayNameRequestModel();
        request.AccountGuid = Account.AccountGuid;
        request.DisplayName = newName;
        request.DisplayNameLanguageId = Localization.CurrentLanguage;

        var op = new ClientOperationItem()
        {
            op = GameClientOps.SetDisplayName,
            priority = GameOpPriorities.Background,
            data = OpSerializer<SetDisplayNameRequestModel>.Serialize(request)
        };
        GameOperationsManager.EnqueueClient(op);

        if (Facebook.Unity.FB.IsLoggedIn && !AuthManager.IsRegistered)
            BindSocialAccountRequest(TorlaNex.Social.Models.SocialNetworkProviders.Facebook);
    }

    /// <summary>
    /// Sends the new address as a plain serialized string. Nothing here checks its format or
    /// whether it is empty.
    /// </summary>
    public static void RequestChangeEmail(string newEmail)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.ChangeEmail,
            priority = GameOpPriorities.Background,
            data = SerializeOp(newEmail)
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Queues a reset request keyed only by the email string given.
    /// </summary>
    public static void RequestResetPassword(string email)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.ResetPassword,
            priority = GameOpPriorities.Background,
            data = SerializeOp(email)
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Sends the new password as a serialized string in the operation's data, at background
    /// priority.
    /// </summary>
    public static void RequestChangePassword(string newPassword)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.ChangePassword,
            priority = GameOpPriorities.Background,
            data = SerializeOp(newPassword)
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Builds a two-choice text dialog. The confirm label routes the typed text to
    /// RedemptionCodeEntered, and Cancel maps to a null action.
    /// </summary>
    public static void EnterRedemptionCode()
    {
        var choices = new Dictionary<string, Action<string>>();
        choices.Add(Localization.GetString(156), RedemptionCodeEntered);
        choices.Add(Localization.GetString(Localization.CommonStrings.Cancel), null);
        TextInputDialogue.ShowTextInputDialogue(Localization.GetString(5211), Localization.GetString(3991), choices);
    }

    /// <summary>
    /// Sends the code exactly as entered, with no trimming or empty check, at Normal priority.
    /// </summary>
    public static void RedemptionCodeEntered(string code)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.RequestRedeemPromoCode,
            priority = GameOpPriorities.Normal,
            data = GameOperations.SerializeOp(code)
        };

        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Serializes the raw token bytes as-is, with no conversion.
    /// </summary>
    public static void RegisterIOSPushToken(byte[] token)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.RegisterIOSPushToken,
            priority = GameOpPriorities.Normal,
            data = GameOperations.SerializeOp(token)
        };
        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// The flags travel as a two-element array, terms of service first and privacy policy second.
    /// The receiver must read them by that position.
    /// </summary>
    public static void UpdateEUAgreements(bool tos, bool pp)
    {
        var op = new ClientOperationItem()
        {
            op = GameClientOps.UpdateEUAgreements,
            priority = GameOpPriorities.Normal,
            data = GameOperations.SerializeOp(new bool[] { tos, pp})
        };
        GameOperationsManager.EnqueueClient(op);
    }

    /// <summary>
    /// Request the server to collect the gold from the goldmine for the current account
    /// </summary>
    public static void RequestCollectGoldFromGoldmine()
    {
        // Carries only the op code and no data.
        var op = new ClientOperationItem()
        {
            op = GameClientOps.RequestCollectGoldFromGoldmine,
            priority = GameOpPriorities.Normal
        };

        GameOperationsManager.EnqueueClient(op);
    }

		/// <summary>
		/// Request the server to handle Language Updates from the client.
		/// </summary>
		/// <param name="key"> The key of the column to be used</param>
		/// <param name="value"> The localized string value</param>
		public static void AddOrUpdateProfileItem(string key, string value)
		{
			// The pair is serialized as a single KeyValuePair<string,string>, so key and value
			// arrive together in one operation.
			var entry = new KeyValuePair<string, string>(key, value);
			var op = new ClientOperationItem()
			{
				op = GameClientOps.AddOrUpdateProfileItem,
				priority = GameOpPriorities.Background,
				data = OpSerializer<KeyValuePair<string, string>>.Serialize(entry)
			};
			GameOperationsManager.EnqueueClient(op);
		}
		/// <summary>
		/// Request the server to handle the Language deletions from the client
		/// </summary>
		/// <param name="key">The key of the entry to be updated</param>
		public static void DeleteProfileItem(string key)
		{
			// Only the key is sent, serialized as a plain string, at background priority.
			var op = new ClientOperationItem()
			{
				op = GameClientOps.DeleteProfileItem,
				priority = GameOpPriorities.Background,
				data = OpSerializer<string>.Serialize(key)
			};
			GameOperationsManager.EnqueueClient(op);
		}
    #endregion
}
