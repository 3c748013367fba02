/*
 * Tournament reward kinds from NONE (0) to PREMIUM_CHARACTER_CRATE (5).
 */
namespace TorlaNex.MightAndMayhem.Client.Data
{
    public enum ArenaTournamentRewardTypes
    {
        NONE,
        STANDARD_CHEST,
        STANDARD_ITEM_CRATE,
        STANDARD_CHARACTER_CRATE,
        PREMIUM_ITEM_CRATE,
        PREMIUM_CHARACTER_CRATE
    }
}
