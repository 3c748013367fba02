namespace TorlaNex.MightAndMayhem.Client.Data
{
    //Mapped to the ChestType enum in the DB and in code on the Client and Server
    public enum ChestTypes
    {
        /// <summary>
        /// These values must match the database and server, so EMPTY is 0 and EVENT_CHEST is 9.
        /// </summary>
        EMPTY,
        SMALL,
        NORMAL,
        LARGE,
        LOCKED,
        BOSS,
        CRATE,
        PREMIUM_CRATE,
        GIFT_CHEST,
        EVENT_CHEST,
        AllianceRewardCrate,
        Cache,
        Loot,
        CHARACTER_BOOSTS,
        ITEM_CRATES,
        PREMIUM_ITEM_CRATES,
        Dungeon,
        RewardMedium,
    }
}
