/*
 * Protobuf contract for a battle boost's static data. It holds an ability id, an AP cost, level
 * and trophy requirements, a purchase price with its currency, an event id, flags for availability
 * in chests and in the draft, and localized name and description ids.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class BattleBoost
    {
        [ProtoMember(1)]
        public int ID { get; set; }
        
        [ProtoMember(2)]
        public int AbilityID { get; set; }
        
        [ProtoMember(3)]
        public int APCost { get; set; }
        
        [ProtoMember(4)]
        public int LevelRequirement { get; set; }
        
        [ProtoMember(5)]
        public int TrophyRequirement { get; set; }
        
        /// <summary>
        /// The price is counted in the currency named by PurchaseCurrencyType.
        /// </summary>
        [ProtoMember(6)]
        public int PurchaseCost { get; set; }
        
        [ProtoMember(7)]
        public CurrencyTypes PurchaseCurrencyType { get; set; }
        
        [ProtoMember(8)]
        public String Name { get; set; }

        [ProtoMember(10)]
        public int EventId { get; set; }

        [ProtoMember(11)]
        public bool IsAvailableInChests { get; set; }

        [ProtoMember(12)]
        public bool IsAvailableInDraft { get; set; }

        [ProtoMember(13)]
        public int NameId { get; set; }

        [ProtoMember(14)]
        public int DescriptionId { get; set; }
    }
}
