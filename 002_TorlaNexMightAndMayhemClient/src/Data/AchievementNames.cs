/*
 * Numbers each achievement kind with an explicit value from 1 to 20.
 */
namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// No member has the value 0, so a default or unset AchievementNames matches no named
    /// achievement.
    /// </summary>
    public enum AchievementNames
    {
        CastleRank = 1,
        EvolvedCharacter= 2,
        TrophyCount= 3,
        GoldCount= 4,
        ItemLooted = 5,
        ChallengesCompleted = 6,
        BattleBoostsUsed = 7,
        StarsCollected = 8,
        CharactersToLevel25 = 9,
        UrmukDefeated = 10,
        DragonKingDefeated = 11,
        ElitesAcquired = 12,
        ChestsOpened = 13,
        LootBagsOpened = 14,
        EnemiesKOd = 15,
        FlawlessPvPVictories = 16,
        TroopsTrained = 17,
        FlagsOwned = 18,
        ChestsGifted = 19,
        FriendsAcquired = 20
    }
}
