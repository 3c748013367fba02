/*
 * Declares small protobuf-net data contracts: a display-name request, a castle upgrade result
 * carrying one CharacterData, reward and crate payloads, a purchase order record and a system
 * notice. They only carry data; CrateRewardModel.IsEmpty is the one member that computes anything.
 */
using System;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class SetDisplayNameRequestModel
    {
        [ProtoMember(1)]
        public Guid AccountGuid { get; set; }
        [ProtoMember(2)]
        public string DisplayName { get; set; }
        [ProtoMember(3)]
        public int DisplayNameLanguageId { get; set; }
    }

    [ProtoContract]
    public class CastleUpgradeDataModel
    {
        [ProtoMember(1)]
        public CharacterData UnlockedCharacter { get; set; }
    }

    [ProtoContract]
    public class RewardDataModel
    {
        [ProtoMember(1)]
        public TreasureChest Chest { get; set; }
        [ProtoMember(2)]
        public CrateRewardModel Crates { get; set; }

        /// <summary>
        /// Chest and Crates stay null until they are assigned, or until the serializer finds their
        /// tags in the data.
        /// </summary>
        public RewardDataModel()
        {
        }
    }

    [ProtoContract]
    public class CrateRewardModel
    {
        [ProtoMember(1)]
        public int StandardItemCrates;
        [ProtoMember(2)]
        public int PremiumItemCrates;
        [ProtoMember(3)]
        public int StandardCharacterCrates;
        [ProtoMember(4)]
        public int PremiumCharacterCrates;

        public CrateRewardModel()
        {
            
        }

        /// <summary>
        /// True only when all four crate counts are zero, so a negative count also makes the reward
        /// non-empty. The value is computed on each read and is not serialized.
        /// </summary>
        [ProtoIgnore]
        public bool IsEmpty
        {
            get { return StandardCharacterCrates == 0 && PremiumCharacterCrates == 0 && StandardItemCrates == 0 && PremiumItemCrates == 0; }
        }
    }

    [ProtoContract]
    public class VerifiedPurchaseOrder
    {
        [ProtoMember(1)]
        public int ProductId;
        [ProtoMember(2)]
        public DateTime PurchaseDate;
        [ProtoMember(3)]
        public DateTime LastRewardDate;

        public VerifiedPurchaseOrder()
        {

        }
    }

    [ProtoContract]
    public class SystemNotice
    {
        [ProtoMember(1)]
        public int TitleId;
        [ProtoMember(2)]
        public int MessageId;
        [ProtoMember(3)]
        public string Title;
        [ProtoMember(4)]
        public string Message;
        [ProtoMember(5)]
        public DateTime Timestamp;

        public SystemNotice()
        {

        }
    }
}
