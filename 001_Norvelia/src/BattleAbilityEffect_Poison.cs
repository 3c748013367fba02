/*
 * Queues each distinct target in ExecuteLogic and, when this ability's visual impact arrives,
 * poisons every non-null queued target with BaseValue cast to int and strength Potency.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_Poison : BattleAbilityEffect
{
	List<CharacterManager> targets = new List<CharacterManager>();

	public BattleAbilityEffect_Poison()
	{

	}

	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		// Duplicates are dropped, so a target is poisoned once per impact however many times it
		// was executed.
		if (targets.Contains(target))
		{
			return;
		}

		targets.Add(target);
	}

	void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (SourceAbility == null)
		{
			return;
		}

		if (SourceAbility != ability)
		{
			return;
		}

		if (targets.Count == 0)
		{
			return;
		}

		// Only the impact of this effect's own SourceAbility processes the queue; impacts of other
		// abilities leave it untouched.
		foreach (var t in targets)
		{
			if (t == null)
			{
				continue;
			}

			t.ApplyEffect(this, TorlaNex.MightAndMayhem.Client.Models.EffectTypes.Poison, 5091, (int)BaseValue, Potency, true);
		}
		// The queue is emptied after each processed impact.
		targets.Clear();
	}
}
