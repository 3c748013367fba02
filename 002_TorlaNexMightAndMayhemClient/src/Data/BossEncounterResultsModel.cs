/*
 * Protobuf contract reporting a boss battle's outcome. It holds the battle guid, raid, encounter
 * and source ids, the team role, the victory flag, and one BossEncounterCharacterModel per enemy.
 */
using System;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class BossEncounterResultsModel
    {
        [ProtoMember(1)]
        public Guid BattleGuid { get; set; }

        [ProtoMember(2)]
        public int RaidId { get; set; }

        [ProtoMember(3)]
        public int EncounterId { get; set; }

        [ProtoMember(4)]
        public int SourceId { get; set; }

        [ProtoMember(5)]
        public List<BossEncounterCharacterModel> EnemyData { get; set; }

        [ProtoMember(6)]
        public bool Victory { get; set; }

        [ProtoMember(7)]
        public TeamRoles Role { get; set; }

        /// <summary>
        /// Creates EnemyData so that a new instance never holds a null list. When protobuf-net
        /// deserializes, it adds the incoming items to this list.
        /// </summary>
        public BossEncounterResultsModel()
        {
            EnemyData = new List<BossEncounterCharacterModel>();
        }
    }

    /// <summary>
    /// One enemy's result: its battle character guid, the damage it took, and whether it was
    /// defeated.
    /// </summary>
    [ProtoContract]
    public class BossEncounterCharacterModel
    {
        [ProtoMember(1)]
        public Guid BattleCharacterGuid { get; set; }

        [ProtoMember(2)]
        public int DamageTaken { get; set; }

        [ProtoMember(3)]
        public bool Defeated { get; set; }
    }
}
