/*
 * Fills one player leaderboard row with name, trophies, dense rank and battle flag. The local
 * account's row gets a pale green tint, and other rows show their background only when Rank is
 * odd.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardsMenu_PlayerNode : MonoBehaviour
{
    public LocalizedText Name;
    public LocalizedText Rank;
    public LocalizedText Trophies;
    public RawImage BattleFlag;
    
    public Image    Background;

    public void Set(LeaderboardAccountDataModel player)
    {
        if (player == null)
            return;

        Name.SetText(player.DisplayName, player.DisplayNameLanguageId);
        Trophies.SetText(player.Trophies.ToString());
        // The displayed number is DenseRank followed by a period, but the striping below depends
        // on Rank.
        Rank.SetText("{0}.", 0, player.DenseRank);

        DisplayUtils.SetBattleFlagIcon(player.ActiveBattleFlag, BattleFlag);

        if (player.AccountID == Account.AccountID)
        {
            Background.color = new Color(0.86f, 1f, 0.89f, 0.8f);
        }
        else
        {
            Background.enabled = player.Rank % 2 == 1;
        }
    }
}
