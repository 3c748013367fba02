namespace TorlaNex.MightAndMayhem.Client.Data
{
    //MAPPED TO THE CODES IN THE DATABASE
    //API Codes should not exceed 127 (i.e. code within the range of 0 - 127 inclusive)
    public enum AccountStatistics
    {
        /// <summary>
        /// Counting from 1 makes MaxTrophies 21. New members must stay at or below 127.
        /// </summary>
        OrbsCollected = 1, //Orbs
        GemsCollected, //Gems
        GoldCollected, //Gold
        GoldSpent,
        OrbsSpent, //Orbs
        GemsSpent, //Gems
        TotalPvpKnockouts,
        TotalPveKnockouts,
        TotalPvpTroopsLost,
        TotalPveTroopsLost,
        TotalPvpWins,
        ItemsFound,
        BattleBoostsUsed,
        LootBagsCollected,
        GoldFromLootBags,
        FlawlessPvpVictories,
        ChestsGifted,
        TotalPvpBattles,
        ChestsReceived,
        FlawlessPveVictories,
        MaxTrophies
    }
}
