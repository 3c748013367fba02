/*
 * Protobuf message of seven integers under tags 1 to 7, tying a TeamID and MissionID to a
 * CharacterID, EvolutionNumber, Level, UnitCount and TeamPosition. Any field absent from the
 * message reads as 0.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.Network.Models;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Models
{
    [ProtoContract]
    public class TeamModel
    {
        [ProtoMember(1)]
        public int TeamID { get; set; }

        [ProtoMember(2)]
        public int MissionID { get; set; }

        [ProtoMember(3)]
        public int CharacterID { get; set; }

        [ProtoMember(4)]
        public int EvolutionNumber { get; set; }

        [ProtoMember(5)]
        public int Level { get; set; }

        [ProtoMember(6)]
        public int UnitCount { get; set; }

        [ProtoMember(7)]
        public int TeamPosition { get; set; }
    }
}
