/*
 * Reward kinds counting up from Character (0) to Experience (9), with no explicit values.
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
    public enum AccountRewardTypes
    {
        Character,
        Item,
        BattleBoost,
        BattleFlag,
        Gems,
        StandardCharacterCrates,
        PremiumCharacterCrates,
        StandardItemCrates,
        PremiumItemCrates,
        Experience,
    }
}
