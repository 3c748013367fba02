/*
 * Protobuf contract reporting a horde battle's result. It holds the battle guid, raid, encounter
 * and source ids, the number of enemies defeated, and whether the battle ended in victory.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class HordeEncounterResultsModel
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
        public int EnemiesDefeated { get; set; }

        [ProtoMember(6)]
        public bool Victory { get; set; }
    }
}
