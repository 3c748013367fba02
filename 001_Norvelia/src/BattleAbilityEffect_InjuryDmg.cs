/*
 * Applies an Injury status effect to enemies damaged by the owner, once an ability animation
 * completes. OnDamageApplied keeps damage from the owner's effects, other than normal attacks,
 * that lands on another team, and calls Activate with the damaged character. ExecuteLogic adds
 * distinct targets to a list. OnAbilityAnimationComplete applies Injury to every listed target and
 * empties the list.
 */
using System;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Damage Ability. Applys Injury effect afterwards.
/// </summary>
[System.Serializable, UsedImplicitly]
public class BattleAbilityEffect_InjuryDmg : BattleAbilityEffect
{
	/// <summary>
	/// Holds the enemies damaged since the last animation completion, each listed once.
	/// </summary>
	private List<CharacterManager> targets = new List<CharacterManager> ();

	public override void Init (BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init (ability, abilityEffect);

		//Ser up global events
		BattleEvents.OnDamageApplied += OnDamageApplied;
		BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
	}

	public override void Remove ()
	{
		base.Remove ();

		//Remove global events
		BattleEvents.OnDamageApplied -= OnDamageApplied;
		BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
	}

	public override void ExecuteLogic (CharacterManager target)
	{
		base.ExecuteLogic (target);

		if (targets.Contains(target))
		{
			return;
		}

		targets.Add(target);
	}

	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (effect == null)
		{
			return;
		}

		// Damage from an effect with no source ability still counts here; only normal attacks are
		// excluded.
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.NormalAttack)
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

		if (target == null)
		{
			return;
		}

		// Damage to the owner's own team is ignored.
		if (SourceCharacter.TeamId == target.TeamId)
		{
			return;
		}
		
		// The damaged character is passed as the target, where the other handlers here pass null.
		Activate(target, true, false);
	}

	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		// The ability argument is not checked, so the completion of any ability's animation
		// empties the list.
		if (targets.Count == 0)
		{
			return;
		}

		for (int i = 0; i < targets.Count; i++)
		{
			// The potency comes from Multiplier, and BaseValue is truncated to an int.
			targets[i].ApplyEffect(this, EffectTypes.Injury, 5090, (int)BaseValue, Multiplier, true, true, true, string.Empty, string.Empty);
		}

		targets.Clear();
	}
}
