/*
 * Protobuf message pairing a CharacterTypes value (tag 1) with an integer Count (tag 2).
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.Network.Models;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Models
{
    [ProtoContract]
    public class MissionSuggestionModel
    {
        [ProtoMember(1)]
        public CharacterTypes CharType { get; set; }

        [ProtoMember(2)]
        public int Count { get; set; }
    }
}
