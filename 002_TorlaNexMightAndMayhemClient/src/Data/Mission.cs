using System.Collections.Generic;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// A campaign mission: its place in a zone, the enemy team and the missions it unlocks.
    /// </summary>
    [ProtoContract]
    public class Mission
    {
        public Mission()
        {
            this.Team = new List<CharacterData>();
            this.UnlockedMissionIDs = new List<int>();
        }

        [ProtoMember(1)]
        public int ID { get; set; }

        [ProtoMember(2)]
        public int ZoneID { get; set; }

        /// <summary>
        /// Internal name, used for analytics only; the player sees NameId.
        /// </summary>
        [ProtoMember(3)]
        public string Name { get; set; }

        [ProtoMember(4)]
        public int NameId { get; set; }

        [ProtoMember(5)]
        public int DescriptionId { get; set; }

        [ProtoMember(6)]
        public MissionTypes MissionType { get; set; }

        [ProtoMember(7)]
        public int MissionLevel { get; set; }

        [ProtoMember(8)]
        public bool IsHidden { get; set; }

        [ProtoMember(9)]
        public float LocaleX { get; set; }

        [ProtoMember(10)]
        public float LocaleY { get; set; }

        [ProtoMember(11)]
        public bool HasCampaignChest { get; set; }

        [ProtoMember(12)]
        public int RegionBannerID { get; set; }

        [ProtoMember(13)]
        public int BattleFlagId { get; set; }

        /// <summary>
        /// The enemy team.
        /// </summary>
        [ProtoMember(14)]
        public List<CharacterData> Team { get; set; }

        [ProtoMember(15)]
        public List<int> UnlockedMissionIDs { get; set; }
    }

    public enum MissionTypes
    {
        Battle = 0,
        Story,
        HeroEvent,
        Elite,
    }

    /// <summary>
    /// A campaign region. Regions are only looked up by id.
    /// </summary>
    [ProtoContract]
    public class Region
    {
        [ProtoMember(1)]
        public int ID { get; set; }
    }
}
