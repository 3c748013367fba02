/*
 * A protobuf record for one alliance member, stored as a value in AllianceData.Members. It holds
 * rank, name, trophy count, online flag, battle flag and gem and gold contribution totals.
 * AllianceData.AllianceTrophies sums TrophyCount across members. The class also maps a rank to a
 * localization key.
 */
using ProtoBuf;


namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class AllianceMemberData
    {
        #region Properties

        [ProtoMember(1)]
        public int AccountId { get; set; }

        [ProtoMember(2)]
        public AllianceRanks Rank { get; set; }

        [ProtoMember(3)]
        public string Name { get; set; }

        [ProtoMember(4)]
        public int TrophyCount { get; set; }

        [ProtoMember(5)]
        public bool IsOnline { get; set; }

        [ProtoMember(6)]
        public int BattleFlag { get; set; }

        [ProtoMember(7)]
        public int GemContributions { get; set; }

        [ProtoMember(8)]
        public int GoldContributions { get; set; }

        [ProtoMember(9)]
        public int NameLanguageId { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Captain, Leader and Member each map to a fixed key, and any other rank value returns 0.
        /// </summary>
        public static int GetLocalizationKeyForRank(AllianceRanks rank)
        {
            switch (rank)
            {
                case AllianceRanks.Captain: return 4903;
                case AllianceRanks.Leader: return 4904;
                case AllianceRanks.Member: return 4905;
                default: return 0;
            }
        }

        /// <summary>
        /// Applies the static lookup to this member's own Rank.
        /// </summary>
        public int GetLocalizationKeyForRank()
        {
            return GetLocalizationKeyForRank(Rank);
        }

        #endregion

    }
}
