namespace TorlaNex.MightAndMayhem.Client.Data
{
    //Maps to OrderReceiptSaleTypes in DB
    public enum SaleTypes
    {
        /// <summary>
        /// This enum maps to the database, and counting from 1 makes FIGHTER_CRATE 34.
        /// </summary>
        STANDARD_CRATE = 1,
        PREMIUM_CRATE,
        ELITE_TOURNAMENT_ENTRY_FEE,
        BUNDLE_ID,
        FLAG_ID,
        SKIN_ID,
        BATTLE_BOOST_ID,
        WORLD_EVENT_CONTINUE,
        REVIVE_TIME,
        /// <summary>
        /// UNUSED_1 holds 10, so the members after it keep their database codes.
        /// </summary>
        UNUSED_1,
        REVIVE_AND_CONTINUE,
        ITEM_UNEQUIP,
        ITEM_UPGRADE,
        CHARACTER_EVOLVE,
        GOLD_FILL,
        BUNDLE_ALL,
        FLAG_ALL,
        SKIN_ALL,
        BATTLE_BOOST_ALL,
        REVIVE_COST,
        REVIVE_FINISH,
        XP_BOOST,
        BATTLE_BOOST_PACK_ID,
        BATTLE_BOOST_PACK_ALL,
        ALLIANCE_CREATION_COST,
        ALLIANCE_BOOST_ID,
        ALLIANCE_BOOST_ALL,
        ALLIANCE_RAID_COST,
        ALLIANCE_RAID_COOLDOWN,
        WORLDEVENT_STANDARD_CRATE,
        WORLDEVENT_PREMIUM_CRATE,
        WORLDEVENT_CHARACTER_ID,
        WORLDEVENT_FLAG_ID,
        FIGHTER_CRATE
    }
}
