/*
 * Carries one leaderboard's rows, as account entries and alliance entries, tagged with its
 * LeaderboardType. Neither list is created here, so each stays null until it is assigned.
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
    using System.Collections.Generic;
    using ProtoBuf;
    using TorlaNex.MightAndMayhem.Client.Data;

    [ProtoContract]
    public class LeaderboardDataModel
    {
        [ProtoMember(1)]
        public List<LeaderboardAccountDataModel> LeaderboardAccounts { get; set; }

        [ProtoMember(2)]
        public LeaderboardTypes LeaderboardType { get; set; }

        [ProtoMember(3)]
        public List<AllianceListData> LeaderboardAlliances { get; set; }
    }
}
