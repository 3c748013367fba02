/*
 * Multiplies the wearer's damage against poisoned targets while one of the wearer's active
 * abilities is in progress. OnAbilityActivated calls Activate when the wearer starts a non-Pursue,
 * non-passive ability, and ExecuteLogic sets happened. While happened holds, OnDamageAllocation
 * scales matching damage through its ref parameter, and OnAbilityComplete clears the flag.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_Item_DamagePoisoned : BattleAbilityEffect
{
	#region Initalization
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
		
		// Pursue and passive abilities never arm the bonus.
		if (ability.Type == AbilityTypes.Pursue || ability.Type == AbilityTypes.Passive) return;
		
		if (SourceCharacter == null) return;
		if (SourceCharacter != ability.SourceCharacter) return;
		
		Activate(null, true);
	}
	
	private void OnAbilityComplete(BattleAbility ability, CharacterManager target, bool success)
	{
		if (SourceAbility == null) return;
		if (SourceAbility != ability) return;
		
		// happened is reset only when the completing ability is this effect's own SourceAbility.
		// Completions of other abilities leave it set.
		happened = false;
	}
	
	private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float damage)
	{
		if (effect == null) return;
		
		if (SourceCharacter == null) return;
		if (SourceCharacter != effect.SourceCharacter) return;
		
		if (target == null) return;
		// Poison must be active on the target at the moment damage is allocated.
		if (!target.HasStatusEffect(EffectTypes.Poison)) return;
		
		if (!happened) return;
		
		// Multiplier is added to 1, so with a Multiplier of 0.5, 100 damage becomes 150.
		damage = damage * (Multiplier + 1.0f);
	}
	#endregion
}
