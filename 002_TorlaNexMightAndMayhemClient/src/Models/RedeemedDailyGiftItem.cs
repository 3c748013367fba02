/*
 * Nests the DailyGiftItem under tag 1 and the TreasureChest under tag 2 as protobuf sub-messages;
 * either one stays null until it is set.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.Network.Models;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Models
{
    /// <summary>
    /// A redeemed daily gift item
    /// </summary>
    [ProtoContract]
    public class RedeemedDailyGiftItem
    {
        [ProtoMember(1)]
        public DailyGiftItem GiftItem { get; set; }

        [ProtoMember(2)]
        public TreasureChest Chest { get; set; }
    }
}
