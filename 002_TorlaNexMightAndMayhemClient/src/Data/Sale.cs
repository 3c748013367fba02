using System;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// A price change of one kind of purchase (Type, narrowed to one id by TypeId) between
    /// StartDate and EndDate: the cost is multiplied by CostMultiplier, then CostAdjustment is
    /// added.
    /// </summary>
    [ProtoContract]
    public class Sale
    {
        [ProtoMember(1)]
        public SaleTypes Type { get; set; }

        [ProtoMember(2)]
        public int TypeId { get; set; }

        [ProtoMember(3)]
        public float CostMultiplier { get; set; }

        [ProtoMember(4)]
        public int CostAdjustment { get; set; }

        [ProtoMember(5)]
        public DateTime StartDate { get; set; }

        [ProtoMember(6)]
        public DateTime EndDate { get; set; }

        [ProtoMember(7)]
        public int TitleId { get; set; }

        [ProtoMember(8)]
        public int DescriptionId { get; set; }

        [ProtoMember(9)]
        public int BannerId { get; set; }
    }
}
