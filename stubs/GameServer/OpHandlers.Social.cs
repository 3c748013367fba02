// Part of the game's server stand-in (stubs/GameServer): the chat and friends ops (public chat log, private messages, friend requests, gift chests, abuse reports, refer-a-friend codes).
using System;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Network.Models;
using TorlaNex.Social.Models;

namespace GameServer
{
    /// <summary>
    /// Every account chats in one room; the room's log and each account's friends and inbox are
    /// kept in memory. Nothing is pushed to other connections: the other account sees a change
    /// when its client next asks for its friend list, log or inbox.
    /// </summary>
    public partial class OpHandlers
    {
        private const int ChatRoomId = 1;
        private const int ChatLogLength = 50;

        private readonly Dictionary<int, List<ChatMessage>> _chatRooms = new Dictionary<int, List<ChatMessage>>();
        private long _lastChatMessageId;

        /// <summary>Each account's (by id) gift chests not yet opened, with what each holds.</summary>
        private readonly Dictionary<int, List<RedeemedDailyGiftItem>> _giftChests = new Dictionary<int, List<RedeemedDailyGiftItem>>();
        private long _lastGiftId;

        /// <summary>Who reported whom: reporter's account id, reported account id.</summary>
        private readonly List<KeyValuePair<int, int>> _abuseReports = new List<KeyValuePair<int, int>>();

        /// <summary>The account (by id) that referred each account, once confirmed.</summary>
        private readonly Dictionary<int, int> _referrers = new Dictionary<int, int>();

        partial void AddSocialHandlers()
        {
            _handlers.Add(GameClientOps.GetChatLog, ChatRoomLog);
            _handlers.Add(GameClientOps.GetChatInbox, ChatInbox);
            _handlers.Add(GameClientOps.SendChatMessage, SendChatMessage);
            _handlers.Add(GameClientOps.SendPrivateMessage, SendPrivateMessage);
            _handlers.Add(GameClientOps.GetFriendList, GetFriendList);
            _handlers.Add(GameClientOps.SendFriendRequest, SendFriendRequest);
            _handlers.Add(GameClientOps.AcceptFriendRequest, AcceptFriendRequest);
            _handlers.Add(GameClientOps.RejectFriendRequest, EndFriendship);
            _handlers.Add(GameClientOps.CancelFriendRequest, EndFriendship);
            _handlers.Add(GameClientOps.RemoveFriend, EndFriendship);
            _handlers.Add(GameClientOps.StopIgnoringPlayer, StopIgnoringPlayer);
            _handlers.Add(GameClientOps.DeletePrivateMessage, DeletePrivateMessage);
            _handlers.Add(GameClientOps.ReportAbuse, ReportAbuse);
            _handlers.Add(GameClientOps.SendGiftChest, SendGiftChest);
            _handlers.Add(GameClientOps.SendAdminChest, SendAdminChest);
            _handlers.Add(GameClientOps.RequestPendingDailyGifts, RequestPendingDailyGifts);
            _handlers.Add(GameClientOps.RedeemDailyGift, RedeemDailyGift);
            _handlers.Add(GameClientOps.ReferAFriendSubmitted, ReferAFriendSubmitted);
            _handlers.Add(GameClientOps.ReferAFriendSubmissionConfirmed, ReferAFriendSubmissionConfirmed);
        }

        private List<ChatMessage> ChatRoom(int roomId)
        {
            List<ChatMessage> log;
            if (!_chatRooms.TryGetValue(roomId, out log))
            {
                log = new List<ChatMessage>();
                _chatRooms[roomId] = log;
            }
            return log;
        }

        private void ChatRoomLog(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            List<ChatMessage> log = ChatRoom(ChatRoomId);
            Answer(answers, op, GameServerOps.ChatRoomLogModified, log.Skip(Math.Max(0, log.Count - ChatLogLength)).ToList());
        }

        /// <summary>
        /// The message comes with its text and language; the server gives it an id, the sender and
        /// the time, keeps it in the room's log and sends it back as added.
        /// </summary>
        private void SendChatMessage(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            ChatMessage message = Read<ChatMessage>(op);
            AccountData sender = connection.Account.Data.account;
            message.MessageId = ++_lastChatMessageId;
            message.RoomId = ChatRoomId;
            message.SourceId = sender.AccountID;
            message.SourceName = sender.DisplayName;
            message.SourceNameLanguageId = sender.DisplayNameLanguageId;
            message.Timestamp = DateTime.UtcNow;
            message.MessageType = ChatMessageTypes.Player;
            ChatRoom(ChatRoomId).Add(message);
            Answer(answers, op, GameServerOps.ChatMessageAdded, message);
        }

        private void ChatInbox(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            Answer(answers, op, GameServerOps.ChatInboxModified, connection.Account == null ? new List<GameMessage>() : connection.Account.Inbox);
        }

        /// <summary>
        /// Goes into the sender's and the recipient's inbox. The sender's client already shows its
        /// own copy, so nothing is sent back.
        /// </summary>
        private void SendPrivateMessage(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            GameMessage message = Read<GameMessage>(op);
            StandInAccount recipient = _accounts.ById(message.DestinationId);
            if (connection.Account == null || recipient == null)
                return;
            AccountData sender = connection.Account.Data.account;
            message.MessageId = Guid.NewGuid().ToString("N");
            message.MessageType = MessageTypes.PrivateMessage;
            message.SourceId = sender.AccountID;
            message.SourceName = sender.DisplayName;
            message.SourceNameLanguageId = sender.DisplayNameLanguageId;
            message.Timestamp = DateTime.UtcNow;
            connection.Account.Inbox.Add(message);
            recipient.Inbox.Add(message);
        }

        private void GetFriendList(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            Answer(answers, op, GameServerOps.FriendsReceived, connection.Account.Friends.Select(f => FriendshipWith(_accounts.ById(f.Key), f.Value)).ToList());
        }

        /// <summary>
        /// The payload is the account id from the friend code. The sender's entry becomes Pending,
        /// the other account's Requested. An id no account has is not answered.
        /// </summary>
        private void SendFriendRequest(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            StandInAccount friend = _accounts.ById(Read<int>(op));
            if (connection.Account == null || friend == null || friend == connection.Account)
                return;
            connection.Account.Friends[friend.AccountID] = FriendshipTypes.Pending;
            friend.Friends[connection.Account.AccountID] = FriendshipTypes.Requested;
            Answer(answers, op, GameServerOps.FriendRequestSent, FriendshipWith(friend, FriendshipTypes.Pending));
        }

        /// <summary>
        /// Only a request the account received (Requested) can be accepted; both become friends.
        /// </summary>
        private void AcceptFriendRequest(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            StandInAccount friend = _accounts.ById(Read<int>(op));
            FriendshipTypes type;
            if (connection.Account == null || friend == null
                || !connection.Account.Friends.TryGetValue(friend.AccountID, out type) || type != FriendshipTypes.Requested)
                return;
            connection.Account.Friends[friend.AccountID] = FriendshipTypes.Friend;
            friend.Friends[connection.Account.AccountID] = FriendshipTypes.Friend;
            Answer(answers, op, GameServerOps.FriendRequestAccepted, FriendshipWith(friend, FriendshipTypes.Friend));
        }

        /// <summary>
        /// A rejected or canceled request or a removed friend leaves both lists. The client has
        /// already taken the entry off its own list, so nothing is answered.
        /// </summary>
        private void EndFriendship(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            StandInAccount friend = _accounts.ById(Read<int>(op));
            if (connection.Account == null || friend == null)
                return;
            connection.Account.Friends.Remove(friend.AccountID);
            friend.Friends.Remove(connection.Account.AccountID);
        }

        private void StopIgnoringPlayer(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account != null)
                connection.Account.Friends.Remove(Read<int>(op));
        }

        /// <summary>
        /// The client has already taken the message off its inbox; it leaves the account's inbox.
        /// </summary>
        private void DeletePrivateMessage(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            string messageId = Read<string>(op);
            if (connection.Account != null)
                connection.Account.Inbox.RemoveAll(m => m.MessageId == messageId);
        }

        /// <summary>
        /// The report is kept; nothing is answered (no server op tells the client of it).
        /// </summary>
        private void ReportAbuse(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            StandInAccount reported = _accounts.ById(Read<int>(op));
            if (connection.Account != null && reported != null)
                _abuseReports.Add(new KeyValuePair<int, int>(connection.Account.AccountID, reported.AccountID));
        }

        /// <summary>
        /// The roles the client's AuthManager.IsModOrAdmin takes for a moderator or administrator.
        /// </summary>
        private static bool IsStaff(StandInAccount account)
        {
            return !string.IsNullOrEmpty(account.Role) && "moderatoradministrator".Contains(account.Role.ToLower());
        }

        /// <summary>
        /// A friend (any account, from staff) gets gamedata.json's gift chest, one a day per sender
        /// (staff without limit). It waits among the friend's gift chests until opened.
        /// </summary>
        private void SendGiftChest(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            StandInAccount friend = _accounts.ById(Read<int>(op));
            if (connection.Account == null || friend == null)
                return;
            AccountData sender = connection.Account.Data.account;
            if (!IsStaff(connection.Account))
            {
                FriendshipTypes type;
                if (!connection.Account.Friends.TryGetValue(friend.AccountID, out type) || (type != FriendshipTypes.Friend && type != FriendshipTypes.SocialFriend)
                    || !sender.GiftChestAvailable)
                    return;
                sender.LastDailyGiftSent = DateTime.UtcNow;
            }
            AddGiftChest(connection.Account, friend, DailyGiftTypes.Chest, _gameData.GiftChest);
        }

        /// <summary>
        /// Staff only: the chest the moderator filled in waits among the account's gift chests.
        /// </summary>
        private void SendAdminChest(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<AdminChestData>(op);
            StandInAccount target = _accounts.ById(request.TargetAccountId);
            if (connection.Account == null || !IsStaff(connection.Account) || target == null || request.ChestData == null)
                return;
            request.ChestData.ChestType = ChestTypes.GIFT_CHEST;
            AddGiftChest(connection.Account, target, DailyGiftTypes.AdminChest, request.ChestData);
        }

        private void AddGiftChest(StandInAccount sender, StandInAccount recipient, DailyGiftTypes type, TreasureChest chest)
        {
            List<RedeemedDailyGiftItem> gifts;
            if (!_giftChests.TryGetValue(recipient.AccountID, out gifts))
            {
                gifts = new List<RedeemedDailyGiftItem>();
                _giftChests[recipient.AccountID] = gifts;
            }
            AccountData data = sender.Data.account;
            gifts.Add(new RedeemedDailyGiftItem
            {
                GiftItem = new DailyGiftItem
                {
                    DailyGiftID = ++_lastGiftId,
                    SenderID = sender.AccountID,
                    SenderName = data.DisplayName,
                    SenderNameLanguageId = data.DisplayNameLanguageId,
                    RecipientID = recipient.AccountID,
                    GiftType = type,
                },
                Chest = chest,
            });
        }

        private List<RedeemedDailyGiftItem> GiftChests(StandInAccount account)
        {
            List<RedeemedDailyGiftItem> gifts;
            return _giftChests.TryGetValue(account.AccountID, out gifts) ? gifts : new List<RedeemedDailyGiftItem>();
        }

        private void RequestPendingDailyGifts(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            Answer(answers, op, GameServerOps.DailyGiftsReceived, GiftChests(connection.Account).Select(g => g.GiftItem).ToList());
        }

        /// <summary>
        /// Opens one of the account's gift chests: its currencies go to the account, and the chest
        /// is sent with the gift it came in.
        /// </summary>
        private void RedeemDailyGift(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            long giftId = Read<long>(op);
            List<RedeemedDailyGiftItem> gifts = GiftChests(connection.Account);
            RedeemedDailyGiftItem gift = gifts.FirstOrDefault(g => g.GiftItem.DailyGiftID == giftId);
            if (gift == null)
                return;
            gifts.Remove(gift);
            GrantChest(connection.Account.Data.account, gift.Chest, op, answers);
            Answer(answers, op, GameServerOps.DailyChestRedeemed, gift);
        }

        /// <summary>
        /// The account a refer-a-friend code (FriendCodes) stands for; null for a code that does
        /// not decode, names no account or names the account itself.
        /// </summary>
        private StandInAccount Referrer(Connection connection, string code)
        {
            int accountId;
            try
            {
                accountId = FriendCodes.Decode(code ?? string.Empty);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                return null;
            }
            StandInAccount referrer = _accounts.ById(accountId);
            return referrer == connection.Account ? null : referrer;
        }

        /// <summary>
        /// The first step: tells whether the code is valid and whose it is.
        /// </summary>
        private void ReferAFriendSubmitted(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            StandInAccount referrer = Referrer(connection, Read<string>(op));
            Answer(answers, op, GameServerOps.ReferAFriendRequestProcessed, new ReferAFriendResponse
            {
                CodeWasValid = referrer != null,
                AccountName = referrer == null ? null : referrer.DisplayName,
            });
        }

        /// <summary>
        /// The second step: the code's account is kept as the one that referred this account (an
        /// account is referred once), and the answer repeats whose code it was.
        /// </summary>
        private void ReferAFriendSubmissionConfirmed(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            StandInAccount referrer = Referrer(connection, Read<string>(op));
            bool valid = referrer != null && !_referrers.ContainsKey(connection.Account.AccountID);
            if (valid)
                _referrers[connection.Account.AccountID] = referrer.AccountID;
            Answer(answers, op, GameServerOps.ReferAFriendRequestProcessed, new ReferAFriendResponse
            {
                CodeWasValid = valid,
                AccountName = valid ? referrer.DisplayName : null,
            });
        }

        /// <summary>
        /// A friend whose game client is connected now shows as online.
        /// </summary>
        private Friendship FriendshipWith(StandInAccount friend, FriendshipTypes type)
        {
            AccountData data = friend.Data.account;
            return new Friendship
            {
                AccountID = friend.AccountID,
                DisplayName = data.DisplayName,
                DisplayNameLanguageId = data.DisplayNameLanguageId,
                FriendshipType = type,
                IsOnline = IsOnline(friend),
                Stats = new FriendStatsInfo
                {
                    AccountID = friend.AccountID,
                    Trophies = data.Trophies,
                    BattleFlagID = data.ActiveBattleFlagID,
                    LastUpdate = DateTime.UtcNow,
                },
            };
        }
    }
}
