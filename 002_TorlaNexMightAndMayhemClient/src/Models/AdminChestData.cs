/*
 * Protobuf message pairing a target account ID (tag 1) with a TreasureChest payload (tag 2).
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.Network.Models;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Models
{
    [ProtoContract]
    public class AdminChestData
    {
        [ProtoMember(1)]
        public int TargetAccountId { get; set; }

        [ProtoMember(2)]
        public TreasureChest ChestData { get; set; }
    }
}
