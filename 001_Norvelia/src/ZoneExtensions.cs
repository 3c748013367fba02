#region Using Statements

using System.Linq;
using System.Collections.Generic;

using TorlaNex.MightAndMayhem.Client.Data;

#endregion Using Statements

/// <summary>
/// Represents zone data extensions.
/// </summary>
public static class ZoneExtensions
{
    #region Methods

    /// <summary>
    /// Gets the level range for the specified zone.
    /// </summary>
    /// <param name="zone">
    /// The zone to check against.
    /// </param>
    /// <returns>
    /// A list of integers that represents the minimum and maximum level ranges.
    /// </returns>
    public static int[] GetLevelRange(this Zone zone)
    {
        var levelRange = new List<int>();
        // Missions that are missing from the metadata or null are skipped, so they never affect
        // the range.
        foreach (var mID in zone.MissionIDs)
        {
            if (!GameMetadata.Missions.ContainsKey(mID)) continue;
            var m = GameMetadata.Missions[mID];
            if (m == null) continue;
            levelRange.Add(m.MissionLevel);
        }

        levelRange.Sort();

        // A single mission gives the same minimum and maximum; an empty result gives {-1, -1}.
        if (levelRange.Count == 1)
            return new[] { levelRange[0], levelRange[0] };
        if (levelRange.Count > 1)
            return new[] { levelRange[0], levelRange.Last() };

        return new[] { -1, -1 };
    }

    /// <summary>
    /// Gets a value indicating whether the zone has been unlocked.
    /// </summary>
    /// <param name="zone">
    /// The zone to test against.
    /// </param>
    /// <returns>
    /// True if the zone is unlocked, otherwise, false.
    /// </returns>
    public static bool IsUnlocked(this Zone zone)
    {
        // Zone 1 is always unlocked; a zone with no missions never is, other than zone 1.
        if (zone.ID == 1) return true;
        if (zone.MissionIDs == null) return false;
        if (zone.MissionIDs.Count <= 0) return false;
        if (Account.account.CampaignMissions == null) return false;

        // The zone is unlocked if any of its missions has been completed.
        foreach (var m in zone.MissionIDs)
            if (Account.account.CampaignMissions.Contains(m))
                return true;

        // Otherwise, the zone is unlocked if any completed mission unlocks a mission in this zone.
        // These lookups index the metadata directly, so any unknown id throws.
        foreach (var m in Account.account.CampaignMissions)
            if (GameMetadata.Missions[m].UnlockedMissionIDs.Any(i => GameMetadata.Missions[i].ZoneID == zone.ID))
                return true;

        return false;
    }

    #endregion Methods
}
