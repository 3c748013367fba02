using TorlaNex.MightAndMayhem.Client.Data;

/// <summary>
/// Reads a battle boost's ability through GameMetadata.
/// </summary>
public static class BattleBoostExtensions
{
    public static Ability GetAbility(this BattleBoost battleBoost)
    {
        return GameMetadata.Abilities[battleBoost.AbilityID];
    }
}
