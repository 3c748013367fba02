using System.Linq;

using TorlaNex.MightAndMayhem.Client.Data;

public partial class Account
{
	/// <summary>
	/// The characters of the pool up to castle level poolId that meet the constraint, in metadata
	/// order.
	/// </summary>
	public static int[] GetCharacterPool(CharacterConstraint constraint, int poolId)
	{
		return GameMetadata.GetCharacterPool(poolId).Where(id =>
		{
			switch (constraint)
			{
				case CharacterConstraint.OwnedOnly:
					return HasCharacter(id);
				case CharacterConstraint.LockedOnly:
					return !HasCharacter(id) && !GameMetadata.Characters[id].IsAvailableInCrates;
				default:
					return !HasCharacter(id) && GameMetadata.Characters[id].IsAvailableInCrates;
			}
		}).ToArray();
	}

	/// <summary>
	/// A boost the alliance has bought is in its boost map, whether or not it is running.
	/// </summary>
	public static bool HasPurchasedAllianceBoost(int boostId)
	{
		return Alliance != null && Alliance.Boosts != null && Alliance.Boosts.ContainsKey(boostId);
	}
}
