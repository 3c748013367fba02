/*
 * Turns damage the owner deals to enemies into poison. OnDamageApplied adds up the damage per
 * target and calls Activate, ExecuteLogic queues the target, and when an ability animation
 * completes each queued target with recorded damage is poisoned in proportion, after which both
 * collections are emptied.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_PoisonDmg : BattleAbilityEffect
{
	List<CharacterManager> targets = new List<CharacterManager>();
	/// <summary>
	/// Running total of damage per target since the last animation completed.
	/// </summary>
	Dictionary<CharacterManager, float> targetDamage = new Dictionary<CharacterManager, float>();

	public BattleAbilityEffect_PoisonDmg()
	{
		
	}

	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnDamageApplied += OnDamageApplied;
		BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnDamageApplied -= OnDamageApplied;
		BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		if (targets.Contains(target))
		{
			return;
		}

		targets.Add(target);
	}

	void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (effect == null)
		{
			return;
		}

		// Damage from Skill abilities is ignored; an effect with no SourceAbility still counts.
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Skill)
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

		// Damage to allies of the owner is never counted.
		if (SourceCharacter.TeamId == target.TeamId)
		{
			return;
		}

		if (!targetDamage.ContainsKey(target))
		{
			targetDamage.Add(target, amount);
		}
		else
		{
			targetDamage[target] += amount;
		}

		// Activate runs on every qualifying hit, while ExecuteLogic keeps the queue free of
		// duplicates.
		Activate(target);
	}

	void OnAbilityAnimationComplete(BattleAbility ability)
	{

		if (targets.Count == 0)
		{
			return;
		}

		foreach (var t in targets)
		{
			if (!targetDamage.ContainsKey(t))
			{
				continue;
			}

			// Hits of 40 and 60 add up to 100, so with Multiplier 0.2 the poison strength is 20;
			// queued targets with no recorded damage are skipped.
			t.ApplyEffect(this, TorlaNex.MightAndMayhem.Client.Models.EffectTypes.Poison, 5091, (int)BaseValue, targetDamage[t] * Multiplier, true);
		}
		// Both collections are cleared on the completion of any ability animation, since the
		// ability argument is not checked.
		targets.Clear();
		targetDamage.Clear();
	}
}
