/*
 * Protobuf message for a gift from one account to another, with the sender's name and its language
 * ID, a DailyGiftTypes kind and a free-form Data string.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.Network.Models;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Models
{
    [ProtoContract]
    public class DailyGiftItem
    {
        [ProtoMember(1)]
        public long DailyGiftID { get; set; }

        [ProtoMember(2)]
        public int SenderID { get; set; }

        [ProtoMember(3)]
        public string SenderName { get; set; }

        [ProtoMember(4)]
        public int RecipientID { get; set; }

        [ProtoMember(5)]
        public DailyGiftTypes GiftType { get; set; }

        [ProtoMember(6)]
        public string Data { get; set; }

        [ProtoMember(7)]
        public int SenderNameLanguageId { get; set; }

        public DailyGiftItem()
        {
            // A new item is a Chest gift until GiftType is set, and this includes an item
            // protobuf-net creates before reading fields.
            GiftType = DailyGiftTypes.Chest;
        }
    }
}
