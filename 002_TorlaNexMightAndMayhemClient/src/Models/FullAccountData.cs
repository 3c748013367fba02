/*
 * Protobuf container bundling an AccountData, a string-to-string profile map and a
 * per-AccountStatistics integer map under tags 1 to 3.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.Network.Models;
using ProtoBuf;
using System.Collections.Generic;

namespace TorlaNex.MightAndMayhem.Client.Models
{
    [ProtoContract]
    public class FullAccountData
    {
        public FullAccountData()
        {
            // All three members are filled here, so a new instance, or one whose message lacks a
            // map, has empty members rather than null.
            account = new AccountData();
            profile = new Dictionary<string, string>();
            stats = new Dictionary<AccountStatistics, int>();
            
        }

        [ProtoMember(1)]
        public AccountData account { get; set; }

        [ProtoMember(2)]
        public Dictionary<string, string> profile { get; set; }

        [ProtoMember(3)]
        public Dictionary<AccountStatistics, int> stats { get; set; }
    }
}
