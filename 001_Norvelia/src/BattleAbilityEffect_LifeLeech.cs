/*
 * Applies a LifeLeech status to each character hit by this effect's ability, timed to that
 * ability's visual impact. ExecuteLogic collects distinct targets. The impact event for the same
 * SourceAbility applies the status to each target, using BaseValue truncated to an integer and
 * Potency as the value, and then empties the list.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using System.Collections.Generic;
using UnityEngine;

public class BattleAbilityEffect_LifeLeech : BattleAbilityEffect
{
	private List<CharacterManager> targets;

	public BattleAbilityEffect_LifeLeech() : base()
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
		// The Contains check keeps a target from getting the status twice when ExecuteLogic runs
		// more than once for it before impact.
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
			current.ApplyEffect(this, EffectTypes.LifeLeech, 5118, (int)this.BaseValue, this.Potency, true, true, true, string.Empty, string.Empty);
		}
		this.targets.Clear();
		return;
	}
}
