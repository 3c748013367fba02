/*
 * Item crate kinds from None (0) up to Prestige (5).
 */
namespace TorlaNex.MightAndMayhem.Client.Data
{
    public enum ItemCrateTypes
    {
        None = 0,
        Standard = 1,
        Premium = 2,
        AllianceCache,
        SuperSpecial,
        Prestige,
    }
}
