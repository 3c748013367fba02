/*
 * Battle flag abilities numbered 0 (NONE) to 6 (PVP_CHEST_QUALITY).
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
    public enum BattleFlagAbilities
    {
        NONE,
        CHEST_GOLD,
        CHEST_ORBS,
        CHEST_MATS,
        TROOP_TIME,
        CHEST_BOOST,
        PVP_CHEST_QUALITY
    }
}
