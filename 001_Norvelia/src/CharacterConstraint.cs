/// <summary>
/// Which characters of a pool Account.GetCharacterPool returns.
/// </summary>
public enum CharacterConstraint
{
	/// <summary>
	/// Characters the account owns.
	/// </summary>
	OwnedOnly,
	/// <summary>
	/// Characters the account does not own and that crates do not give.
	/// </summary>
	LockedOnly,
	/// <summary>
	/// Characters the account does not own yet but can get from crates.
	/// </summary>
	UnownedOnly
}
