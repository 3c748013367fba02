/*
 * Protobuf contracts for alliance boosts: AllianceBoost defines a boost, and AllianceBoostData
 * records when an alliance started one, stored in AllianceData.Boosts. The two ProtoIgnore
 * properties are computed from Cost and Duration on every read, and they are never serialized.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models;
using ProtoBuf;


namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class AllianceBoost
    {
        #region Properties

        [ProtoMember(1)]
        public int Id { get; set; }

        [ProtoMember(4)]
        public int Cost { get; set; }

        [ProtoMember(5)]
        public int Duration { get; set; }

        [ProtoMember(6)]
        public int LevelRequirement { get; set; }

        [ProtoMember(7)]
        public int IconId { get; set; }

        [ProtoMember(8)]
        public int IconAtlasId { get; set; }

        [ProtoMember(9)]
        public int SortingId { get; set; }

        [ProtoMember(10)]
        public int NameId { get; set; }

        [ProtoMember(11)]
        public int DescriptionId { get; set; }

        /// <summary>
        /// The boost's own Duration (seconds) at its Cost.
        /// </summary>
        [ProtoIgnore]
        public DurationSpecifier StandardDuration
        {
            // A new DurationSpecifier is built on each read. For example, Duration 3600 gives a
            // one-hour TimeSpan paired with the current Cost.
            get { return new DurationSpecifier(TimeSpan.FromSeconds(Duration), Cost); }
        }

        /// <summary>
        /// Whether buying the boost spends gems; a free boost is only unlocked.
        /// </summary>
        [ProtoIgnore]
        public bool IncursPenalty
        {
            // A Cost of zero or below yields false.
            get { return Cost > 0; }
        }

        #endregion
    }

    [ProtoContract]
    public class AllianceBoostData
    {
        #region Properties

        [ProtoMember(1)]
        public int Id { get; set; }

        [ProtoMember(2)]
        public DateTime StartTime { get; set; }

        #endregion
    }
}
