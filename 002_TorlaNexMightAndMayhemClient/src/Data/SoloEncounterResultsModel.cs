/*
 * Protobuf contract reporting a solo battle's result: the battle guid, raid, encounter and source
 * ids, and whether the battle ended in victory.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class SoloEncounterResultsModel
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
        public bool Victory { get; set; }
    }
}
