/*
 * Poisons characters that hurt the owner. The damage hook fires when an enemy effect from a
 * non-Corrupt source damages the owner, and it calls Activate with the attacker; ExecuteLogic
 * queues that attacker once in targets. When any ability animation completes, every queued
 * non-null target gets the Poison effect and the queue is emptied.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_Toxic : BattleAbilityEffect
{
	/// <summary>
	/// Attackers waiting for the next animation-complete event; duplicates are not added, so an
	/// attacker is poisoned once per flush however many hits it landed.
	/// </summary>
	private List<CharacterManager> targets = new List<CharacterManager>();

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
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
		if (!targets.Contains(target))
		{
			targets.Add(target);
		}
	}

	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (effect == null)
		{
			return;
		}
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Corrupt)
		{
			return;
		}
		if (effect.SourceCharacter == null)
		{
			return;
		}
		if (SourceCharacter == null)
		{
			return;
		}
		if (SourceCharacter != target)
		{
			return;
		}
		if (SourceCharacter.TeamId == effect.TeamId)
		{
			return;
		}
		Activate(effect.SourceCharacter);
	}

	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		if (targets.Count == 0)
		{
			return;
		}
		foreach (CharacterManager target in targets)
		{
			if (target == null)
			{
				continue;
			}
			// BaseValue is truncated, so 2.9 passes 2.
			target.ApplyEffect(this, EffectTypes.Poison, 5091, (int)BaseValue, Potency, true, true, true, string.Empty, string.Empty);
		}
		targets.Clear();
	}
}
