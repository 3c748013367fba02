using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Node representation of an reward for leaderboard season.
/// </summary>
public class LeaderboardsMenu_SeasonReward : MonoBehaviour
{
    /// <summary>
    /// The requirement text.
    /// </summary>
    public LocalizedText Requirement;
    /// <summary>
    /// The reward text.
    /// </summary>
    public LocalizedText RewardText;
    
    /// <summary>
    /// The reward icon.
    /// </summary>
    public Image RankIcon;

	/// <summary>
	/// Shows 100 minus the rank requirement, so a requirement of 90 shows 10. Ranks other than 1 to
	/// 3 keep the icon's existing colour.
	/// </summary>
	public void Set(int rank)
	{
        // set the requirement
        Requirement.SetText(3245, 0, (100 - ArenaTournament.GetSeasonRankRequirement(rank)));
        // set the text
	    RewardText.SetText(ArenaTournament.GetSeasonRankReward(rank).ToString());

        // Set the color on the trophy e.g Color(R = 1, G = 0.85f, B = 0), Color(R = 1, G = 0.56f, B = 0)
	    switch (rank)
	    {
	        case 3:
                RankIcon.color = new Color(1f, 0.85f, 0f, 1f);
	            break;

            // Rank 2 explicitly resets to white, so a reused icon drops any earlier tint.
            case 2:
                RankIcon.color = new Color(1f, 1f, 1f, 1f);
                break;

            case 1:
                RankIcon.color = new Color(1f, 0.56f, 0f, 1f);
                break;
	    }
	}
}
