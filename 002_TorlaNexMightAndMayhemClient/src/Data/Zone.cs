/*
 * Describes one zone as a protobuf contract. It holds ids for the zone's name, description and
 * banner, its map type, a locale position, a chest position and its mission ids.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// A campaign map area: where it sits on the world map, its chest and its missions.
    /// </summary>
    [ProtoContract]
    public class Zone
    {
        public Zone()
        {
            // The list is created here so a zone sent with no missions still reads as an empty
            // list, not null.
            this.MissionIDs = new List<int>();
        }

        [ProtoMember(1)]
        public int ID { get; set; }

        [ProtoMember(2)]
        public int NameId { get; set; }

        [ProtoMember(3)]
        public int DescriptionId { get; set; }

        [ProtoMember(4)]
        public int BannerId { get; set; }

        [ProtoMember(5)]
        public MapTypes MapType { get; set; }

        [ProtoMember(6)]
        public float LocaleX { get; set; }

        [ProtoMember(7)]
        public float LocaleY { get; set; }

        [ProtoMember(8)]
        public float ChestPositionX { get; set; }

        [ProtoMember(9)]
        public float ChestPositionY { get; set; }

        [ProtoMember(10)]
        public List<int> MissionIDs { get; set; }
    }
}
