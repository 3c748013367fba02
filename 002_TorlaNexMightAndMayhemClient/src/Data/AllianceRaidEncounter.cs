/*
 * Protobuf contract for one alliance raid encounter's static data. It holds the encounter's name
 * and text ids, its horde size and character id lists, its banner, environment and battle flag
 * references, its order within a raid, and two loot tables built from AllianceLootTableData. The
 * ProtoMember numbers, not the property names, identify each field in the serialized form, so they
 * must stay unchanged for data already written to keep loading.
 */
using System;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class AllianceRaidEncounter
    {
        [ProtoMember(1)]
        public int Id { get; set; }
        
        [ProtoMember(2)]
        public String Name { get; set; }
        
        [ProtoMember(6)]
        public int Duration { get; set; }

        [ProtoMember(7)]
        public int HordeSize { get; set; }

        [ProtoMember(8)]
        public List<int> Characters { get; set; }
        
        [ProtoMember(9)]
        public List<int> HordeCharacters { get; set; }
        
        [ProtoMember(10)]
        public int BannerId { get; set; }
        
        [ProtoMember(11)]
        public int BannerAtlasId { get; set; }

        [ProtoMember(12)]
        public int EnvironmentId { get; set; }

        [ProtoMember(13)]
        public String EnvironmentPrefab { get; set; }
        
        [ProtoMember(14)]
        public int BattleFlagId { get; set; }
        
        [ProtoMember(15)]
        public int ProgressionOrder { get; set; }

		/// <summary>
		/// No constructor creates these lists, so protobuf-net leaves them null when the serialized
		/// data carries no entries; callers must allow for null.
		/// </summary>
		[ProtoMember(16)]
		public List<AllianceLootTableData> ItemLootTable { get; set; }

		[ProtoMember(17)]
		public List<AllianceLootTableData> BattleBoostLootTable { get; set; }

        [ProtoMember(18)]
        public BattleTypes BattleType { get; set; }

        [ProtoMember(19)]
        public ChestTypes RewardChestType { get; set; }

        [ProtoMember(20)]
        public int LocaleX { get; set; }

        [ProtoMember(21)]
        public int LocaleY { get; set; }

        [ProtoMember(22)]
        public int RaidId { get; set; }

        [ProtoMember(23)]
        public int NameId { get; set; }

        [ProtoMember(24)]
        public int DescriptionId { get; set; }

        [ProtoMember(25)]

        public int ObjectiveId { get; set; }
        [ProtoMember(26)]

        public int ProgressPrefixId { get; set; }
    }
}
