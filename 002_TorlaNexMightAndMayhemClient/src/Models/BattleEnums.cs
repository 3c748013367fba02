/*
 * Declares the enums for targeting methods, targeting restrictions, stat types, leaderboard types
 * and world event wave states. Each starts at 0, and every member after the first is numbered by
 * its position.
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
    /// <summary>
    /// Which characters an ability effect can be aimed at.
    /// </summary>
    public enum TargetingMethods
    {
        Self = 0,
        /// <summary>
        /// Numbered implicitly from Self = 0, so SingleEnemy is 1, Random is 21 and AllLeastHealth
        /// is 45. Inserting a member anywhere but the end renumbers everything after it, which
        /// changes what GameStruct's _TargetingMethods keys point at.
        /// </summary>
        SingleEnemy,
        SingleFriendly,
        AllEnemies,
        AllFriendlies,
        AllCharacters,
        Enemy,
        Enemies,
        Ally,
        Allies,
        AllAllies,
        Party,
        TargetAll,
        AllOtherCharacters,
        AllOtherCharactersNotSelf,
        AllEnemiesOther,
        AllAlliesOther,
        Allies_Others,
        AllyOtherCharacter,
        SelfDefend,
        SelfDefendOtherCharacter,
        Random,
        RandomIncludeCaster,
        RandomExcludeCaster,
        RandomFriendlyIncludeCaster,
        RandomFriendlyExcludeCaster,
        RandomAddingCasterToAlly,
        Enemy_Position_ClosestZ,
        Enemies_AdjacentToSelf,
        Enemies_AdjacentToAlly,
        EnemiesMarkedSquared,
        Ally_Position_Row,
        Ally_Position_Forward,
        Ally_Position_Backward,
        Ally_Position_Adjacent,
        Allies_Adjacent,
        TargetTopDown,
        TargetBottomUp,
        TargetSingleTop,
        TargetSingleBot,
        LowestHP,
        LowestLP,
        HighestHP,
        HighestLP,
        HighestMP,
        AllLeastHealth,
    }

    /// <summary>
    /// Whether an effect may target living or dead characters.
    /// </summary>
    public enum TargetingRestrictions
    {
        /// <summary>
        /// Alive is 0 and so is the default value; LivingOnly, Dead and DeadOnly are 1 to 3.
        /// </summary>
        Alive = 0,
        LivingOnly,
        Dead,
        DeadOnly,
    }

    /// <summary>
    /// The character stat an effect changes.
    /// </summary>
    public enum StatTypes
    {
        None = 0,
    }

    public enum LeaderboardTypes
    {
        /// <summary>
        /// Numbered by position, from AccountPvpNow = 0 up to ArenaEliteFractionMaxTrophies = 13.
        /// </summary>
        AccountPvpNow = 0,
        AccountPvpRecent,
        AccountPvpAllTime,
        AlliancePvpNow,
        AlliancePvpRecent,
        AlliancePvpAllTime,
        AccountFriends,
        RankedRegional,
        RankedAlliance,
        LadderRegional,
        LadderAlliance,
        ArenaElite,
        ArenaEliteCharMetric,
        ArenaEliteFractionMaxTrophies,
    }

    /// <summary>
    /// Where the current world event and its waves stand.
    /// </summary>
    public enum WorldEventWaveStates
    {
        /// <summary>
        /// Being 0, this is the value of an unset WorldEventWaveStates field.
        /// </summary>
        WorldEventNotActive = 0,
        WorldEventInProgress,
        WorldEventComplete,
    }
}
