/*
 * Protobuf message wrapping a redeemed AccountReward, nested as a sub-message under tag 1,
 * together with an ObjectId and an AccountRewardTypes value.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.Network.Models;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Models
{
    [ProtoContract]
    public class RedeemedAccountReward
    {
        [ProtoMember(1)]
        public AccountReward Reward { get; set; }

        [ProtoMember(2)]
        public int ObjectId { get; set; }

        [ProtoMember(3)]
        public AccountRewardTypes RewardType { get; set; }
    }
}
