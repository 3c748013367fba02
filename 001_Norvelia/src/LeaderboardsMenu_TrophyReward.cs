/*
 * Fills one row of the trophy-rank reward list for a given rank: trophy range, rank name and icon,
 * background tint and reward claim state. The claim state is read from the account's
 * claimed-reward list and trophy count only inside Set, so the row shows a new claim or new
 * trophies only after Set runs again.
 */
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;

public class LeaderboardsMenu_TrophyReward : MonoBehaviour {
	
	public LocalizedText TrophyRequirement;
	public LocalizedText RankName;
	public RawImage RankIcon;
	public Image RewardIcon;

	public Image Background;
	public GameObject RewardText;
	public GameObject ClaimReward;
	public GameObject ClaimComplete;

	[HideInInspector]public bool highlighted = false;

	/// <summary>
	/// Reuses the row's stored highlight flag, so a refresh keeps the row's current highlight.
	/// </summary>
	public void Set(int rank)
	{
		Set(rank, highlighted);
	}

	public void Set(int rank, bool highlight)
	{
		this.gameObject.SetId(rank);
		highlighted = highlight;
		if(rank < ArenaTournament.MaxTrophyRank)
		{
			// The range ends one below the next rank's requirement; if rank 2 needed 100 and rank
			// 3 needed 250, the text reads 100 - 249.
			TrophyRequirement.SetText("{0} - {1}", 0, new object[]{ArenaTournament.GetTrophyRankRequirement(rank), ArenaTournament.GetTrophyRankRequirement(rank+1)-1});
		}
		else
		{
			TrophyRequirement.SetText("{0}+", 0, new object[]{ArenaTournament.GetTrophyRankRequirement(rank)});
		}
		
		DisplayUtils.SetDraftRankIcon_ByRank(rank, RankIcon, true);
		RankIcon.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
		RankName.SetText(GetRankName(rank), 0, new object[]{});
		RewardText.SetActive(rank > 1);

		// The player's current rank gets a cyan tint that overrides the highlight shade.
		if(ArenaTournament.GetTrophyRank(Account.Trophies) == rank)
		{
			this.Background.color = new Color(0.45f, 1f, 1f, 0.12f);
		}
		else
		{
			this.Background.color = highlight ? new Color(0f, 0f, 0f, 0.25f) : new Color(0f, 0f, 0f, 0.1f);
		}


		if(ArenaTournament.GetTrophyRankReward(rank) == ArenaTournamentRewardTypes.NONE)
		{
			ClaimReward.SetActive(false);
			ClaimComplete.SetActive(false);
			RewardIcon.gameObject.SetActive(false);
		}
		else
		{
			RewardIcon.gameObject.SetActive(true);
			RewardIcon.sprite = SpriteMap.GetSprite(string.Format("bTR{0}", rank));
			// Claimed shows the completion mark, unclaimed with enough trophies shows the claim
			// button, and anything else shows neither.
			if(!Account.account.ArenaTournamentRewardsClaimed.Contains(rank))
			{
				if(Account.Trophies < ArenaTournament.GetTrophyRankRequirement(rank))
				{
					ClaimReward.SetActive(false);
					ClaimComplete.SetActive(false);
				}
				else
				{
					ClaimReward.SetActive(true);
					ClaimComplete.SetActive(false);
				}
			}
			else
			{
				ClaimReward.SetActive(false);
				ClaimComplete.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Ranks 1 to 6 map to fixed ids passed to RankName.SetText; any other rank yields 0.
	/// </summary>
	public static int GetRankName(int rank)
	{
		switch(rank)
		{
		case 1: return 4784;
		case 2: return 4785;
		case 3: return 4786;
		case 4: return 4788;
		case 5: return 4789;
		case 6: return 4790;
		default: return 0;
		}
	}
}
