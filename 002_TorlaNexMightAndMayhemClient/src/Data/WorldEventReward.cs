/*
 * Lists world event reward kinds as a protobuf-contract enum with implicit values counting up from
 * 0. Chests and currencies come first, then event items, boosts and equipment items.
 */
namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// Maps to the codes on the server side
    /// </summary>
    [ProtoBuf.ProtoContract]
    public enum WorldEventReward
    {
        /// <summary>
        /// None is 0, so a default value means no reward.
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

        EventItem6,
        /// <summary>
        /// The count continues past EventItem6 (18), so this member is 19 and
        /// Item_Equipment_Eternal is 25.
        /// </summary>
        Boost_Skill_Level4,
        Item_Equipment_Common,
        Item_Equipment_Rare,
        Item_Equipment_Epic,
        Item_Equipment_Legendary,
        Item_Equipment_Mythic,
        Item_Equipment_Eternal,
        Boost_UnitBonus,
        Boost_MythicContract,
        Boost_CoinBonus,
        Boost_Morale,
        Boost_DPS,
        Boost_UDamage,
        Item_Bonus_Unit,
        Item_Bonus_Skill,
        Item_Bonus_Equipment,
        Item_Bonus_Mythic,
        Item_Bonus_Eternal,
        /// <summary>
        /// Loot works out to 37, and inserting any member above it shifts every later value.
        /// </summary>
        Loot,
    }
}
