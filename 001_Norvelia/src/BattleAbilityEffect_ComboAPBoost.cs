using System.Collections.Generic;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Lowers its ability's cost by the source's total Combo stacks, then spends all of them once the
/// animation completes.
/// </summary>
public class BattleAbilityEffect_ComboAPBoost : BattleAbilityEffect
{
	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		// Subscribe to the modify event
		BattleEvents.OnAbilityCostCheck_Modify += OnAbilityCostCheck_Modify;

		// Subscribe to the complete event
		BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
	}

	public override void Remove()
	{
		base.Remove();

		// De-activate the modify event
		BattleEvents.OnAbilityCostCheck_Modify -= OnAbilityCostCheck_Modify;

		// Dee-activate the complete event
		BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
	}

	/// <summary>
	/// A Modify handler adjusts the cost other handlers produced rather than replacing it.
	/// </summary>
	private void OnAbilityCostCheck_Modify(BattleAbility ability, ref int value)
	{
		// Make sure we have a source ability
		if (SourceAbility == null)
		{
			return;
		}

		// Make sure we are the source
		if (SourceAbility != ability)
		{
			return;
		}

		// Make sure we have a source character
		if (SourceCharacter == null)
		{
			return;
		}

		// Make sure we have combo
		int comboStacks = 0;

		// Stacks from every Combo instance are summed, not just the first.
		foreach(StatusEffect effect in SourceCharacter.ActiveEffects)
		{
			if (effect.Data.Type != EffectTypes.Combo)
			{
				continue;
			}

			comboStacks += effect.Stacks;
		}

		// Make sure its positive
		if (comboStacks <= 0)
		{
			return;
		}

		// Subtract from value
		value -= comboStacks;
	}

	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		// Make sure we have a source ability
		if (SourceAbility == null)
		{
			return;
		}

		// Make sure we are the source
		if (SourceAbility != ability)
		{
			return;
		}

		// Make sure we have a source character
		if (SourceCharacter == null)
		{
			return;
		}

		// Remove combo
		SourceCharacter.RemoveAllEffectsByType(EffectTypes.Combo);
	}
}
