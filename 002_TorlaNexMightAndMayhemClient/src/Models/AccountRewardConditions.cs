namespace TorlaNex.MightAndMayhem.Client.Models
{
    public enum AccountRewardConditions
    {
        /// <summary>
        /// Implicit values run from 0, so RAF_Castle3 is 0 and ArenaSeasonReward is 4.
        /// </summary>
        RAF_Castle3, //Referrals receive this reward when reaching castle level 3
        RAF_Castle5,
        RAF_Castle7,
        RAF_Castle9,
        ArenaSeasonReward,
        OverallLeaderboardRank,
        BrutalLeaderboardRank,
        LegendaryLeaderboardRank,
        MythicLeaderboardRank,
        Immediate,
    }
}
