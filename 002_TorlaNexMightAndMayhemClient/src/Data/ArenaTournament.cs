/*
 * Static rules for arena standing: trophy counts map to six named trophy ranks, and a percentile
 * maps to one of three season ranks, each with an int reward. The trophy thresholds 150, 400, 750,
 * 1250 and 2000 are written out separately in four trophy methods. A change to one threshold must
 * be repeated in all four methods.
 */
namespace TorlaNex.MightAndMayhem.Client.Data
{
	public class ArenaTournament
	{

		#region Tournament Ranking

		public static int MaxTrophyRank 
		{
			get { return 6; }
		}

		/// <summary>
		/// Each threshold is the lowest count of its rank. For example, 149 gives rank 1, 150 gives
		/// rank 2, and 2000 or more gives rank 6.
		/// </summary>
		public static int GetTrophyRank(int trophies)
		{
			if(trophies < 150)
				return 1;
			else if(trophies < 400)
				return 2;
			else if(trophies < 750)
				return 3;
			else if(trophies < 1250)
				return 4;
			else if(trophies < 2000)
				return 5;
			else 
				return 6;
		}

		public static int GetTrophyRankRequirement(int rank)
		{
			switch(rank)
			{
			    case 6:
				    return 2000;
			    case 5:
				    return 1250;
			    case 4:
				    return 750;
			    case 3:
				    return 400;
			    case 2:
				    return 150;
			    default:
				    return 0;
			 }
		}

		public static string GetTrophyRankName(int rank)
		{
			switch(rank)
			{
			    case 6:
				    return "Paragon";
			    case 5:
				    return "Master";
			    case 4:
				    return "Hero";
			    case 3:
				    return "Knight";
			    case 2:
				    return "Brawler";
			    default:
				    return "Rookie";
			}
		}

		/// <summary>
		/// Rank 1 maps to enum value 0, so the reward enum must follow rank order. No range check
		/// is made.
		/// </summary>
		public static ArenaTournamentRewardTypes GetTrophyRankReward (int rank)
		{
			return (ArenaTournamentRewardTypes)(rank-1);
		}
	
		public static int GetProgressToNextTrophyRank(int trophies)
		{
			if(trophies >= 2000)
				return 0;
			else if(trophies >= 1250)
				return 2000 - trophies;
			else if(trophies >= 750)
				return 1250 - trophies;
			else if(trophies >= 400)
				return 750 - trophies;
			else if(trophies >= 150)
				return 400 - trophies;
			else 
				return 150 - trophies;
		}

		/// <summary>
		/// Returns the fraction of the current band already covered. For example, 1000 gives (1000
		/// - 750) / 500 = 0.5. At 2000 or more it returns 0, not 1.
		/// </summary>
		public static float GetProgressToNextTrophyRankRatio(int victories)
		{
			if(victories >= 2000)
				return 0f;
			else if(victories >= 1250)
				return (victories-1250f)/750f;
			else if(victories >= 750)
				return (victories-750f)/500f;
			else if(victories >= 400)
				return (victories-400f)/350f;
			else if(victories >= 150)
				return (victories-150f)/250f;
			else 
				return victories/150f;
		}

		#endregion

		#region Seasonal Ranking

		public static int MaxSeasonRank 
		{
			get { return 3; }
		}

		/// <summary>
		/// Checks the top rank first. For example, 96 meets 95 but not 98, giving rank 2; anything
		/// under 90 gives 0.
		/// </summary>
		public static int GetSeasonRank(int percentile)
		{
			if(percentile >= GetSeasonRankRequirement(3))
				return 3;
			else if(percentile >= GetSeasonRankRequirement(2))
				return 2;
			else if(percentile >= GetSeasonRankRequirement(1))
				return 1;
			else
				return 0;
		}

		public static int GetSeasonRankRequirement(int rank)
		{
			switch(rank)
			{
			    case 3:
				    return 98;
			    case 2:
				    return 95;
			    case 1:
				    return 90;
			    default:
				    return 0;
			}
		}

		public static int GetSeasonRankReward(int rank)
		{
			switch(rank)
			{
			    case 3:
				    return 500;
			    case 2:
				    return 250;
			    case 1:
				    return 100;
			    default:
				    return 0;
			}
		}

		#endregion
	}
}
