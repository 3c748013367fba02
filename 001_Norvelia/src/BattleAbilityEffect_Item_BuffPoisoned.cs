/*
 * Boosts the wearer's power whenever the wearer takes poison damage. OnDamageApplied matches
 * poison damage landing on the wearer and calls Activate, and ExecuteLogic applies
 * PersonalPowerBoostP worth a quarter of the wearer's Power.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_Item_BuffPoisoned : BattleAbilityEffect
{
	#region Initialization
	public override void Init (BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init (ability, abilityEffect);
		
		BattleEvents.OnDamageApplied += OnDamageApplied;
	}
	
	public override void Remove ()
	{
		base.Remove ();
		
		BattleEvents.OnDamageApplied -= OnDamageApplied;
	}
	#endregion
	
	#region Logic
	public override void ExecuteLogic (CharacterManager target)
	{
		base.ExecuteLogic (target);
		
		if (SourceCharacter == null) return;
		
		// For a Power of 80 the boost value is 20.
		SourceCharacter.ApplyEffect(this,
									EffectTypes.PersonalPowerBoostP,
									5106,
									1,
									SourceCharacter.CachedCharacter.Power * .25f,
									false);
	}
	
	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (SourceCharacter == null) return;
		if (SourceCharacter != target) return;
		
		// This is an exact, case-sensitive string comparison, so "Poison" would not match.
		if (damageType != "poison") return;
		
		Activate(null, true);
	}
	#endregion
}
