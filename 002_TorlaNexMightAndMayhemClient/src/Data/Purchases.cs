using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// State of a store order as the server reports it.
    /// </summary>
    [ProtoContract]
    public class OrderStatus
    {
        [ProtoMember(1)]
        public int OrderID { get; set; }

        [ProtoMember(2)]
        public int ProductID { get; set; }

        [ProtoMember(3)]
        public OrderStatusCodes StatusCode { get; set; }

        /// <summary>
        /// Token handed to the store with the purchase, so the server can match its receipt.
        /// </summary>
        [ProtoMember(4)]
        public string Token { get; set; }

        /// <summary>
        /// The verified order; set once the purchase is verified.
        /// </summary>
        [ProtoMember(5)]
        public VerifiedPurchaseOrder PurchaseOrder { get; set; }
    }

    /// <summary>
    /// A Google Play purchase; no field is read by the game.
    /// </summary>
    [ProtoContract]
    public class GooglePurchase
    {
    }

    /// <summary>
    /// An Amazon receipt for the server to verify.
    /// </summary>
    [ProtoContract]
    public class AmazonPurchase
    {
        [ProtoMember(1)]
        public string AmazonUserId { get; set; }

        [ProtoMember(2)]
        public string AmazonPurchaseToken { get; set; }

        [ProtoMember(3)]
        public bool IsSandbox { get; set; }

        [ProtoMember(4)]
        public string OrderToken { get; set; }
    }

    /// <summary>
    /// A Steam order for the server to process or verify.
    /// </summary>
    [ProtoContract]
    public class SteamPurchase
    {
        [ProtoMember(1)]
        public int OrderId { get; set; }

        [ProtoMember(2)]
        public string SteamId { get; set; }
    }

    /// <summary>
    /// A Facebook payment; no field is read by the game.
    /// </summary>
    [ProtoContract]
    public class FacebookPurchase
    {
    }
}
