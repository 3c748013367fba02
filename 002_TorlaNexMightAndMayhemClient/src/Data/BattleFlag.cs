/*
 * Protobuf contract for a battle flag's static data. It holds an ability enum with a potency,
 * level and trophy requirements, a purchase price with its currency, a version, icon and atlas
 * ids, shop availability, an event id, and localized name and description ids.
 */
using System;
using ProtoBuf;
using TorlaNex.MightAndMayhem.Client.Models;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class BattleFlag
    {
        [ProtoMember(1)]
        public int BattleFlagID { get; set; }
        
        /// <summary>
        /// The enum is serialized as its number, so reordering BattleFlagAbilities would change the
        /// meaning of stored flags.
        /// </summary>
        [ProtoMember(2)]
        public BattleFlagAbilities FlagAbilityID { get; set; }
        
        [ProtoMember(3)]
        public int Potency { get; set; }
        
        [ProtoMember(4)]
        public int LevelRequirement { get; set; }
        
        [ProtoMember(5)]
        public int TrophyRequirement { get; set; }
        
        /// <summary>
        /// The price is counted in the currency named by CurrencyTypeID.
        /// </summary>
        [ProtoMember(6)]
        public int PurchaseCost { get; set; }
        
        [ProtoMember(7)]
        public CurrencyTypes CurrencyTypeID { get; set; }
        
        [ProtoMember(10)]
        public int Version { get; set; }
        
        [ProtoMember(11)]
        public int IconID { get; set; }
        
        [ProtoMember(12)]
        public int IconAtlasID { get; set; }
        
        [ProtoMember(13)]
        public bool AvailableInShop { get; set; }
        
        [ProtoMember(14)]
        public int EventId { get; set; }

        [ProtoMember(15)]
        public int NameId { get; set; }

        [ProtoMember(16)]
        public int DescriptionId { get; set; }
    }
}
