namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// Maps to the codes on the server side
    /// </summary>
    [ProtoBuf.ProtoContract]
    public enum WorldEventReward
    {
        /// <summary>
        /// The enum is carried as its number, so None is 0 and EventItem6 is 18. These numbers must
        /// stay in step with the server codes.
        /// </summary>
        None,

        SmallChest,

        Chest,

        LargeChest,

        BossChest,

        BattleBoost,

        Gems,

        ItemCrate,

        PremiumItemCrate,

        CharacterCrate,

        PremiumCharacterCrate,

        Orbs,

        Gold,

        EventItem1,

        EventItem2,

        EventItem3,

        EventItem4,

        EventItem5,

        EventItem6
        
    }
}
