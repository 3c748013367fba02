using System;
using System.Collections.Generic;
using ProtoBuf;
using TorlaNex.MightAndMayhem.Client.Models;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// An entry of the real-money shop. The store SKUs and prices come from the game data; the
    /// Localized* texts are filled in by the store the client runs against.
    /// </summary>
    [ProtoContract]
    public class ShopProduct
    {
        [ProtoMember(1)]
        public int ProductID { get; set; }

        [ProtoMember(2)]
        public string SKU { get; set; }

        /// <summary>
        /// SKU sold instead while the product is on sale.
        /// </summary>
        [ProtoMember(3)]
        public string SKU_Sale { get; set; }

        [ProtoMember(4)]
        public int TitleId { get; set; }

        [ProtoMember(5)]
        public int DescriptionId { get; set; }

        /// <summary>
        /// Sprite key of the product's icon.
        /// </summary>
        [ProtoMember(6)]
        public string IconID { get; set; }

        [ProtoMember(7)]
        public float Price { get; set; }

        [ProtoMember(8)]
        public float Price_Sale { get; set; }

        [ProtoMember(9)]
        public bool IsOnSale { get; set; }

        /// <summary>
        /// Amount granted (per day for products with a Duration).
        /// </summary>
        [ProtoMember(10)]
        public int Value { get; set; }

        /// <summary>
        /// Days over which Value is granted again; 0 for a one-off grant.
        /// </summary>
        [ProtoMember(11)]
        public int Duration { get; set; }

        [ProtoMember(12)]
        public DateTime StartDate { get; set; }

        [ProtoMember(13)]
        public DateTime EndDate { get; set; }

        [ProtoMember(14)]
        public bool DisplayInShop { get; set; }

        /// <summary>
        /// How the product is bought and how often.
        /// </summary>
        [ProtoMember(15)]
        public PurchaseTypes PurchaseType { get; set; }

        [ProtoIgnore]
        public string LocalizedPrice { get; set; }

        [ProtoIgnore]
        public string LocalizedPrice_Sale { get; set; }

        [ProtoIgnore]
        public string LocalizedCurrencySymbol { get; set; }

        /// <summary>
        /// PurchasedOnce (4) products can be bought a single time; PurchasedRepeatable ones again
        /// and again. Cash, Gems, Points and Stamina name what the product is paid with.
        /// </summary>
        public enum PurchaseTypes
        {
            None = 0,
            Purchased = 1,
            PurchasedRepeatable = 2,
            PurchasedOnceSandboxOnly = 3,
            PurchasedOnce = 4,
            Cash = 5,
            Gems = 6,
            Points = 7,
            Stamina = 8,
        }
    }

    /// <summary>
    /// A bundle listed in the game data; bundles are looked up by id only.
    /// </summary>
    [ProtoContract]
    public class ShopBundle
    {
        [ProtoMember(1)]
        public int ID { get; set; }
    }

    /// <summary>
    /// What a bought bundle grants.
    /// </summary>
    [ProtoContract]
    public class ShopBundleData
    {
        public ShopBundleData()
        {
            this.BattleFlags = new List<int>();
            this.BattleBoosts = new Dictionary<int, int>();
            this.Characters = new List<int>();
            this.Items = new List<TreasureChest>();
        }

        /// <summary>
        /// Recorded in AccountData.PurchasedBundles.
        /// </summary>
        [ProtoMember(1)]
        public int BundleType { get; set; }

        [ProtoMember(2)]
        public int Gems { get; set; }

        [ProtoMember(3)]
        public int Gold { get; set; }

        [ProtoMember(4)]
        public int Orbs { get; set; }

        [ProtoMember(5)]
        public int CharacterCrates { get; set; }

        [ProtoMember(6)]
        public int PremiumCharacterCrates { get; set; }

        [ProtoMember(7)]
        public int EliteCharacterCrates { get; set; }

        [ProtoMember(8)]
        public int ItemCrates { get; set; }

        [ProtoMember(9)]
        public int PremiumItemCrates { get; set; }

        [ProtoMember(10)]
        public List<int> BattleFlags { get; set; }

        /// <summary>
        /// Battle boost id to count.
        /// </summary>
        [ProtoMember(11)]
        public Dictionary<int, int> BattleBoosts { get; set; }

        /// <summary>
        /// Character ids unlocked.
        /// </summary>
        [ProtoMember(12)]
        public List<int> Characters { get; set; }

        /// <summary>
        /// Item crates, one chest each.
        /// </summary>
        [ProtoMember(13)]
        public List<TreasureChest> Items { get; set; }
    }
}
