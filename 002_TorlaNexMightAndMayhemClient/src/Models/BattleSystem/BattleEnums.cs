namespace TorlaNex.MightAndMayhem.Client.Models.BattleSystem
{
    /// <summary>
    /// The kind of battle; it decides rewards, rules and which results screen is shown.
    /// </summary>
    public enum BattleTypes
    {
        Standard = 0,
        Campaign,
        Mission,
        Tutorial,
        Training,
        Sandbox,
        Playground,
        Spar,
        Range,
        Hack,
        Custom,
        FrontPage,
        TheBazaar,
        Quest,
        Survival,
        Player,
        PVP,
        Arena,
        Ranked,
        Casual,
        Duel,
        CoOp,
        Championship,
        Draft,
        Elite,
        EliteDraft,
        EliteTournament,
        WorldEvent,
        Horde,
        HordeEncounter,
        CHAMPION_HORDE,
        Boss,
        BossEncounter,
        SoloEncounter,
        Raid,
        RaidBoss,
        RaidBattle,
        RaidBossBattle,
        RaidHordeBattle,
        Alliance,
        AllianceBattle,
        AllianceArena,
        AllianceRaid,
        AllianceRaidBoss,
        AllianceRaidSkirmish,
    }

    /// <summary>
    /// A player's role in a team battle.
    /// </summary>
    public enum TeamRoles
    {
        None = 0,
        Damage,
        Tank,
        Healer,
        Attacker,
        Fighter,
        Medic,
        Morale,
        Rally,
    }

    /// <summary>
    /// Which AI drives the computer's team.
    /// </summary>
    public enum AITypes
    {
        Standard = 0,
        Basic,
        Simple,
        Smart,
        Tutorial,
    }

    /// <summary>
    /// Where a duel request stands.
    /// </summary>
    public enum DuelStates
    {
        PENDING = 0,
        Requested,
        Approaching,
        Rejected,
        InvalidTargetDuelDisabled,
        InvalidTargetUserBlocked,
    }

    /// <summary>
    /// What a BattleEvent reports.
    /// </summary>
    public enum BattleEventTypes
    {
        Ability = 0,
        BattleBoost,
        Emote,
        BeginRound,
        EndRound,
        Forfeit,
        PlayerDisconnected,
        PlayerReconnected,
    }
}
