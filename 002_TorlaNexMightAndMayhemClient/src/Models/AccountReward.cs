/*
 * Protobuf message for a reward held for a recipient account, carrying a 64-bit RewardID, the
 * sender's ID and name, and an AccountRewardConditions value.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.Network.Models;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Models
{
    /// <summary>
    /// An item available to the user pending special conditions
    /// </summary>
    [ProtoContract]
    public class AccountReward
    {
        [ProtoMember(1)]
        public long RewardID { get; set; }

        [ProtoMember(2)]
        public int SenderID { get; set; }

        [ProtoMember(3)]
        public string SenderName { get; set; }

        [ProtoMember(4)]
        public int RecipientID { get; set; }

        [ProtoMember(5)]
        public AccountRewardConditions RewardCondition { get; set; }

        /// <summary>
        /// Tag 6 pairs with SenderName at tag 3; tag numbers, not declaration order, identify
        /// fields on the wire.
        /// </summary>
        [ProtoMember(6)]
        public int SenderNameLanguageId { get; set; }
    }
}
