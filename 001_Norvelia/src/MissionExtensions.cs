#region Using Statements

using System;
using System.Linq;

using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

#endregion Using Statements

/// <summary>
/// Represents mission data extensions.
/// </summary>
public static class MissionExtensions
{
    #region Nested Declarations
    #region Enums

    /// <summary>
    /// Represents the different mission difficulties.
    /// </summary>
    public enum MissionDifficulties
    {
        /// <summary>
        /// An invalid mission difficulty.
        /// </summary>
        Invalid = 0,
        /// <summary>
        /// A normal mission difficulty.
        /// </summary>
        Normal = 1,
        /// <summary>
        /// A heroic mission difficulty.
        /// </summary>
        Heroic = 2,
        /// <summary>
        /// A champion mission difficulty.
        /// </summary>
        Champion = 3,
    }

    #endregion Enums
    #endregion Nested Declarations

    #region Methods

    /// <summary>
    /// Gets the current difficulty of a mission.
    /// </summary>
    /// <param name="mission">
    /// The mission.
    /// </param>
    /// <returns>
    /// The current difficulty of the mission.
    /// </returns>
    public static int CurrentDifficulty(this Mission mission)
    {
        // Difficulty comes from the account's campaign setting for every mission; the mission
        // argument is not consulted.
        return Account.account.CampaignDifficulty;
    }

    /// <summary>
    /// Gets the reward for a specified difficulty of a specified mission with the selected team.
    /// </summary>
    /// <param name="mission">
    /// The mission we want to get the reward from.
    /// </param>
    /// <param name="difficulty">
    /// The mission difficulty.
    /// </param>
    /// <param name="selectedTeamLevel">
    /// The total levels of characters in this mission.
    /// </param>
    /// <returns>
    /// A list of integers that represents the orb and gold reward.
    /// </returns>
    public static int[] GetReward(this Mission mission, int difficulty, int selectedTeamLevel)
    {
        int multiplier = 1;
        int mLevel = mission.MissionLevel;

        // Heroic and champion raise the effective mission level by 35 and 95 before rewards are
        // converted.
        if (difficulty == 2) mLevel += 35;
        if (difficulty == 3) mLevel += 95;

        // When the account's difficulty is at least the requested one, the reward is reduced. The
        // team total is compared against the selected team level, and any surplus in the selected
        // team lowers the level before it is halved.
        if (mission.CurrentDifficulty() >= difficulty)
        {
            int missionTeamAverageLevel = 0;
            foreach (var character in mission.Team)
            {
                if (character == null) continue;
                // Despite the name, this sums the levels, adding 7 per character on heroic or 15
                // on champion; it is not averaged.
                missionTeamAverageLevel += character.Level + (difficulty == 2 ? 7 : 0) + (difficulty == 3 ? 15 : 0);
            }

            int levelOverride = Math.Max(0, selectedTeamLevel - missionTeamAverageLevel);
            // Math.Max keeps the level at 1 or more, so the zero check below never sets the
            // multiplier to zero. For example, a level of 40 with a surplus of 10 gives (40 - 10)
            // / 2 = 15.
            mLevel = Math.Max(1, (mLevel - levelOverride) / 2);
            if (mLevel == 0) multiplier = 0;
        }
        else
        {
            // Outside the reduced case, story missions pay 3 times and elite missions 5 times;
            // other types keep a multiplier of 1.
            if (mission.MissionType == MissionTypes.Story) multiplier = 3;
            if (mission.MissionType == MissionTypes.Elite) multiplier = 5;
        }
        
        // Orbs are divided by 3 after multiplying, using integer division. A story multiplier of 3
        // therefore gives the base orb amount, and a multiplier of 1 gives a third of it, rounded
        // down.
        int orbsReward = DataUtils.ConvertLevelToOrbs(mLevel) * multiplier / 3;
        int goldReward = DataUtils.ConvertLevelToGold(mLevel) * 2 * multiplier;

        return new[] { orbsReward, goldReward };
    }

    /// <summary>
    /// Gets a value indicating whether the mission has been unlocked.
    /// </summary>
    /// <param name="mission">
    /// The mission to test against.
    /// </param>
    /// <returns>
    /// True if the mission is unlocked, otherwise, false.
    /// </returns>
    public static bool IsUnlocked(this Mission mission)
    {
        // Mission 1 is always unlocked. Beyond that, a mission is unlocked if it is completed or
        // if it is listed as unlocked by the most recently completed mission.
        if (mission.ID == 1) return true;
        if (Account.account.CampaignMissions.Contains(mission.ID)) return true;
        // Only the last entry of the completed list is checked, so the list's order matters.
        if (Account.account.CampaignMissions != null && Account.account.CampaignMissions.Count > 0 && GameMetadata.Missions != null && GameMetadata.Missions.ContainsKey(Account.account.CampaignMissions.Last()))
        {
            var m = GameMetadata.Missions[Account.account.CampaignMissions.Last()];
            if (m != null && m.UnlockedMissionIDs != null && m.UnlockedMissionIDs.Count > 0)
                if (m.UnlockedMissionIDs.Contains(mission.ID)) return true;
            return false;
        }
        else
            return false;
    }

    /// <summary>
    /// Gets a value indicating whether a mission has been completed.
    /// </summary>
    /// <param name="mission">
    /// The mission to test against.
    /// </param>
    /// <returns>
    /// True if the mission was completed, otherwise false.
    /// </returns>
    public static bool HasCompleted(this Mission mission)
    {
        return Account.account.CampaignMissions.Contains(mission.ID);
    }

    #endregion Methods
}
