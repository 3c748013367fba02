using TorlaNex.MightAndMayhem.Client.Data;

/// <summary>
/// Alliance state read against GameMetadata.
/// </summary>
public static class AllianceDataExtensions
{
    /// <summary>
    /// Whether the raid's cooldown, sale-adjusted as the menus show it, is still running since
    /// the time stored in RaidCooldowns.
    /// </summary>
    public static bool RaidOnCooldown(this AllianceData allianceData, int raidId)
    {
        if (!allianceData.RaidCooldowns.ContainsKey(raidId))
        {
            return false;
        }

        int cooldownTime = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ALLIANCE_RAID_COOLDOWN, GameMetadata.AllianceRaids[raidId].CooldownTime);

        return (ServerTime.Now - allianceData.RaidCooldowns[raidId]).TotalSeconds <= cooldownTime;
    }
}
