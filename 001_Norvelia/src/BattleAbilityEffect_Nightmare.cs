/*
 * Collects this ability's targets in ExecuteLogic and, when its visual impact lands, gives each
 * living target the ReactNightmare effect or, if it already has one, damages it by Potency.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_Nightmare : BattleAbilityEffect
{
	/// <summary>
	/// Distinct targets gathered between an execution and the matching impact; cleared after every
	/// processed impact.
	/// </summary>
	List<CharacterManager> targets = new List<CharacterManager>();

	public BattleAbilityEffect_Nightmare()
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

	/// <summary>
	/// Accepts every target, so the per-target WillExecute check in OnVisualImpact always passes.
	/// </summary>
	public override bool WillExecute(CharacterManager target)
	{
		return true;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		// A target hit several times before impact is added only once, so it is processed once.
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

		foreach (var t in targets)
		{
			if (t == null)
			{
				continue;
			}

			if (t.CachedCharacter.IsDead)
			{
				continue;
			}

			// check for reaction effects
			if (t.HasStatusEffect(EffectTypes.ReactNightmare))
			{
				// A target that already carries ReactNightmare takes Potency as damage and does
				// not get the effect again.
				t.ApplyDamage(this, Potency, QueuedTextTriggers.Immediate);
				continue;
			}

			if (!WillExecute(t))
			{
				BattleHUD.ShowFloatingText(target, Localization.GetString(4837), QueuedTextTriggers.Immediate);
				continue;
			}

			// The effect is given BaseValue cast to int, and the final true is passed through to
			// ApplyEffect.
			t.ApplyEffect(this, TorlaNex.MightAndMayhem.Client.Models.EffectTypes.ReactNightmare, 5122, (int)BaseValue, 0, true);
		}
		// Clearing here means a later impact of the same ability without new executions does
		// nothing.
		targets.Clear();
	}
}
