/*
 * Ability kinds numbered from Active (1) up to Shifter (22).
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
    /// <summary>
    /// No member has the value 0, so a default AbilityTypes has no name.
    /// </summary>
    public enum AbilityTypes
    {
        Active = 1,
        Passive,
        Assist,
        Action,
        Corrupt,
        Counter,
        BasicAttack,
        Trigger,
        NormalAttack,
        Pursue,
        Magic,
        Item,
        Damage,
        Skill,
        ActionMeterBoost,
        BaseAbility,
        Escort,
        Reaction,
        Collateral,
        AI,
        DoTDamage,
        Shifter,
    }
}
