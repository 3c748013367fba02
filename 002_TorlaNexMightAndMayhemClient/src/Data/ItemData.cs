/*
 * Protobuf records for a single item instance and the messages around it. ItemData identifies an
 * instance by ItemGuid and stores its ItemId and ItemLevel. Its copy constructor keeps the guid
 * but carries over only those three members, leaving the deprecated ones at their defaults, while
 * the id constructor mints a new guid. ItemCrateDataModel wraps one ItemData with a crate type,
 * and the remaining models carry equip, unequip and upgrade traffic keyed by guids and a slot
 * number.
 */
using System;
using ProtoBuf;
using TorlaNex.MightAndMayhem.Client.Models;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class ItemData
    {
        [ProtoMember(1)]
        public int _deprecated_Id { get; set; }
        [ProtoMember(2)]
        public DateTime _deprecated_CompletionTime { get; set; }
        [ProtoMember(3)]
        public int _deprecated_Quantity { get; set; }
        [ProtoMember(4)]
        public Guid ItemGuid { get; set; }
        [ProtoMember(5)]
        public int ItemId { get; set; }
        [ProtoMember(6)]
        public int ItemLevel { get; set; }

        public ItemData()
        {
        }

        public ItemData(ItemData clone)
        {
            ItemGuid = clone.ItemGuid;
            ItemId = clone.ItemId;
            ItemLevel = clone.ItemLevel;
        }

        public ItemData(int itemId, int itemLevel = 0)
        {
            ItemGuid = Guid.NewGuid();
            ItemId = itemId;
            ItemLevel = itemLevel;
        }
    }

    [ProtoContract]
    public class ItemCrateDataModel
    {
        [ProtoMember(1)]
        public ItemCrateTypes Type { get; set; }
        /// <summary>
        /// Item is a public field rather than a property; protobuf-net still serializes it through
        /// its ProtoMember tag.
        /// </summary>
        [ProtoMember(2)]
        public ItemData Item;

        public int GetDisplayNameId()
        {
            // Maps each crate type to a fixed display id; any other value gives 0.
            switch(Type)
            {
                case ItemCrateTypes.None:
                    return 4887;
                case ItemCrateTypes.Standard:
                    return 2747;
                case ItemCrateTypes.Premium:
                    return 2690;
                default:
                    return 0;
            }
        }
    }

    [ProtoContract]
    public class EquipItemRequestModel
    {
        [ProtoMember(1)]
        public Guid ItemGuid { get; set; }
        [ProtoMember(2)]
        public Guid CharacterGuid { get; set; }
        [ProtoMember(3)]
        public int ItemSlot { get; set; }

        public EquipItemRequestModel()
        {
        }
    }

    [ProtoContract]
    public class UnequipItemRequestModel
    {
        [ProtoMember(1)]
        public Guid CharacterGuid { get; set; }
        [ProtoMember(2)]
        public int ItemSlot { get; set; }

        public UnequipItemRequestModel()
        {
        }
    }

    [ProtoContract]
    public class ItemUpgradeResponseModel
    {
        [ProtoMember(1)]
        public Guid ItemGuid { get; set; }
        [ProtoMember(2)]
        public int LevelAdjustment { get; set; }
    }
}
