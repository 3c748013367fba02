/*
 * Protobuf record of one chat message: its id, sender id and room, the sender name and the text
 * each paired with a language id, a timestamp, and a ChatMessageTypes kind. It holds data only.
 */
using System;

using TorlaNex.MightAndMayhem.Client.Models;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class ChatMessage
    {
        [ProtoMember(1)]
        public long MessageId { get; set; }
        [ProtoMember(2)]
        public int SourceId { get; set; }
        [ProtoMember(3)]
        public int RoomId { get; set; }
        [ProtoMember(4)]
        public string SourceName { get; set; }
        [ProtoMember(5)]
        public DateTime Timestamp { get; set; }
        [ProtoMember(6)]
        public string Message { get; set; }
        [ProtoMember(7)]
        public int SourceNameLanguageId { get; set; }
        [ProtoMember(8)]
        public int MessageLanguageId { get; set; }
        [ProtoMember(9)]
        public ChatMessageTypes MessageType { get; set; }
    }
}
