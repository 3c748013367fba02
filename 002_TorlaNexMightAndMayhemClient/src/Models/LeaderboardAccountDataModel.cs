namespace TorlaNex.MightAndMayhem.Client.Models
{
    using ProtoBuf;
    using TorlaNex.MightAndMayhem.Client.Data;

    /// <summary>
    /// One leaderboard row. Rank, DenseRank and PercentileRank all travel together so the client
    /// does not have to recompute them.
    /// </summary>
    [ProtoContract]
    public class LeaderboardAccountDataModel
    {
         /// <summary>
        /// Gets or sets the Account ID
        /// </summary>
        [ProtoMember(1)]
        public int AccountID { get; set; }

        /// <summary>
        /// Gets or sets the DisplayName
        /// </summary>
        [ProtoMember(2)]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the number of Trophies
        /// </summary>
        [ProtoMember(3)]
        public int Trophies { get; set; }

        /// <summary>
        /// Gets or sets the active battle flag
        /// </summary>
        [ProtoMember(4)]
        public int ActiveBattleFlag { get; set; }

        /// <summary>
        /// Gets or sets the Rank
        /// </summary>
        [ProtoMember(5)]
        public int Rank { get; set; }

        /// <summary>
        /// Gets or sets the DenseRank
        /// </summary>
        [ProtoMember(6)]
        public int DenseRank { get; set; }

        /// <summary>
        /// Gets or sets the PercentileRank
        /// </summary>
        [ProtoMember(7)]
        public int PercentileRank { get; set; }
        
        /// <summary>
        /// Gets or sets the display name language identifier.
        /// </summary>
        [ProtoMember(8)]
        public int DisplayNameLanguageId { get; set; }
    }
}
