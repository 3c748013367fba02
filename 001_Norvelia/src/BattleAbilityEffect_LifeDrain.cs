/*
 * Heals the owner by a fraction of the damage dealt by its non-passive effects. OnDamageApplied
 * stores amount times Multiplier in amountToHeal and calls Activate. ExecuteLogic then heals by
 * the stored value, queued for visual impact.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using System;
using UnityEngine;

public class BattleAbilityEffect_LifeDrain : BattleAbilityEffect
{
	/// <summary>
	/// Holds only the heal for the most recent hit, because each qualifying damage event overwrites
	/// it before calling Activate.
	/// </summary>
	private float amountToHeal;

	public BattleAbilityEffect_LifeDrain() : base()
	{
		return;
	}

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnDamageApplied += new Action<BattleAbilityEffect, CharacterManager, string, float>(this.OnDamageApplied);
		return;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnDamageApplied -= new Action<BattleAbilityEffect, CharacterManager, string, float>(this.OnDamageApplied);
		return;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (this.SourceCharacter != null)
		{
			this.SourceCharacter.ApplyHeal(this, this.amountToHeal, QueuedTextTriggers.OnVisualImpact, false, "lifedrain");
		}
		return;
	}

	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (effect == null)
		{
			return;
		}
		if (effect.SourceAbility == null)
		{
			return;
		}
		if (effect.SourceAbility.Type == AbilityTypes.Passive)
		{
			return;
		}
		if (this.SourceCharacter == null || this.SourceCharacter != effect.SourceCharacter)
		{
			return;
		}
		// For example, 80 damage with a Multiplier of 0.25 stores a heal of 20.
		this.amountToHeal = amount * this.Multiplier;
		this.Activate(null, true, false);
		return;
	}
}
