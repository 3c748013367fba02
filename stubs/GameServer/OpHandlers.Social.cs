// Part of the game's server stand-in (stubs/GameServer): the chat and friends ops (public chat log, private messages, friend requests).
using System;
using System.Collections.Generic;
using System.Linq;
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
