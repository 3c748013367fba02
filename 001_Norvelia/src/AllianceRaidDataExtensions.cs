using TorlaNex.MightAndMayhem.Client.Data;

/// <summary>
/// A running raid read against its definition in GameMetadata.
/// </summary>
public static class AllianceRaidDataExtensions
{
    /// <summary>
    /// The level of the raid at the difficulty being run.
    /// </summary>
    public static int GetRaidLevel(this AllianceRaidData raidData)
    {
        return GameMetadata.AllianceRaids[raidData.Id].GetRaidLevel(raidData.Difficulty);
    }
}
