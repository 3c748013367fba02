/*
 * Keeps the client-side copy of the account's battle flags, gold purchases, public chat, private
 * inbox, gift chests and friend list, and mirrors changes to the server through GameOperations.
 * Player actions are checked against local state and GameMetadata, then applied locally, then
 * announced through static events, and only after that sent as a request, so the UI updates before
 * any reply. Server pushes come in through the handlers that Init_Social subscribes. They replace
 * or patch the shared chatLog, chatInbox, giftChests and friendList dictionaries and raise the
 * same events. Static members read that state through account and ins.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TorlaNex.Authentication.Client.Models;
using TorlaNex.AppUtilities;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Social.Models;
using ProtoBuf;

/// <summary>
/// Defines a class that stores data related to a user's game account.
/// </summary>
public partial class Account
{
	////////////////////////////////////////////////
	// Battle Boosts
	////////////////////////////////////////////////
	#region Battle Boosts

	/// <summary>
	/// Returns true if the account contains a battle boost with the specified ID; otherwise returns false.
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	public static bool HasBattleBoost(int id)
	{
		// An ID missing from GameMetadata is treated as a programming error and logged. An ID that
		// is known but absent from the account's boost map is simply not owned.
		if (!GameMetadata.BattleBoosts.ContainsKey(id))
		{
			Debug.LogError("Account.HasBattleBoost : Invalid Battle Boost ID [" + id.ToString() + "] - No Battle Boost exists with this ID.");
			return false;
		}

		if (!BattleBoosts.ContainsKey(id))
		{
			return false;
		}

		// A boost entry whose count has dropped to zero or below counts as not owned. A count of 1
		// returns true and a count of 0 returns false.
		if (BattleBoosts[id] <= 0)
		{
			return false;
		}

		return true;
	}
	#endregion Battle Boosts

	////////////////////////////////////////////////
	// Battle Flags
	////////////////////////////////////////////////
	#region Battle Flags
	/// <summary>
	/// Gets the account's battle flag collection.
	/// </summary>
	public static List<int> BattleFlags
	{
		get
		{
			// Returns the account's own list object, so anything a caller adds or removes here
			// changes the owned flags directly.
			return account.BattleFlags;
		}
	}

	/// <summary>
	/// Returns true if the account owns the battle flag with the specified ID; otherwise returns false.
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	public static bool HasBattleFlag(int id)
	{
		// This is a plain membership test on the owned list and does not look at metadata. For the
		// -1 "no active flag" value it returns false without logging.
		return account.BattleFlags.Contains(id);
	}

	/// <summary>
	/// Attempts to activate the specified battle flag.
	/// </summary>
	/// <param name="id"></param>
	public static bool ActivateBattleFlag(int id)
	{
		// GetBattleFlag resolves the ID against metadata only, so an unknown ID logs here and also
		// inside GetBattleFlag. Ownership is checked further down.
		var flag = GetBattleFlag(id);

		if (flag == null)
		{
			Debug.LogError("Account.ActivateBattleFlag : Invalid Battle Flag ID[" + id + "] - Account contains no Battle Flag with this ID.");
			return false;
		}

		// Re-activating the current flag returns true straight away, with no events and no server
		// request. This is the path Init_Shop takes when the saved flag is still owned.
		if (account.ActiveBattleFlagID == id)
		{
			return true;
		}

		// An ActiveBattleFlagID of -1 or lower means no flag is active, so the deactivation event
		// fires only when switching away from a real flag. It fires before the ownership check
		// below.
		if (account.ActiveBattleFlagID > -1 && BattleFlagDeactivated != null)
		{
			BattleFlagDeactivated();
		}

		// For a flag that exists in metadata but isn't owned, the method returns false and
		// ActiveBattleFlagID keeps its previous value.
		if (!account.BattleFlags.Contains(id))
			return false;

		// The local active ID and the listeners are updated before the server request is sent. The
		// UI therefore changes whether or not the request later succeeds.
		account.ActiveBattleFlagID = id;

		if (BattleFlagActivated != null)
		{
			BattleFlagActivated();
		}

		GameOperations.RequestActivateBattleFlag(id);
		return true;
	}

	/// <summary>
	/// Gets the account's active battle flag.
	/// </summary>
	public static BattleFlag ActiveBattleFlag
	{
		get
		{
			// Yields null whenever the stored active ID is not in the owned list, which covers the
			// -1 "none" value, so callers must handle null.
			if (!HasBattleFlag(account.ActiveBattleFlagID))
				return null;
			return GetBattleFlag(account.ActiveBattleFlagID);
		}
	}

	/// <summary>
	/// Gets the Battle Flag with the specified Flag ID.
	/// </summary>
	/// <param name="flagId"></param>
	/// <returns></returns>
	public static BattleFlag GetBattleFlag(int flagId)
	{
		// The lookup covers every flag defined in game data, owned or not. Callers such as
		// ActivateBattleFlag do their own ownership checks.
		if (!GameMetadata.BattleFlags.ContainsKey(flagId))
		{
			Debug.LogError("Account.GetBattleFlag : Invalid Battle Flag ID[" + flagId + "] - Account contains no Battle Flag with this ID.");
			return null;
		}

		return GameMetadata.BattleFlags[flagId];
	}

	/// <summary>
	/// Purchases the specified battle flag.
	/// </summary>
	/// <param name="id"></param>
	public static bool PurchaseBattleFlag(int id)
	{
		if (!GameMetadata.BattleFlags.ContainsKey(id))
		{
			Debug.LogError("Account.PurchaseBattleFlag : Invalid BattleFlag ID [" + id.ToString() + "]");
			return false;
		}

		var flag = GameMetadata.BattleFlags[id];

		// Owning the flag already shows a localized alert and charges nothing.
		if (BattleFlags.Contains(id))
		{
			ModalPushAlert.ShowAlert(Localization.GetString(3404));
			return false;
		}

		// The metadata price passes through sale adjustments. A gold flag gets only the flag-gold
		// sale. Any other currency gets the flag-gem sale and then the all-gems sale on top of
		// that result, so two active gem sales stack. For example, 100 adjusted by the first sale
		// feeds its result into the second.
		var cost = flag.PurchaseCost;

        if(flag.CurrencyTypeID == CurrencyTypes.Gold)
        {
            cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.BattleFlagGold, cost, flag.BattleFlagID);
        }
        else
        {
            cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.BattleFlagGems, cost, flag.BattleFlagID);
            cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.AllGems, cost);
        }

		// A cost of zero or less after the sales makes the flag free: no balance check, no
		// deduction, and the same grant path as a paid flag.
		if (cost > 0)
		{
			// If the balance is too low, a localized "not enough" alert is shown for that
			// currency. Only gem-priced flags also open the gem offer, priced at the
			// shortfall-independent full cost.
			if (!ins.CanPurchase(flag.CurrencyTypeID, cost))
			{
				ModalPushAlert.ShowAlert(Localization.GetString(2385, DisplayUtils.GetCurrencyIcon(flag.CurrencyTypeID)));

				if (flag.CurrencyTypeID == CurrencyTypes.Gems)
				{
					ModalGemOffer.Show(cost);
				}

				return false;
			}

			// The currency is deducted locally before ownership is granted, so the flag is never
			// granted without the charge when cost is positive.
			ins.Purchase(flag.CurrencyTypeID, cost);
		}

		// Ownership must be added before ActivateBattleFlag runs below, because activation returns
		// false for flags not in this list.
		account.BattleFlags.Add(flag.BattleFlagID);

		if (BattleFlagAdded != null)
		{
			BattleFlagAdded(flag.BattleFlagID);
		}

		// The confirmation alert shows the adjusted cost, not the metadata price.
		ModalPushAlert.ShowAlert(Localization.GetString(3405, Localization.GetString(flag.NameId), cost, DisplayUtils.GetCurrencyIcon(flag.CurrencyTypeID)));
		GameOperations.RequestPurchaseBattleFlag(flag.BattleFlagID);
		// Activation sends its own server request, separate from the purchase request just above,
		// so a successful purchase produces two requests.
		ActivateBattleFlag(flag.BattleFlagID);
		return true;
	}

	/// <summary>
	/// Adds a free Battle Flag to the account.
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	public static bool AddBattleFlag(int id)
	{
		// Grants a flag with no cost. Unlike PurchaseBattleFlag it sends no server request and
		// does not activate the flag.
		if (!GameMetadata.BattleFlags.ContainsKey(id))
		{
			Debug.LogError("Account.PurchaseBattleFlag : Invalid BattleFlag ID [" + id.ToString() + "]");
			return false;
		}

		var flag = GameMetadata.BattleFlags[id];

		// A duplicate grant returns false silently, with no alert, so repeat calls stay harmless.
		if (BattleFlags.Contains(id))
		{
			return false;
		}

		account.BattleFlags.Add(flag.BattleFlagID);

		if (BattleFlagAdded != null)
		{
			BattleFlagAdded(flag.BattleFlagID);
		}

		ModalPushAlert.ShowAlert(Localization.GetString(3406, Localization.GetString(flag.NameId)));
		return true;
	}
	#endregion Battle Flags

	////////////////////////////////////////////////
	// Gold
	////////////////////////////////////////////////
	#region Gold

	public static bool PurchaseGold(float ratio)
	{
		// The gold granted is derived from the storage ratio. The gem price is then converted from
		// that amount and adjusted by the GOLD_FILL sale type, so the price follows the ratio.
		int goldAmount = account.GetGoldStorageAmount(ratio);

        // The gem price is derived from the gold amount, so a larger ratio yields both more gold
        // and a higher price before the sale adjustment.
        int cost = DataUtils.ConvertGoldToGems(goldAmount, false);

        cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.GOLD_FILL, cost);

        // When the sale brings the cost to zero or below, the gold is granted without touching
        // gems.
        if (cost > 0)
		{
			if (!ins.CanPurchase(CurrencyTypes.Gems, cost))
			{
				ModalPushAlert.ShowAlert(Localization.GetString(2385, DisplayUtils.GetCurrencyIcon(CurrencyTypes.Gems)));
				ModalGemOffer.Show(cost);
				return false;
			}

			ins.Purchase(CurrencyTypes.Gems, cost);
		}

		// The local gold balance is raised by the computed amount, but the server request carries
		// only the ratio, so the server works out its own amount from it.
		Gold += goldAmount;
		GameOperations.RequestPurchaseGold(ratio);

		return true;
	}
	#endregion Gold

	////////////////////////////////////////////////
	// Shop
	////////////////////////////////////////////////
	#region Shop
	void Init_Shop()
	{
		// When the saved active flag is still owned, ActivateBattleFlag returns at its "already
		// active" check, so startup sends no request in this case.
		if (HasBattleFlag(account.ActiveBattleFlagID))
		{
			ActivateBattleFlag(account.ActiveBattleFlagID);
		}
		else
		{
			// Otherwise flag 1 is the fallback. If the account doesn't own flag 1, activation
			// returns false and ActiveBattleFlagID is left as it was.
			ActivateBattleFlag(1);
		}
	}

	void Reset_Shop()
	{

	}
	#endregion Shop

	////////////////////////////////////////////////
	// Social System
	////////////////////////////////////////////////
	#region Social System

	#region Core
	// Events
	public static event Action ChatLogReceived;
	/// <summary>
	/// The single-item events carry the new entry. The events without arguments signal that a whole
	/// collection changed, and listeners are expected to re-read it.
	/// </summary>
	public static event Action<ChatMessage> ChatMessageReceived;
	public static event Action ChatInboxReceived;
	public static event Action<GameMessage> PrivateMessageReceived;
	public static event Action PendingGiftChestsReceived;
	public static event Action<DailyGiftItem> PendingGiftChestReceived;
	public static event Action FriendsListModified;


	/// <summary>
	/// The chat log is keyed by the server's numeric MessageId. The inbox below uses string IDs so
	/// that locally created private messages can share it.
	/// </summary>
	public static Dictionary<long, ChatMessage> ChatLog
	{
		get
		{
			return ins.chatLog;
		}
	}

	public static Dictionary<string, GameMessage> ChatInbox
	{
		get
		{
			return ins.chatInbox;
		}
	}

	public static Dictionary<long, DailyGiftItem> GiftChests
	{
		get
		{
            // Before ins or its dictionary exists, the getter returns a fresh empty dictionary
            // each time. Writes made to that copy are lost.
            if (ins == null || ins.giftChests == null)
            {
                return new Dictionary<long, DailyGiftItem>();
            }

			return ins.giftChests;
		}
	}

	void Init_Social()
	{
		// These are instance handlers on this object. Calling Init_Social twice would subscribe
		// each handler twice and apply every server push twice.
		GameOperations.OnChatLogReceived += OnChatLogReceived;
		GameOperations.OnChatMessageReceived += OnChatMessageReceived;
		GameOperations.OnChatMessageSent += OnSendChatMessageSuccess;
		GameOperations.OnChatInboxReceived += OnChatInboxReceived;
		GameOperations.OnPrivateMessageReceived += OnPrivateMessageReceived;
		GameOperations.OnPrivateMessageSent += OnSendPrivateMessageSuccess;
		GameOperations.OnPrivateMessageMarkedAsRead += OnPrivateMessageMarkedAsRead;
		GameOperations.OnDailyGiftsReceived += OnPendingGiftChestsReceived;
		GameOperations.OnDailyGiftNotification += OnPendingGiftChestReceived;
		GameOperations.OnRequestFriendListReceived += OnRequestFriendListReceived;
		GameOperations.OnFriendRequestSent += OnFriendRequestSent;
		GameOperations.OnFriendRequestFailed += OnFriendRequestFailed;
		GameOperations.OnFriendRequestReceived += OnFriendRequestReceived;
		GameOperations.OnFriendRequestAccepted += OnFriendRequestAccepted;
		GameOperations.OnFriendRequestRejected += OnFriendRequestRejected;
		GameOperations.OnFriendRequestCanceled += OnFriendRequestCanceled;
		GameOperations.OnFriendRemoved += OnFriendRemoved;
		GameOperations.OnReportAbuseSuccess += OnReportAbuseSuccess;
		GameOperations.OnFriendOnlineStatusChanged += OnFriendOnlineStatusChanged;
		GameOperations.OnFriendIgnored += OnFriendIgnored;
		GameOperations.OnFriendStatsUpdated += OnFriendStatsUpdated;

		// The friend list is requested only after the handlers are attached, so the reply reaches
		// OnRequestFriendListReceived.
		GameOperations.RequestFriendList();
	}

	/// <summary>
	/// Sends the specified public chat message, if it isn't empty.
	/// </summary>
	/// <param name="message"></param>
	public static void SubmitChatMessage(string message)
	{
		// An empty string is dropped without a request.
		if (message.Length == 0)
		{
			return;
		}

		var messageToSend = new ChatMessage()
		{
			Message = DisplayUtils.CensorMessage(message),
			MessageLanguageId = Localization.CurrentLanguage
		};

		// Nothing is added to chatLog here. The log changes only when a message arrives through
		// OnChatMessageReceived.
		GameOperations.RequestSendChatMessage(messageToSend);
	}

	private void OnChatLogReceived(List<ChatMessage> messages)
	{
		// A received log replaces the local one entirely. Each text is censored before storage,
		// and if the server list repeats an ID, the first copy is kept.
		HasReceivedChatLog = true;
		chatLog.Clear();

		foreach (ChatMessage message in messages)
		{
			message.Message = DisplayUtils.CensorMessage(message.Message);

			if (!chatLog.ContainsKey(message.MessageId))
			{
				chatLog.Add(message.MessageId, message);
			}
		}

		if (ChatLogReceived != null)
			ChatLogReceived();
	}

	private void OnChatMessageReceived(ChatMessage message)
	{
		// A message already in the log is ignored before censoring, so the stored copy stays
		// unchanged and no event is raised.
		if (chatLog.ContainsKey(message.MessageId))
		{
			return;
		}

		message.Message = DisplayUtils.CensorMessage(message.Message);

		chatLog.Add(message.MessageId, message);

		if (ChatMessageReceived != null)
			ChatMessageReceived(message);
	}

	private void OnChatInboxReceived(List<GameMessage> messages)
	{
		// Works like the chat log reload: the inbox is fully replaced, texts are censored, and the
		// first copy wins on a repeated ID.
		HasReceivedChatInbox = true;
		chatInbox.Clear();

		foreach (GameMessage message in messages)
		{
			message.Message = DisplayUtils.CensorMessage(message.Message);

			if (!chatInbox.ContainsKey(message.MessageId))
			{
				
				chatInbox.Add(message.MessageId, message);
			}
		}

		if (ChatInboxReceived != null)
			ChatInboxReceived();
	}

	private void OnPrivateMessageReceived(GameMessage message)
	{
		// Duplicate pushes are dropped, which keeps a locally created private message from being
		// replaced by a pushed message with the same ID.
		if (chatInbox.ContainsKey(message.MessageId))
		{
			return;
		}

		message.Message = DisplayUtils.CensorMessage(message.Message);

		chatInbox.Add(message.MessageId, message);

		if (PrivateMessageReceived != null)
			PrivateMessageReceived(message);
	}

	private void OnPendingGiftChestsReceived(List<DailyGiftItem> chests)
	{
		HasReceivedGiftChests = true;
		// The full chest list from the server replaces all local chests before the collection
		// event fires.
		giftChests.Clear();

		foreach (DailyGiftItem item in chests)
		{
			giftChests.Add(item.DailyGiftID, item);
		}

		if (PendingGiftChestsReceived != null)
			PendingGiftChestsReceived();
	}

	private void OnPendingGiftChestReceived(DailyGiftItem chest)
	{
		// A single chest push is ignored if that DailyGiftID is already pending, so no second
		// event fires.
		if (giftChests.ContainsKey(chest.DailyGiftID))
		{
			return;
		}

		giftChests.Add(chest.DailyGiftID, chest);

		if (PendingGiftChestReceived != null)
			PendingGiftChestReceived(chest);
	}

	private void OnSendChatMessageSuccess()
	{
	}

	private void OnSendPrivateMessageSuccess()
	{
	}

	private void OnPrivateMessageMarkedAsRead(int messageId)
	{
	}

	private void OnReportAbuseSuccess()
	{
	}

	private static int FakeMessageId
	{
		get
		{
			// Each read lowers the counter by one and returns the new value. Successive local
			// messages therefore get distinct IDs for as long as _fakeIdBase isn't changed
			// elsewhere.
			_fakeIdBase -= 1;
			return _fakeIdBase;
		}
	}
	#endregion Core

	#region Friend List
	/// <summary>
	/// Gets or sets the Account's Friend List.
	/// </summary>
	public static Dictionary<int, Friendship> FriendList
	{
		get
		{
			return ins.friendList;
		}

		// Assigning replaces the dictionary object itself. Handlers write through ins.friendList,
		// so later updates go into whatever dictionary was last assigned.
		set
		{
			ins.friendList = value;
		}
	}

	/// <summary>
	/// Sends a friend request to the specified AccountId, if an account with that Id exists.
	/// </summary>
	/// <param name="accountRefId"></param>
	public static void SendFriendRequest(int accountRefId)
	{
		// Sending a request to yourself is stopped with an alert before any list lookup.
		if (accountRefId == AccountID)
		{
			ModalPushAlert.ShowAlert(Localization.GetString(3280));
			return;
		}

		// Existing Friend, SocialFriend and Requested entries block the request. Any other entry
		// type, or no entry at all, falls through to the server request.
		if (FriendList.ContainsKey(accountRefId))
		{
			var friend = FriendList[accountRefId];
			if (friend.FriendshipType == FriendshipTypes.Friend)
			{
				ModalPushAlert.ShowAlert(Localization.GetString(3281));
				Debug.LogError("Account.SendFriendRequest : Invalid AccountRefId [" + accountRefId.ToString() + "] - This account is already a friend.");
				return;
			}
			else if (friend.FriendshipType == FriendshipTypes.SocialFriend)
			{
				ModalPushAlert.ShowAlert(Localization.GetString(3281));
				Debug.LogError("Account.SendFriendRequest : Invalid AccountRefId [" + accountRefId.ToString() + "] - This account is already a friend.");
				return;
			}
			else if (friend.FriendshipType == FriendshipTypes.Requested)
			{
				ModalPushAlert.ShowAlert(Localization.GetString(3282));
				Debug.LogError("Account.SendFriendRequest : Account [" + accountRefId.ToString() + "] already is a pending friend request.");
				return;
			}
		}

		// No local entry is created here. OnFriendRequestSent inserts or replaces it when the
		// server confirms.
		GameOperations.RequestSendFriendRequest(accountRefId);
	}

	/// <summary>
	/// Cancels the specified friend request if such a request exists.
	/// </summary>
	/// <param name="accountRefId"></param>
	public static void CancelFriendRequest(int accountRefId)
	{
		if (!FriendList.ContainsKey(accountRefId))
		{
			Debug.LogError("Account.CancelFriendRequest : Invalid AccountRefId [" + accountRefId.ToString() + "] - No Account with this ID exists on Friends List.");
			return;
		}

		// Only Pending entries can be canceled. Requested entries go through AcceptFriendRequest
		// or RejectFriendRequest instead.
		if (FriendList[accountRefId].FriendshipType != FriendshipTypes.Pending)
		{
			Debug.LogError("Account.CancelFriendRequest : Account [" + accountRefId.ToString() + "] is not a pending friend request.");
			return;
		}

		// The entry is removed and listeners are told before the server request goes out, so the
		// UI drops it immediately.
		FriendList.Remove(accountRefId);

		if (FriendsListModified != null)
			FriendsListModified();

		GameOperations.RequestCancelFriendRequest(accountRefId);
	}

	/// <summary>
	/// Accepts the specified friend request if such a request exists.
	/// </summary>
	/// <param name="accountRefId"></param>
	public static void AcceptFriendRequest(int accountRefId)
	{
		if (!FriendList.ContainsKey(accountRefId))
		{
			Debug.LogError("Account.AcceptFriendRequest : Invalid AccountRefId [" + accountRefId.ToString() + "] - No Account with this ID exists on Friends List.");
			return;
		}

		if (FriendList[accountRefId].FriendshipType != FriendshipTypes.Requested)
		{
			Debug.LogError("Account.AcceptFriendRequest : Account [" + accountRefId.ToString() + "] is not a pending friend request.");
			return;
		}

		// Only Friend and SocialFriend entries count toward the cap, and null entries are skipped.
		// With 99 friends accepting proceeds, while with 100 an alert is shown and nothing is
		// sent.
		int numFriends = FriendList.Values.Where(delegate(Friendship f) { return f != null && (f.FriendshipType == FriendshipTypes.Friend || f.FriendshipType == FriendshipTypes.SocialFriend); }).Count();
		if (numFriends >= 100)
		{
			ModalAlert.ShowAlert(Localization.GetString(4910), Localization.GetString(3387));
			return;
		}

		// Listeners are notified while the entry still has type Requested. The entry changes only
		// when OnFriendRequestAccepted replaces it with the server's copy.
		if (FriendsListModified != null)
		{
			FriendsListModified();
		}

		GameOperations.RequestAcceptFriendRequest(accountRefId);
	}

	/// <summary>
	/// Rejects the specified friend request if such a request exists.
	/// </summary>
	/// <param name="accountRefId"></param>
	public static void RejectFriendRequest(int accountRefId)
	{
		if (!FriendList.ContainsKey(accountRefId))
		{
			Debug.LogError("Account.RejectFriendRequest : Invalid AccountRefId [" + accountRefId.ToString() + "] - No Account with this ID exists on Friends List.");
			return;
		}

		if (FriendList[accountRefId].FriendshipType != FriendshipTypes.Requested)
		{
			Debug.LogError("Account.RejectFriendRequest : Account [" + accountRefId.ToString() + "] is not a pending friend request.");
			return;
		}

		// Rejection follows the same order as cancel: local removal, then the event, then the
		// request.
		FriendList.Remove(accountRefId);

		if (FriendsListModified != null)
			FriendsListModified();

		GameOperations.RequestRejectFriendRequest(accountRefId);
	}

	/// <summary>
	/// Removes the specified friend from the account's friends list if the specified friend exists on the friends list.
	/// </summary>
	/// <param name="accountRefId"></param>
	public static void RemoveFriend(int accountRefId)
	{
		if (!FriendList.ContainsKey(accountRefId))
		{
			Debug.LogError("Account.RemoveFriend : Invalid AccountRefId [" + accountRefId.ToString() + "] - No Account with this ID exists on Friends List.");
			return;
		}

		// Only plain Friend entries can be removed here. SocialFriend entries get their own log
		// message, and every other type is refused.
		if (FriendList[accountRefId].FriendshipType != FriendshipTypes.Friend)
		{
            if (FriendList[accountRefId].FriendshipType == FriendshipTypes.SocialFriend)
            {
                Debug.LogError("Account.RemoveFriend : Account [" + accountRefId.ToString() + "] is not a removable friend (Bound by Social System).");
            }
            else
            {
                Debug.LogError("Account.RemoveFriend : Account [" + accountRefId.ToString() + "] is not a friend.");
            }
            
			return;
		}

		// Removal happens locally before the request, so OnFriendRemoved later finds nothing to
		// remove but still raises the event.
		FriendList.Remove(accountRefId);

		if (FriendsListModified != null)
			FriendsListModified();

		GameOperations.RequestRemoveFriend(accountRefId);
	}

	/// <summary>
	/// Sends a private message to the specified account if that account is a friend, or if the sender is a moderator. If the specified account is not a friend, or the sender is
	/// not a moderator, no message is sent.
	/// </summary>
	/// <param name="accountRefId"></param>
	/// <param name="message"></param>
	public static void SendPrivateMessage(int accountRefId, string message)
	{
		// Moderators and admins skip the friend check and can message any account ID. Everyone
		// else needs a Friend or SocialFriend entry.
		if (!AuthManager.IsModOrAdmin)
		{
			if (!FriendList.ContainsKey(accountRefId))
			{
				Debug.LogError("Account.SendPrivateMessage : Invalid AccountRefId[" + accountRefId.ToString() + "] - No Account with this ID exists on Friends List.");
				return;
			}

			if (FriendList[accountRefId].FriendshipType != FriendshipTypes.Friend && FriendList[accountRefId].FriendshipType != FriendshipTypes.SocialFriend)
			{
				Debug.LogError("Account.SendPrivateMessage : Private messages may only be sent to Friends.");
				return;
			}
		}

		// A local copy of the outgoing message is built so the sender sees it immediately. It
		// carries a fake ID and type, and the sender's own ID and name as source.
		var gameMessage = new GameMessage();
		gameMessage.DestinationId = accountRefId;
		gameMessage.Message = DisplayUtils.CensorMessage(message);
		gameMessage.MessageLanguageId = Localization.CurrentLanguage;
		gameMessage.MessageId = FakeMessageId.ToString();
		gameMessage.MessageType = MessageTypes.FakePrivateMessage;
		gameMessage.SourceId = AccountID;
		gameMessage.SourceName = DisplayName;
		gameMessage.SourceNameLanguageId = DisplayNameLanguageId;
		gameMessage.Timestamp = ServerTime.Now;

		// Adding the local copy to the inbox and raising PrivateMessageReceived makes it look like
		// any incoming message to listeners.
		ChatInbox.Add(gameMessage.MessageId, gameMessage);

		ModalPushAlert.ShowAlert(Localization.GetString(3390));
		if (PrivateMessageReceived != null)
			PrivateMessageReceived(gameMessage);

        // The raw text is censored again for the request, separately from the copy stored above.
        GameOperations.RequestSendPrivateMessage(accountRefId, DisplayUtils.CensorMessage(message));
	}

	/// <summary>
	/// Marks the private message with the specified messageId as "read". This has no effect if there is no message with that messageId, or the message has
	/// already been marked as "read".
	/// </summary>
	/// <param name="messageId"></param>
	public static void MarkMessageAsRead(string messageId)
	{
		if (!ins.chatInbox.ContainsKey(messageId))
		{
			Debug.LogError("Account.MarkMessageAsRead : Invalid Message Id[" + messageId + "] - Inbox contains no message with that Id.");
			return;
		}

		// A message that is already read returns without a second request, which makes repeat
		// calls cheap.
		if (ins.chatInbox[messageId].HasViewed)
		{
			return;
		}

		// The flag is set locally first, so the UI reflects the read state even before the server
		// acknowledges it.
		ins.chatInbox[messageId].HasViewed = true;
		GameOperations.RequestMarkPrivateMessageAsRead(messageId);
	}

	/// <summary>
	/// Removes the message with the specified messageId and requests its deletion, if the specified message exists.
	/// </summary>
	/// <param name="messageId"></param>
	public static void DeletePrivateMessage(string messageId)
	{
		if (!ins.chatInbox.ContainsKey(messageId))
		{
			Debug.LogError("Account.DeletePrivateMessage : Invalid Message Id[" + messageId + "] - Inbox contains no message with that Id.");
			return;
		}

		ins.chatInbox.Remove(messageId);

		// Deleting one message raises the whole-inbox event, so listeners rebuild from ChatInbox
		// instead of receiving the removed item.
		if (ChatInboxReceived != null)
			ChatInboxReceived();

		GameOperations.RequestDeletePrivateMessage(messageId);
	}

	/// <summary>
	/// Requests that the server handle an Abuse Report against the specified account.
	/// </summary>
	/// <param name="accountRefId"></param>
	public static void ReportAbuse(int accountRefId)
	{
		GameOperations.RequestReportAbuse(accountRefId);
	}

	/// <summary>
	/// Stop ignoring the specified account, if it is being ignored.
	/// </summary>
	/// <param name="accountRefId"></param>
	public static void StopIgnoringAccount(int accountRefId)
	{
		if (!FriendList.ContainsKey(accountRefId))
		{
			Debug.LogError("Account.StopIgnoringAccount : Invalid AccountRefId [" + accountRefId.ToString() + "] - No Account with this ID exists on Friends List.");
			return;
		}

		// Only Ignoring entries qualify. The entry is then removed outright rather than restored
		// to an earlier friendship type.
		if (FriendList[accountRefId].FriendshipType != FriendshipTypes.Ignoring)
		{
			Debug.LogError("Account.StopIgnoringAccount : Cannot stop ignoring an account that isn't being ignored.");
			return;
		}

		FriendList.Remove(accountRefId);

		if (FriendsListModified != null)
			FriendsListModified();

		GameOperations.RequestStopIgnoringAccount(accountRefId);
	}

	/// <summary>
	/// Sends a gift chest to the specified account, as long as that account is a friend.
	/// </summary>
	/// <param name="accountRefId"></param>
	public static void SendGiftChest(int accountRefId)
	{
		// Moderators and admins skip every check below, including the daily availability check,
		// and never stamp LastDailyGiftSent.
		if (!AuthManager.IsModOrAdmin)
		{
			if (!FriendList.ContainsKey(accountRefId))
			{
				// An account that isn't on the list returns silently, without a log or an alert.
				return;
			}
			var friend = FriendList[accountRefId];
			// Requested and Ignoring entries are refused. Friend, SocialFriend and Pending entries
			// continue to the availability check.
			if (friend.FriendshipType == FriendshipTypes.Requested)
			{
				Debug.LogError("Account.SendGiftChest : Invalid AccountRefId [" + accountRefId.ToString() + "] - This account is already a friend.");
				return;
			}
			else if (friend.FriendshipType == FriendshipTypes.Ignoring)
			{
				Debug.LogError("Account.SendGiftChest : Invalid AccountRefId [" + accountRefId.ToString() + "] - This account is already a friend.");
				return;
			}

			// When no gift chest is available, a localized alert is shown and nothing is sent.
			if (!account.GiftChestAvailable)
			{
				ModalAlert.ShowAlert(Localization.GetString(3391), Localization.GetString(3392), Localization.GetString(Localization.CommonStrings.Okay));
				return;
			}
			// The send time is stamped locally before the request, which presumably feeds
			// GiftChestAvailable on the next attempt.
			account.LastDailyGiftSent = ServerTime.Now;
			ModalPushAlert.ShowAlert(Localization.GetString(3394));
		}
		else
		{
			ModalPushAlert.ShowAlert(Localization.GetString(3395, accountRefId));
		}

		GameOperations.RequestSendGiftChest(accountRefId);
	}

	/// <summary>
	/// Sends an admin chest to the specified account, if the account sending the chest is a mod or an admin.
	/// </summary>
	/// <param name="accountRefId"></param>
	public static void SendAdminChest(int accountRefId)
	{
		if (!AuthManager.IsModOrAdmin)
		{
			return;
		}

		// Only opens the admin chest dialog for the target. Nothing is sent to the server from
		// this method.
		ModalAdminChest.Show(accountRefId);
	}

	/// <summary>
	/// Opens the Chest with the specified Chest Id, if that Chest is in the Account's Gift Chest List.
	/// </summary>
	/// <param name="chestId"></param>
	public static void RedeemGiftChest(long chestId, Action callbackHandler = null)
	{
		// An unknown chest ID returns silently, and callbackHandler is never invoked in that case.
		if (!ins.giftChests.ContainsKey(chestId))
		{
			return;
		}

		// The chest is removed locally and the whole-collection event fires before the redeem
		// request. The callback is passed only to that request.
		ins.giftChests.Remove(chestId);

		if (PendingGiftChestsReceived != null)
			PendingGiftChestsReceived();

		GameOperations.RequestRedeemDailyGift(chestId, callbackHandler);
	}

	private void OnRequestFriendListReceived(List<Friendship> friends)
	{
		Debug.LogFormat("Friends ??? [{0}]", friends.Count);
		// A received friend list fully replaces the local one, keyed by AccountID, and then a
		// single modification event fires.
		friendList.Clear();

		foreach (Friendship friend in friends)
		{
			friendList.Add(friend.AccountID, friend);
		}

		Debug.LogFormat("Friendships : [{0}]", friendList.Count);

		if (FriendsListModified != null)
			FriendsListModified();
	}

	private void OnFriendRequestSent(Friendship friend)
	{
		// Sent, received and ignored friendships are upserted: a new entry is added, or an
		// existing one for that AccountID is overwritten.
		if (!friendList.ContainsKey(friend.AccountID))
		{
			friendList.Add(friend.AccountID, friend);
		}
		else
		{
			friendList[friend.AccountID] = friend;
		}

		if (FriendsListModified != null)
			FriendsListModified();
	}

	private void OnFriendRequestFailed(int accountRefId)
	{
	}

	private void OnFriendRequestReceived(Friendship friend)
	{
		// At the 100-friend cap an incoming request is rejected on the server straight away. It is
		// never stored and no event fires.
		int numFriends = friendList.Values.Where(delegate(Friendship f) { return f != null && (f.FriendshipType == FriendshipTypes.Friend || f.FriendshipType == FriendshipTypes.SocialFriend); }).Count();
		if (numFriends >= 100)
		{
			GameOperations.RequestRejectFriendRequest(friend.AccountID);
			return;
		}

		if (!friendList.ContainsKey(friend.AccountID))
		{
			friendList.Add(friend.AccountID, friend);
		}
		else
		{
			friendList[friend.AccountID] = friend;
		}

		if (FriendsListModified != null)
			FriendsListModified();
	}

	private void OnFriendRequestAccepted(Friendship friend)
	{
		// Only an existing entry is replaced with the accepted friendship. The event fires even
		// when no entry was found.
		if (friendList.ContainsKey(friend.AccountID))
		{
			friendList[friend.AccountID] = friend;
		}

		if (FriendsListModified != null)
			FriendsListModified();
	}

	private void OnFriendRequestRejected(int accountRefId)
	{
		// Rejected, canceled and removed callbacks all drop the entry if it is present and always
		// raise the event, even after a local removal has already happened.
		if (friendList.ContainsKey(accountRefId))
		{
			friendList.Remove(accountRefId);
		}

		if (FriendsListModified != null)
			FriendsListModified();
	}

	private void OnFriendRequestCanceled(int accountRefId)
	{
		if (friendList.ContainsKey(accountRefId))
		{
			friendList.Remove(accountRefId);
		}

		if (FriendsListModified != null)
			FriendsListModified();
	}

	private void OnFriendRemoved(int accountRefId)
	{
		if (friendList.ContainsKey(accountRefId))
		{
			friendList.Remove(accountRefId);
		}

		if (FriendsListModified != null)
			FriendsListModified();
	}

	private void OnFriendOnlineStatusChanged(int accountRefId, bool isOnline)
	{
		if (!friendList.ContainsKey(accountRefId))
		{
			return;
		}

		// The stored Friendship object is changed in place, so anyone holding a reference to it
		// sees the new online state.
		var friend = friendList[accountRefId];
		friend.IsOnline = isOnline;

		if (isOnline)
		{
			Debug.Log("Server Response: Account[" + accountRefId.ToString() + "] has come Online.");
		}
		else
		{
			Debug.Log("Server Response: Account[" + accountRefId.ToString() + "] has gone Offline.");
		}

		if (FriendsListModified != null)
			FriendsListModified();
	}

	private void OnFriendIgnored(Friendship friend)
	{
		if (!friendList.ContainsKey(friend.AccountID))
		{
			friendList.Add(friend.AccountID, friend);
		}
		else
		{
			friendList[friend.AccountID] = friend;
		}

		if (FriendsListModified != null)
			FriendsListModified();
	}

	private void OnFriendStatsUpdated(FriendStatsInfo stats)
	{
		// Stats for accounts not on the list are ignored, and no event is raised for them.
		if (!friendList.ContainsKey(stats.AccountID))
		{
			return;
		}

		friendList[stats.AccountID].Stats = stats;

		if (FriendsListModified != null)
			FriendsListModified();
	}
	#endregion Friend List

	public static int ActiveEmotePackage
	{
		get
		{
			// With no account loaded, or a stored value of zero or less, emote package 1 is
			// reported. A stored 3 is returned as 3.
			if (account == null || account.ActiveEmotePackage <= 0)
			{
				return 1;
			}

			return account.ActiveEmotePackage;
		}
	}
	#endregion Social System
}
