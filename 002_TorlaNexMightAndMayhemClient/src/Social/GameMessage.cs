using System;
using ProtoBuf;

namespace TorlaNex.Social.Models
{
    /// <summary>
    /// A message from one account to another (SourceId to DestinationId).
    /// </summary>
    [ProtoContract]
    public class GameMessage
    {
        [ProtoMember(1)]
        public string MessageId { get; set; }

        [ProtoMember(2)]
        public MessageTypes MessageType { get; set; }

        [ProtoMember(3)]
        public int SourceId { get; set; }

        [ProtoMember(4)]
        public string SourceName { get; set; }

        [ProtoMember(5)]
        public int SourceNameLanguageId { get; set; }

        [ProtoMember(6)]
        public int DestinationId { get; set; }

        [ProtoMember(7)]
        public string Message { get; set; }

        [ProtoMember(8)]
        public int MessageLanguageId { get; set; }

        [ProtoMember(9)]
        public DateTime Timestamp { get; set; }

        [ProtoMember(10)]
        public bool HasViewed { get; set; }
    }

    public enum MessageTypes
    {
        PrivateMessage = 0,
        /// <summary>
        /// A private message the client shows without it having come from the server.
        /// </summary>
        FakePrivateMessage,
    }

    /// <summary>
    /// A message from the game to the player's mailbox, in one language.
    /// </summary>
    [ProtoContract]
    public class SystemMessage
    {
        [ProtoMember(1)]
        public int LanguageId { get; set; }

        [ProtoMember(2)]
        public string LocalizedMessage { get; set; }

        [ProtoMember(3)]
        public DateTime Timestamp { get; set; }
    }
}
