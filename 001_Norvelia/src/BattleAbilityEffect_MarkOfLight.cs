/*
 * Puts a MarkOfLight status on each character hit by this effect's ability once that ability's
 * visual impact fires. ExecuteLogic gathers distinct targets. The impact handler for the matching
 * SourceAbility applies the status with BaseValue truncated and Multiplier as its value, skipping
 * null entries. It then clears the list so the next cast starts empty.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using System.Collections.Generic;
using UnityEngine;

public class BattleAbilityEffect_MarkOfLight : BattleAbilityEffect
{
	private List<CharacterManager> targets;

	public BattleAbilityEffect_MarkOfLight() : base()
	{
		this.targets = new List<CharacterManager>();
		return;
	}

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnVisualImpact += this.OnVisualImpact;
		return;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnVisualImpact -= this.OnVisualImpact;
		return;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (!this.targets.Contains(target))
		{
			this.targets.Add(target);
		}
		return;
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (this.SourceAbility == null)
		{
			return;
		}
		if (this.SourceAbility != ability)
		{
			// Impacts of other abilities are ignored and leave pending targets in place.
			return;
		}
		if (this.targets.Count == 0)
		{
			return;
		}
		foreach (CharacterManager current in this.targets)
		{
			if (current == null)
			{
				continue;
			}
			current.ApplyEffect(this, EffectTypes.MarkOfLight, 5081, (int)this.BaseValue, this.Multiplier, false, true, true, string.Empty, string.Empty);
		}
		this.targets.Clear();
		return;
	}
}
