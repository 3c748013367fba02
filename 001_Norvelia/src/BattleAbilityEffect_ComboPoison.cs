using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

/// <summary>
/// Executes without logic. Used for appending a combo that poisons the targets with a potency scaled by the Catalyst stacks on the source.
/// </summary>
public class BattleAbilityEffect_ComboPoison : BattleAbilityEffect
{
	/// <summary>
	/// Targets gathered by ExecuteLogic; poison is applied to all of them at impact, then the list
	/// empties.
	/// </summary>
	private List<CharacterManager> targets = new List<CharacterManager>();

	/// <summary>
	/// Generates the effect from the ability reference and the raw data.
	/// </summary>
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		// Init the effect.
		base.Init(ability, abilityEffect);
		this.targets.Clear();

		// Add listeners.
		BattleEvents.OnVisualImpact += this.OnVisualImpact;
		// Catalyst removal waits for animation end so the impact still reads the full stack count.
		BattleEvents.OnAbilityAnimationComplete += this.OnAbilityAnimationComplete;
	}

	/// <summary>
	/// Event that is triggered upon removal of the effect.
	/// </summary>
	public override void Remove()
	{
		base.Remove();
		this.targets.Clear();

		// Remove listeners
		BattleEvents.OnVisualImpact -= this.OnVisualImpact;
		BattleEvents.OnAbilityAnimationComplete -= this.OnAbilityAnimationComplete;
	}

	/// <summary>
	/// Executes the logic of the ability.
	/// </summary>
	/// <param name="target">The target of the effect.</param>
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (this.targets.Contains(target))
			return;

		// Duplicate hits on one target are ignored so it is poisoned once per cast.
		this.targets.Add(target);
        this.happened = true;
	}

	/// <summary>
	/// Event that is triggered upon the moment of impact of on ability.
	/// </summary>
	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (this.SourceAbility == null)
			return;

		if (this.SourceAbility != ability)
			return;

		if (this.SourceCharacter == null)
			return;

		if (this.targets.Count == 0)
			return;

		// Get the amount of Catalyst stacks on the Source.
		int num = 0;
		foreach (StatusEffect effect in this.SourceCharacter.ActiveEffects)
		{
			if (effect.Data.Type == EffectTypes.CATALYST)
				num += effect.Stacks;
		}

		if (num > 0)
		{
			foreach (CharacterManager t in this.targets)
			{
				if (t == null)
					continue;

				// Duration comes from BaseValue cast to int, with fractions dropped; potency is
				// Potency times stacks, e.g. 5 and 3 stacks give 15.
				t.ApplyEffect(this, EffectTypes.Poison, 5091, (int)this.BaseValue, this.Potency * num, true, true);
			}
		}

		this.targets.Clear();
	}

	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		if (this.SourceAbility == null)
			return;

		if (this.SourceAbility != ability)
			return;

		if (!this.happened)
			return;

		// Cleared before the source check so the pending flag never carries into another cast.
		this.happened = false;
		if (this.SourceCharacter == null)
			return;

		// Remove all Catalyst for UI purposes.
		this.SourceCharacter.RemoveAllEffectsByType(EffectTypes.CATALYST, null);
	}
}
