/*
 * Protobuf message with one account's Trophies, BattleFlagID and DateTime LastUpdate, keyed by
 * AccountID. The tags run 1, 3, 4 and 5, and only those numbers identify fields.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.Network.Models;
using ProtoBuf;
using System;

namespace TorlaNex.MightAndMayhem.Client.Models
{
    [ProtoContract]
    public class FriendStatsInfo
    {
        [ProtoMember(1)]
        public int AccountID { get; set; }

        [ProtoMember(3)]
        public int Trophies { get; set; }

        [ProtoMember(4)]
        public int BattleFlagID { get; set; }

        [ProtoMember(5)]
        public DateTime LastUpdate { get; set; }
    }
}
