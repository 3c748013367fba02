/*
 * Fills one alliance leaderboard row with the alliance's name, dense rank, trophy count and
 * three-part flag. Rows with an even Rank get a transparent background and rows with an odd Rank
 * get alpha 0.1, which produces striping.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardsMenu_AllianceNode : MonoBehaviour
{
    public LocalizedText Name;
    public LocalizedText Rank;
    public LocalizedText Trophies;
    public RawImage FlagPrimary;
    public RawImage FlagSecondary;
    public RawImage FlagTertiary;
    public Image Background;

    public void Set(AllianceListData alliance)
    {
        // A null alliance returns early, leaving whatever values the row already showed.
        if (alliance == null)
            return;

        Name.SetText(alliance.Name, alliance.NameLanguageId);
        Rank.SetText("{0}.", 0, alliance.DenseRank);
        Trophies.SetText(alliance.Trophies.ToString());
        DisplayUtils.SetAlpha(Background, ((alliance.Rank % 2 == 0) ? (0f) : 0.1f));

        DisplayUtils.SetAllianceFlag(alliance.FlagData, FlagPrimary, FlagSecondary, FlagTertiary);
    }
}
