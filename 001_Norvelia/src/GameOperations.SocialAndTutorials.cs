/*
 * Builds and queues client requests for chat, private messages, friends, gift chests,
 * refer-a-friend codes, tutorials, starting characters and world-event battles, and handles the
 * matching server replies. Each request method fills a ClientOperationItem with an op code,
 * Immediate priority and, where needed, a serialized payload, then hands it to
 * GameOperationsManager.EnqueueClient. Server-op handlers deserialize sOp.data and pass the result
 * to a static event, an open modal or the account. RequestRedeemDailyGift and
 * DailyChestRedeemedServerOp share onGiftChestRedeemedHandler: the request stores a callback and
 * the reply passes it to ModalChest.Show and then clears it. The redeem request must therefore
 * come before its reply for the callback to reach the chest.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TorlaNex.Social.Models;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public static partial class GameOperations {

    #region Daily Gifts
	/// <summary>
	/// The server operation that response to a request for daily gifts
	/// </summary>
	public static void DailyGiftsReceivedServerOp(ServerOperationItemModel sOp)
	{
		// The payload is deserialized only when something is subscribed. With no listener, the
		// server's data is dropped without being parsed.
		if (OnDailyGiftsReceived != null) {
			// The result goes to listeners as is. If deserialization yields null, subscribers
			// receive null rather than an empty list.
			List<DailyGiftItem> list = DeserializeOp<List<DailyGiftItem>>(sOp.data);
			OnDailyGiftsReceived(list);
		}
	}

	/// <summary>
	/// Server op that answers if there are 	daily gifts pending
	/// </summary>
	public static void DailyGiftNotificationServerOp(ServerOperationItemModel sOp)
	{
		if (OnDailyGiftNotification != null) {
			// This follows the same subscriber-first check as the gift list handler, but it parses
			// a single gift instead of a list.
			DailyGiftItem gift = DeserializeOp<DailyGiftItem>(sOp.data);
			OnDailyGiftNotification(gift);
		}
	}

	/// <summary>
	/// Shows the chest of a redeemed daily gift
	/// </summary>
	public static void DailyChestRedeemedServerOp(ServerOperationItemModel sOp)
	{
		// Unlike the other handlers, this always runs whether or not anyone listens, because
		// showing the chest is its whole job.
		RedeemedDailyGiftItem gift = DeserializeOp<RedeemedDailyGiftItem>(sOp.data);
		// The callback passed here is the one that RequestRedeemDailyGift stored earlier in this
		// class.
		ModalChest.Show(gift,onGiftChestRedeemedHandler);
		// The callback is cleared so it serves one redeem only. A later reply with no new request
		// shows the chest with a null handler.
		onGiftChestRedeemedHandler = null;
	}

	#endregion

    #region Refer A Friend

    public static void ReferAFriendRequestResponseServerOp(ServerOperationItemModel sOp)
    {
        // The reply goes only to the code-entry modal that is currently open. If that modal has
        // closed, the response is parsed and then discarded.
        ReferAFriendResponse response = DeserializeOp<ReferAFriendResponse>(sOp.data);
        if (ModalEnterReferAFriendCode.ActiveInstance != null) {
            ModalEnterReferAFriendCode.ActiveInstance.CodeResponseReceived(response);
        }
    }

    #endregion

#region Chat

	/// <summary>
	/// Request the chat log
	/// </summary>
	public static void RequestChatLog()
	{
		// There is no payload, so the op code alone tells the server what is wanted.
		ClientOperationItem opModel = new ClientOperationItem ();
		opModel.op = GameClientOps.GetChatLog;
		opModel.priority = GameOpPriorities.Immediate;
		GameOperationsManager.EnqueueClient (opModel);
	}

	/// <summary>
	/// Sends a message to the chat
	/// </summary>
	public static void RequestSendChatMessage(ChatMessage msg)
	{
		ClientOperationItem opModel = new ClientOperationItem ();
		opModel.op = GameClientOps.SendChatMessage;
		// The caller's ChatMessage is sent whole, with no fields filled in here.
		opModel.data = SerializeOp<ChatMessage>(msg);
		opModel.priority = GameOpPriorities.Immediate;
		GameOperationsManager.EnqueueClient (opModel);
	}

	/// <summary>
	/// Request the user's private message inbox 
	/// </summary>
	public static void RequestChatInbox()
	{
		ClientOperationItem opModel = new ClientOperationItem ();
		opModel.op = GameClientOps.GetChatInbox;
		opModel.priority = GameOpPriorities.Immediate;
		GameOperationsManager.EnqueueClient (opModel);
	}

    /// <summary>
    /// Sends a private message to a player
    /// </summary>
    public static void RequestSendPrivateMessage(int recipientId, string text)
    {
        // The GameMessage is built here, so callers pass only the recipient and text. The language
        // is read from Localization.CurrentLanguage at send time, and the type is always
        // PrivateMessage.
        GameMessage msg = new GameMessage();
        msg.DestinationId = recipientId;
        msg.Message = text;
        msg.MessageLanguageId = Localization.CurrentLanguage;
        msg.MessageType = MessageTypes.PrivateMessage;

        ClientOperationItem opModel = new ClientOperationItem ();
		opModel.op = GameClientOps.SendPrivateMessage;
		opModel.data = SerializeOp<GameMessage>(msg);
		opModel.priority = GameOpPriorities.Immediate;
		GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Marks a private message as read
    /// </summary>
    public static void RequestMarkPrivateMessageAsRead(string messageId)
    {
        ClientOperationItem opModel = new ClientOperationItem ();
		opModel.op = GameClientOps.MarkPrivateMessageRead;
		// The message id travels as a serialized string. The mark-read and delete operations share
		// this payload shape and differ only in op code.
		opModel.data = SerializeOp<string>(messageId);
		opModel.priority = GameOpPriorities.Immediate;
		GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Deletes a private message
    /// </summary>
    public static void RequestDeletePrivateMessage(string messageId)
    {
        ClientOperationItem opModel = new ClientOperationItem ();
		opModel.op = GameClientOps.DeletePrivateMessage;
		opModel.data = SerializeOp<string>(messageId);
		opModel.priority = GameOpPriorities.Immediate;
		GameOperationsManager.EnqueueClient (opModel);
    }

#endregion

#region Friends

    /// <summary>
    /// Send a friend request to an account
    /// </summary>
    public static void RequestSendFriendRequest(int accountId)
    {
        // All the friend operations below share one shape: a single serialized int account id,
        // with the op code choosing the action. This one's parameter is named accountId, while the
        // others use accountRefId.
        ClientOperationItem opModel = new ClientOperationItem ();
		opModel.op = GameClientOps.SendFriendRequest;
        opModel.data = SerializeOp<int>(accountId);
		opModel.priority = GameOpPriorities.Immediate;
		GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Accepts a friend request from an account
    /// </summary>
    public static void RequestAcceptFriendRequest(int accountRefId)
    {
        ClientOperationItem opModel = new ClientOperationItem ();
		opModel.op = GameClientOps.AcceptFriendRequest;
        opModel.data = SerializeOp<int>(accountRefId);
		opModel.priority = GameOpPriorities.Immediate;
		GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Rejects a friend request from an account
    /// </summary>
    public static void RequestRejectFriendRequest(int accountRefId)
    {
        ClientOperationItem opModel = new ClientOperationItem ();
		opModel.op = GameClientOps.RejectFriendRequest;
        opModel.data = SerializeOp<int>(accountRefId);
		opModel.priority = GameOpPriorities.Immediate;
		GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Cancels a friend request to an account
    /// </summary>
    public static void RequestCancelFriendRequest(int accountRefId)
    {
        ClientOperationItem opModel = new ClientOperationItem ();
		opModel.op = GameClientOps.CancelFriendRequest;
        opModel.data = SerializeOp<int>(accountRefId);
		opModel.priority = GameOpPriorities.Immediate;
		GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Removes a friend
    /// </summary>
    public static void RequestRemoveFriend(int accountRefId)
    {
        ClientOperationItem opModel = new ClientOperationItem ();
		opModel.op = GameClientOps.RemoveFriend;
        opModel.data = SerializeOp<int>(accountRefId);
		opModel.priority = GameOpPriorities.Immediate;
		GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Stops ignoring an account
    /// </summary>
    public static void RequestStopIgnoringAccount(int accountRefId)
    {
        ClientOperationItem opModel = new ClientOperationItem ();
		// The op code used here is StopIgnoringPlayer, which differs from the method's Account
		// wording.
		opModel.op = GameClientOps.StopIgnoringPlayer;
        opModel.data = SerializeOp<int>(accountRefId);
		opModel.priority = GameOpPriorities.Immediate;
		GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Reports an account for abuse
    /// </summary>
    public static void RequestReportAbuse(int accountRefId)
    {
        ClientOperationItem opModel = new ClientOperationItem ();
		// This sends only the account id; no reason or message text is included.
		opModel.op = GameClientOps.ReportAbuse;
        opModel.data = SerializeOp<int>(accountRefId);
		opModel.priority = GameOpPriorities.Immediate;
		GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Request the player's friend list
    /// </summary>
    public static void RequestFriendList()
    {
        ClientOperationItem opModel = new ClientOperationItem ();
		opModel.op = GameClientOps.GetFriendList;
		opModel.priority = GameOpPriorities.Immediate;
		GameOperationsManager.EnqueueClient (opModel);
    }

#endregion

#region Gifts

    /// <summary>
    /// Request the player's pending chests
    /// </summary>
    public static void RequestPendingGiftChests()
    {
        ClientOperationItem opModel = new ClientOperationItem ();
		// The op code sent is RequestPendingDailyGifts, even though the method speaks of chests.
		opModel.op = GameClientOps.RequestPendingDailyGifts;
		opModel.priority = GameOpPriorities.Immediate;
		GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Request a gift chest be sent to a friend
    /// </summary>
    public static void RequestSendGiftChest(int targetAccountID)
    {
        ClientOperationItem opModel = new ClientOperationItem ();
        opModel.op = GameClientOps.SendGiftChest;
		opModel.priority = GameOpPriorities.Immediate;
        // The gift methods serialize through OpSerializer<T>.Serialize directly, while the other
        // requests in this class call SerializeOp.
        opModel.data = OpSerializer<int>.Serialize(targetAccountID);
		GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Request a admin chest
    /// </summary>
    public static void RequestSendAdminChest(AdminChestData data)
    {
        ClientOperationItem opModel = new ClientOperationItem ();
        opModel.op = GameClientOps.SendAdminChest;
		opModel.priority = GameOpPriorities.Immediate;
        // The whole AdminChestData object is serialized as one payload.
        opModel.data = OpSerializer<AdminChestData>.Serialize(data);
		GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Redeems a daily gift and attaches a callback to be executed once it's receieved
    /// </summary>
    public static void RequestRedeemDailyGift(long giftID, Action callbackHandler)
    {
        // The callback is stored before the request is queued, so it is already in place when the
        // redeemed-chest reply arrives. A second call before that reply overwrites the first
        // callback, and only the latest one reaches ModalChest.
        onGiftChestRedeemedHandler = callbackHandler;
        ClientOperationItem opModel = new ClientOperationItem ();
        opModel.op = GameClientOps.RedeemDailyGift;
		opModel.priority = GameOpPriorities.Immediate;
        opModel.data = OpSerializer<long>.Serialize(giftID);
		GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Redeems all the daily gifts
    /// </summary>
    public static void RequestRedeemAllDailyGifts(long maxGiftID)
    {
        ClientOperationItem opModel = new ClientOperationItem ();
        opModel.op = GameClientOps.RedeemAllDailyGifts;
		opModel.priority = GameOpPriorities.Immediate;
        // Only the single maxGiftID value is sent; this client code does not list the individual
        // gifts.
        opModel.data = OpSerializer<long>.Serialize(maxGiftID);
		GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Submits a refer a friend code
    /// </summary>
    public static void SubmitReferAFriendAccount(string code)
    {
        ClientOperationItem opModel = new ClientOperationItem ();
        opModel.op = GameClientOps.ReferAFriendSubmitted;
        // Submitting is the first of two steps; ConfirmReferAFriendAccount later sends the same
        // code string under a separate op code.
        opModel.data = SerializeOp<string>(code);
		opModel.priority = GameOpPriorities.Immediate;
		GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Confirms the account after a 'claim' response
    /// </summary>
    public static void ConfirmReferAFriendAccount(string code)
    {
        ClientOperationItem opModel = new ClientOperationItem ();
        opModel.op = GameClientOps.ReferAFriendSubmissionConfirmed;
        // The payload matches the submit step: the code string alone, serialized.
        opModel.data = SerializeOp<string>(code);
		opModel.priority = GameOpPriorities.Immediate;
		GameOperationsManager.EnqueueClient (opModel);
    }
    #endregion

    #region Starting Characters

    /// <summary>
    /// This event is raised only after the account's character list has been replaced, so handlers
    /// can read the new list.
    /// </summary>
    public static event Action OnStartingCharactersSet;

    public static void StartingCharactersSetServerOp(ServerOperationItemModel sOp)
    {
        List<CharacterData> chList = DeserializeOp<List<CharacterData>>(sOp.data);
        // A null result leaves the account's characters untouched and raises no event.
        if (chList != null) {
            // The list is assigned before the event fires, so the order of these two steps matters
            // to listeners that read the account.
            Account.account.CHaracters = chList;
            if (OnStartingCharactersSet != null) {
                // The event carries no arguments; listeners must read the new list from the
                // account themselves.
                OnStartingCharactersSet();
            }
        }
    }

    #endregion

    #region Tutorials

    /// <summary>
    /// Sets the tutorial progress
    /// </summary>
    public static void SetTutorialProgress(int progress)
    {
        ClientOperationItem opModel = new ClientOperationItem ();
		opModel.op = GameClientOps.SetTutorialProgress;
		opModel.priority = GameOpPriorities.Immediate;
		// The progress value is sent as a plain int, with no range check in this code.
		opModel.data = SerializeOp<int>(progress);
		GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Starts the tutorial battle
    /// </summary>
    public static void BeginTutorialBattle(BattleDataModel data)
    {
        ClientOperationItem opModel = new ClientOperationItem ();
        opModel.op = GameClientOps.StartTutorialBattle;
        // The whole BattleDataModel supplied by the caller is serialized into the request.
        opModel.data = SerializeOp<BattleDataModel>(data);
        opModel.priority = GameOpPriorities.Immediate;
        GameOperationsManager.EnqueueClient(opModel);
    }

    /// <summary>
    /// Sets the tutorial completed.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public static void SetContextualTutorialCompleted(ContextualTutorials id)
    {
        ClientOperationItem opModel = new ClientOperationItem();
        opModel.op = GameClientOps.SetContextualTutorialCompleted;
        opModel.priority = GameOpPriorities.Immediate;
        // The ContextualTutorials value is serialized through SerializeOp with its enum type.
        opModel.data = SerializeOp<ContextualTutorials>(id);
        GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Resets the contextual tutorials completed
    /// </summary>
    public static void ResetContextualTutorials()
    {
        ClientOperationItem opModel = new ClientOperationItem();
        opModel.op = GameClientOps.ResetContextualTutorials;
        opModel.priority = GameOpPriorities.Immediate;
        // There is no payload; the op code alone triggers the reset.
        GameOperationsManager.EnqueueClient (opModel);
    }

    /// <summary>
    /// Sets the starting characters based on type
    /// </summary>
    /// <param name="type">Type.</param>
    public static void SetStartingCharacters(string type)
    {
        ClientOperationItem opModel = new ClientOperationItem();
        opModel.op = GameClientOps.SetStartingCharacters;
        opModel.priority = GameOpPriorities.Immediate;
        // The type string is forwarded unchanged. StartingCharactersSetServerOp is the handler in
        // this class that stores a received character list on the account.
        opModel.data = SerializeOp<string>(type);
        GameOperationsManager.EnqueueClient (opModel);
    }

    #endregion

    #region World Event

    /// <summary>
    /// This event carries the token count parsed from the server reply.
    /// </summary>
    public static event Action<int> OnEventTokensModified;
    public static void TokensModifiedServerOp(ServerOperationItemModel sOp)
    {
        // As with the daily-gift handlers, the int is parsed only when there is a subscriber;
        // otherwise the update is ignored.
        if (OnEventTokensModified != null) {
            int newTokens = DeserializeOp<int>(sOp.data);
            OnEventTokensModified(newTokens);
        }
    }

    public static void RequestStartWorldEventWave()
    {
        // Starting and continuing a wave differ only in op code; neither sends a payload.
        ClientOperationItem opModel = new ClientOperationItem ();
        opModel.op = GameClientOps.StartWorldEventWave;
        opModel.priority = GameOpPriorities.Immediate;

        GameOperationsManager.EnqueueClient (opModel);
    }

    public static void RequestContinueWorldEventWave()
    {
        ClientOperationItem opModel = new ClientOperationItem ();
        opModel.op = GameClientOps.ContinueWorldEventWave;
        opModel.priority = GameOpPriorities.Immediate;

        GameOperationsManager.EnqueueClient (opModel);
    }

    public static void RequestStartWorldEventBattle(int difficulty, int boostId, List<Guid> characters)
    {
        // The battle parameters are packed into a StartBattleRequestModel with BattleType always
        // set to WorldEvent. Team holds the caller's list of character Guids as given, and
        // difficulty and boostId are passed through unchecked.
        StartBattleRequestModel data = new StartBattleRequestModel {
            BattleType = BattleTypes.WorldEvent,
            BattleBoostID = boostId,
            Team = characters,
            Difficulty = difficulty
        };

        ClientOperationItem opModel = new ClientOperationItem ();
        opModel.op = GameClientOps.StartWorldEventBattle;
        opModel.priority = GameOpPriorities.Immediate;
        opModel.data = SerializeOp<StartBattleRequestModel>(data);

        // The request is sent under the StartWorldEventBattle op code, separate from the wave
        // operations above.
        GameOperationsManager.EnqueueClient (opModel);
    }

    #endregion
}
