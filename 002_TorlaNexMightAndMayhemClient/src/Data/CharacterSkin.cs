/*
 * Protobuf contracts for a shop skin entry and for four character requests, each naming a
 * character by CharacterGuid. CharacterSkin ties a SkinId to a CharacterId and holds a price in a
 * CurrencyTypes currency, icon and atlas ids, shop availability, and ids for its localized name
 * and description. Each request model carries one value beside the guid: a boost amount, a cost,
 * or a skin id.
 */
using System;
using ProtoBuf;
using TorlaNex.MightAndMayhem.Client.Models;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class CharacterSkin
    {
        [ProtoMember(1)]
        public int CharacterId { get; set; }
        [ProtoMember(2)]
        public int SkinId { get; set; }
        [ProtoMember(3)]
        public int Cost { get; set; }
        [ProtoMember(4)]
        public CurrencyTypes CurrencyType { get; set; }
        [ProtoMember(5)]
        public int IconID { get; set; }
        [ProtoMember(6)]
        public int IconAtlasID { get; set; }
        [ProtoMember(7)]
        public bool AvailableInShop { get; set; }
        [ProtoMember(10)]
        public int NameId { get; set; }
        [ProtoMember(11)]
        public int DescriptionId { get; set; }

        public CharacterSkin()
        {

        }
    }

    [ProtoContract]
    public class BoostCharacterRequestModel
    {
        [ProtoMember(1)]
        public Guid CharacterGuid { get; set; }
        [ProtoMember(2)]
        public int BoostAmount { get; set; }

        public BoostCharacterRequestModel()
        {

        }
    }

    [ProtoContract]
    public class FinishTrainingCharacterRequestModel
    {
        [ProtoMember(1)]
        public Guid CharacterGuid { get; set; }
        [ProtoMember(2)]
        public int Cost { get; set; }

        public FinishTrainingCharacterRequestModel()
        {

        }
    }

    [ProtoContract]
    public class SetActiveSkinRequestModel
    {
        [ProtoMember(1)]
        public Guid CharacterGuid { get; set; }
        [ProtoMember(2)]
        public int SkinId { get; set; }

        /// <summary>
        /// SetActiveSkinRequestModel and PurchaseSkinRequestModel have the same members and tags,
        /// so only the type tells the two requests apart.
        /// </summary>
        public SetActiveSkinRequestModel()
        {

        }
    }

    [ProtoContract]
    public class PurchaseSkinRequestModel
    {
        [ProtoMember(1)]
        public Guid CharacterGuid { get; set; }
        [ProtoMember(2)]
        public int SkinId { get; set; }

        public PurchaseSkinRequestModel()
        {

        }
    }
}
