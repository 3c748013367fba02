using System.Collections.Generic;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// One evolution stage of a character: its name, art and abilities.
    /// </summary>
    [ProtoContract]
    public class Evolution
    {
        public Evolution()
        {
            this.AbilityIDs = new List<int>();
        }

        [ProtoMember(1)]
        public int EvolutionId { get; set; }

        [ProtoMember(2)]
        public int CharacterID { get; set; }

        /// <summary>
        /// The stage, 1 to 3; the key of Character.Evolutions.
        /// </summary>
        [ProtoMember(3)]
        public int EvolutionNumber { get; set; }

        /// <summary>
        /// Internal name, used for analytics only; the player sees NameId.
        /// </summary>
        [ProtoMember(4)]
        public string Name { get; set; }

        [ProtoMember(5)]
        public int NameId { get; set; }

        [ProtoMember(6)]
        public int FlavorId { get; set; }

        [ProtoMember(7)]
        public int AssetId { get; set; }

        [ProtoMember(8)]
        public List<int> AbilityIDs { get; set; }

        /// <summary>
        /// The abilities of AbilityIDs, in that order, bound after loading; not serialized.
        /// </summary>
        [ProtoIgnore]
        public Ability[] Abilities;
    }
}
