/*
 * Protobuf contracts for alliance achievements: AllianceAchievement describes one achievement,
 * with its goal, reward, level requirement and icon. AllianceAchievementData records one
 * alliance's progress and completion flag, and AllianceData stores these records in its
 * Achievements dictionary. Each ProtoMember number is the wire tag, so renumbering one stops
 * previously serialized data from reading back correctly.
 */
using System;
using ProtoBuf;


namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class AllianceAchievement
    {
        #region Properties

        [ProtoMember(1)]
        public int Id { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public string Description { get; set; }

        [ProtoMember(4)]
        public int Goal { get; set; }

        [ProtoMember(5)]
        public int Reward { get; set; }

        [ProtoMember(6)]
        public int LevelRequirement { get; set; }

        [ProtoMember(7)]
        public int IconId { get; set; }

        [ProtoMember(8)]
        public int IconAtlasId { get; set; }

        #endregion
    }

    [ProtoContract]
    public class AllianceAchievementData
    {
        #region Properties

        [ProtoMember(1)]
        public int Id { get; set; }

        [ProtoMember(2)]
        public int Progress { get; set; }

        [ProtoMember(3)]
        public bool HasCompleted { get; set; }

        #endregion
    }
}
