/*
 * Multiplies the wearer's damage against characters whose base race is HellIsDark_Imp during the
 * wearer's own abilities. Starting a non-Pursue, non-passive ability by the wearer calls Activate,
 * and ExecuteLogic sets happened. OnDamageAllocation scales matching damage through its ref
 * parameter, and OnAbilityComplete for this effect's SourceAbility clears the flag.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_Item_ImpDamage : BattleAbilityEffect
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
		
		// Completions of any other ability leave happened unchanged.
		happened = false;
	}
	
	private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float damage)
	{
		if (effect == null) return;
		
		if (SourceCharacter == null) return;
		if (SourceCharacter != effect.SourceCharacter) return;
		
		if (target == null) return;
		// The race comes from the base character, not from the cached battle state.
		if (target.CachedCharacter.GetBaseCharacter().CharacterRace != CharacterRaces.HellIsDark_Imp) return;
		
		if (!happened) return;
		
		// With a Multiplier of 1 the damage doubles, so 60 becomes 120.
		damage = damage * (Multiplier + 1.0f);
	}
	#endregion
}
