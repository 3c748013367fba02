/*
 * Protobuf contract holding the counts of standard crates, premium crates and gems in one season
 * reward.
 */
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
	[ProtoContract]
	public class ArenaTournamentSeasonReward
	{
		[ProtoMember (1)]
		public int StandardCrates;

		[ProtoMember (2)]
		public int PremiumCrates;

		[ProtoMember (3)]
		public int Gems;
	}
}
