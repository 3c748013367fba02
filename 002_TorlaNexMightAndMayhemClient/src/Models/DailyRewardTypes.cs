/*
 * Reward kinds numbered from Orbs (0) to Chest (5).
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
    public enum DailyRewardTypes
    {
        Orbs,
        Gold,
        Gems,
        Item,
        BattleBoost,
        Chest
    }
}
