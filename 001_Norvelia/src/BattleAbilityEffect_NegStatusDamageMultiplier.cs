/*
 * Raises the damage of the owner's non-Skill abilities by a share for each negative status effect
 * on the target. Activating such an ability leads to Activate, ExecuteLogic sets happened, damage
 * allocations are scaled while the flag is set, and OnAbilityComplete clears it.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_NegStatusDamageMultiplier : BattleAbilityEffect
{
	public BattleAbilityEffect_NegStatusDamageMultiplier()
	{

	}

	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnAbilityActivated += OnAbilityActivated;
		BattleEvents.OnAbilityComplete += OnAbilityComplete;
		BattleEvents.OnDamageAllocation += OnDamageAllocation;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnAbilityActivated -= OnAbilityActivated;
		BattleEvents.OnAbilityComplete -= OnAbilityComplete;
		BattleEvents.OnDamageAllocation -= OnDamageAllocation;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		happened = true;
	}

	void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
	{
		if (ability == null)
		{
			return;
		}

		// Skills neither set nor clear the flag, so their damage is only scaled when it is
		// allocated while another ability has the flag set.
		if (ability.Type == AbilityTypes.Skill)
		{
			return;
		}

		if (SourceCharacter == null)
		{
			return;
		}

		if (SourceCharacter != ability.SourceCharacter)
		{
			return;
		}

		// Activate is called for any target of the ability; the target and ignoreEffects arguments
		// are not read.
		Activate();
	}

	void OnAbilityComplete(BattleAbility ability, CharacterManager target, bool success)
	{
		if (ability == null || ability.Type == AbilityTypes.Skill || ability.SourceCharacter != SourceCharacter)
		{
			return;
		}

		if (!happened)
		{
			return;
		}
		// Clearing happened here resets the state once the owner's ability finishes.
		happened = false;
	}

	/// <summary>
	/// This runs for damage allocations from the owner while happened is set.
	/// </summary>
	void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float damage)
	{
		if (effect == null)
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

		// Without the flag, damage passes through unchanged, which keeps the bonus limited to the
		// span between activation and completion.
		if (!happened)
		{
			return;
		}

		float numNegativeEffects = 0;
		foreach (var s in target.CachedCharacter.StatusEffects)
		{
			if (!s.IsNegative)
			{
				continue;
			}
			numNegativeEffects++;
		}

		// With damage 100, Multiplier 0.1 and three negative effects, damage becomes 100 + 100 *
		// 0.3 = 130; with no negative effects it stays at 100.
		damage += damage * (Multiplier * numNegativeEffects);
	}
}
