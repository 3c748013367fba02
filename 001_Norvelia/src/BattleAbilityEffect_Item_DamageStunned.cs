/*
 * Raises the wearer's damage against stunned targets during the wearer's own non-Pursue,
 * non-passive abilities. Starting such an ability calls Activate, and ExecuteLogic sets happened.
 * Each damage allocation from the wearer onto a stunned target is then scaled in place, until
 * OnAbilityComplete for this effect's SourceAbility resets the flag.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_Item_DamageStunned : BattleAbilityEffect
{
	#region Initialization
	public override void Init (BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init (ability, abilityEffect);
		
		BattleEvents.OnAbilityActivated += OnAbilityActivated;
		BattleEvents.OnAbilityComplete += OnAbilityComplete;
		BattleEvents.OnDamageAllocation += OnDamageAllocation;
	}
	
	public override void Remove ()
	{
		base.Remove ();
		
		BattleEvents.OnAbilityActivated -= OnAbilityActivated;
		BattleEvents.OnAbilityComplete -= OnAbilityComplete;
		BattleEvents.OnDamageAllocation -= OnDamageAllocation;
	}
	#endregion
	
	#region Logic
	public override void ExecuteLogic (CharacterManager target)
	{
		base.ExecuteLogic (target);
		
		happened = true;
	}
	
	private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
	{
		if (ability == null) return;
		
		// Pursue and passive abilities never arm it.
		if (ability.Type == AbilityTypes.Pursue || ability.Type == AbilityTypes.Passive) return;
		
		if (SourceCharacter == null) return;
		if (SourceCharacter != ability.SourceCharacter) return;
		
		Activate(null, true);
	}
	
	private void OnAbilityComplete(BattleAbility ability, CharacterManager target, bool success)
	{
		if (SourceAbility == null) return;
		if (SourceAbility != ability) return;
		
		// Completion of any other ability does not clear happened.
		happened = false;
	}
	
	private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float damage)
	{
		if (effect == null) return;
		
		if (SourceCharacter == null) return;
		// Only damage whose effect belongs to the wearer is scaled.
		if (SourceCharacter != effect.SourceCharacter) return;
		
		if (target == null) return;
		if (!target.HasStatusEffect(EffectTypes.Stun)) return;
		
		if (!happened) return;
		
		// A Multiplier of 0.25 turns 80 damage into 100, and a Multiplier of 0 leaves it
		// unchanged.
		damage = damage * (Multiplier + 1.0f);
	}
	#endregion
}
