namespace TorlaNex.MightAndMayhem.Client.Models
{
    using TorlaNex.MightAndMayhem.Client.Data;
    using ProtoBuf;

    /// <summary>
    /// One entry in the daily reward schedule. Which fields matter depends on RewardType:
    /// TreasureChest applies to chest rewards, ItemId and ItemQuantity to item rewards.
    /// </summary>
    [ProtoContract]
    public class DailyReward
    {
        /// <summary>
        /// Gets or sets the identifier of the daily reward
        /// </summary>
        [ProtoMember(1)]
        public int DailyRewardID { get; set; }

        /// <summary>
        /// Gets or sets the treasure chest that is awarded on the day of the reward
        /// </summary>
        [ProtoMember(2)]
        public TreasureChest TreasureChest { get; set; }

        /// <summary>
        /// Gets or sets the type of reward
        /// </summary>
        [ProtoMember(3)]
        public DailyRewardTypes RewardType { get; set; }

        /// <summary>
        /// Gets or sets the title of the daily reward
        /// </summary>
        [ProtoMember(4)]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the descriptive text of the daily reward
        /// </summary>
        [ProtoMember(5)]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the quantity of the item awarded
        /// </summary>
        [ProtoMember(6)]
        public int ItemQuantity { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the item
        /// </summary>
        [ProtoMember(7)]
        public int ItemId { get; set; }

        /// <summary>
        /// Gets or sets the atlas id of the daily reward icon
        /// </summary>
        [ProtoMember(8)]
        public int IconAtlasId { get; set; }

        /// <summary>
        /// Icon inside the atlas named by IconAtlasId; the two values are used as a pair.
        /// </summary>
        [ProtoMember(9)]
        public int IconId { get; set; }
    }
}
