/// <summary>
/// Raid difficulty ids as the raid data and loot tables number them.
/// </summary>
public enum AllianceRaidDifficulties
{
    NORMAL = 1,
    HEROIC = 2,
    CHAMPION = 3
}
