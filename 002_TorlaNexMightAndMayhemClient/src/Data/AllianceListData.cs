/*
 * A compact protobuf record of one alliance, holding its id, name, level, member count, trophies,
 * flag and three rank figures. Unlike AllianceData it holds no member or log collections, so the
 * counts and ranks arrive as stored numbers instead of being derived here.
 */
using ProtoBuf;


namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class AllianceListData
    {
        #region Properties

        [ProtoMember(1)]
        public int AllianceId { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public int Level { get; set; }

        [ProtoMember(4)]
        public int MemberCount { get; set; }

        [ProtoMember(5)]
        public int Trophies { get; set; }

        [ProtoMember(6)]
        public AllianceFlagData FlagData { get; set; }

        [ProtoMember(7)]
        public int Rank { get; set; }

        [ProtoMember(8)]
        public int DenseRank { get; set; }

        [ProtoMember(9)]
        public int PercentileRank { get; set; }

        [ProtoMember(10)]
        public int NameLanguageId { get; set; }

        #endregion
    }
}
