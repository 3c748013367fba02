/*
 * Turns damage dealt by the owner's abilities, other than normal attacks, into healing.
 * OnDamageApplied stores amount times Multiplier in amountToHeal and calls Activate. ExecuteLogic
 * then heals its target by the stored value, so the field carries the number from the event to the
 * heal.
 */
using System;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

[Serializable, UsedImplicitly]
public class BattleAbilityEffect_HealBasedOnDamage : BattleAbilityEffect
{
	/// <summary>
	/// Each qualifying damage event overwrites this value rather than adding to it.
	/// </summary>
	float amountToHeal = 0;

	public override void Init (BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init (ability, abilityEffect);

		//Ser up global events
		BattleEvents.OnDamageApplied += OnDamageApplied;
	}
	
	public override void Remove ()
	{
		base.Remove ();

		//Remove global events
		BattleEvents.OnDamageApplied -= OnDamageApplied;
	}
	
	public override void ExecuteLogic (CharacterManager target)
	{
		base.ExecuteLogic (target);

		if (target == null)
		{
			return;
		}

		target.ApplyHeal(this, amountToHeal, QueuedTextTriggers.OnVisualImpact, false, "vitality");
	}
	
	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (effect == null)
		{
			return;
		}

		// Effects with no source ability are skipped, because the normal-attack test needs one.
		if (effect.SourceAbility == null)
		{
			return;
		}

		if (effect.SourceAbility.Type == AbilityTypes.NormalAttack)
		{
			return;
		}

		if (SourceCharacter == null)
		{
			return;
		}

		if (SourceCharacter != effect.SourceCharacter)
		{
			return;
		}

		// For example, 80 damage with a Multiplier of 0.25 stores 20 to heal.
		amountToHeal = amount * Multiplier;
		Activate (null, true, false);
	}
}
