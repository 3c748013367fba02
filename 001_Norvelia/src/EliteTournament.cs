using TorlaNex.MightAndMayhem.Client.Data;

/// <summary>
/// Rules of the elite tournament (the draft): fee, team size, fighter level, and the ranks reached
/// by victories. A rank starts every RankStep victories, up to MaxRank victories.
/// </summary>
public static class EliteTournament
{
    /// <summary>
    /// Gems per entry after the free one, before sale adjustment.
    /// </summary>
    public const int EntryFee = 100;

    /// <summary>
    /// Characters drafted before the item draft starts.
    /// </summary>
    public const int DraftCharacterLimit = 3;

    /// <summary>
    /// Level of every drafted fighter.
    /// </summary>
    public const int DefaultCharacterLevel = 10;

    /// <summary>
    /// Victories between two ranks.
    /// </summary>
    public const int RankStep = 4;

    /// <summary>
    /// Victories that reach the top rank and end the tournament.
    /// </summary>
    public const int MaxRank = 20;

    static readonly int[] rankNameIds = new int[]
    {
        LocalizationKeys.DRAFT_RANK_1,
        LocalizationKeys.DRAFT_RANK_2,
        LocalizationKeys.DRAFT_RANK_3,
        LocalizationKeys.DRAFT_RANK_4,
        LocalizationKeys.DRAFT_RANK_5,
        LocalizationKeys.DRAFT_RANK_6,
    };

    /// <summary>
    /// Rank 1 to 6, e.g. 0 to 3 victories are rank 1 and 20 or more rank 6.
    /// </summary>
    public static int GetRankNumber(int victories)
    {
        return System.Math.Min(System.Math.Max(victories, 0), MaxRank) / RankStep + 1;
    }

    /// <summary>
    /// The string id of the rank's name.
    /// </summary>
    public static int GetDraftRank(int victories)
    {
        return rankNameIds[GetRankNumber(victories) - 1];
    }

    /// <summary>
    /// Victories still needed before the one that reaches the next rank, e.g. 12 gives 3 (the
    /// 16th victory ranks up). 0 at the top rank.
    /// </summary>
    public static int GetProgressToNextRank(int victories)
    {
        if (victories >= MaxRank)
        {
            return 0;
        }

        return GetRankNumber(victories) * RankStep - victories - 1;
    }

    /// <summary>
    /// How far into the current rank, 0 at its first victory count and below 1 before the next;
    /// 0 at the top rank.
    /// </summary>
    public static float GetProgressToNextRankRatio(int victories)
    {
        if (victories >= MaxRank)
        {
            return 0f;
        }

        return (float)(System.Math.Max(victories, 0) % RankStep) / RankStep;
    }

    /// <summary>
    /// Crates for finishing at the rank: one standard item crate per rank, a standard character
    /// crate from rank 2, a premium item crate from rank 4 and a premium character crate at rank 6.
    /// </summary>
    public static CrateRewardModel GetDraftRankRewards(int victories)
    {
        int rank = GetRankNumber(victories);

        CrateRewardModel rewards = new CrateRewardModel();
        rewards.StandardItemCrates = rank;
        rewards.StandardCharacterCrates = rank >= 2 ? 1 : 0;
        rewards.PremiumItemCrates = rank >= 4 ? 1 : 0;
        rewards.PremiumCharacterCrates = rank >= 6 ? 1 : 0;
        return rewards;
    }
}
