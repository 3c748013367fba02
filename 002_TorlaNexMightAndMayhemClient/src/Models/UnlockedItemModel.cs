/*
 * Protobuf message with UnlockedItemID, LockQuality and ItemTypeID under tags 1 to 3, and a
 * DateTime UnlockDate at tag 4 written in protobuf-net's DateTime encoding.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.Network.Models;
using ProtoBuf;
using System;

namespace TorlaNex.MightAndMayhem.Client.Models
{
    [ProtoContract]
    public class UnlockedItemModel
    {
        [ProtoMember(1)]
        public int UnlockedItemID { get; set; }

        [ProtoMember(2)]
        public int LockQuality { get; set; }

        [ProtoMember(3)]
        public int ItemTypeID { get; set; }

        [ProtoMember(4)]
        public DateTime UnlockDate { get; set; }
    }
}
