/// <summary>
/// Alliance boost data the battle code checks by name.
/// </summary>
public class BoostData
{
    /// <summary>
    /// Ids of alliance boosts (AllianceBoost.Id in the game data) for Account.HasActiveAllianceBoost.
    /// Elsewhere the code checks 2 (a shield on heals) and 6 (no losses in duels within the
    /// alliance) by number.
    /// </summary>
    public static class BoostTypes
    {
        public const int Morale = 3;
        public const int AscendedCrest_CombatReadiness = 4;
        public const int AscendedCrest_EnduranceTraining = 5;
    }
}
