/*
 * Grants a second use this round to an ability its owner has just activated, as long as the
 * current AP can pay for two casts. The activation hook stores the owner's latest non-Corrupt
 * ability in targetAbility and calls Activate. ExecuteLogic then checks that ability against its
 * gates and raises its per-round cap to 2.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_TimeWarp : BattleAbilityEffect
{
	/// <summary>
	/// The most recent non-Corrupt ability activated by SourceCharacter; each qualifying activation
	/// overwrites it.
	/// </summary>
	private BattleAbility targetAbility;

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnAbilityActivated += OnAbilityActivated;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnAbilityActivated -= OnAbilityActivated;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (SourceAbility == null)
		{
			return;
		}
		if (SourceAbility.ActivationsThisRound > 1)
		{
			return;
		}
		if (targetAbility == null)
		{
			return;
		}
		if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleEnded)
		{
			return;
		}
		// Both casts must fit in the current AP: with APCost 3, AP 5 fails (6 > 5) while AP 6
		// passes.
		if (targetAbility.APCost * 2 > BattleManager.Instance.AP)
		{
			return;
		}
		if (targetAbility.MaximumActivationsThisRound >= 2)
		{
			return;
		}
		// Assigned rather than incremented, so repeated triggers cannot push the cap past two.
		targetAbility.MaximumActivationsThisRound = 2;
		BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4851), QueuedTextTriggers.OnAbilityComplete);
	}

	private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
	{
		if (ability == null)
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
		if (ability.Type == AbilityTypes.Corrupt)
		{
			return;
		}
		targetAbility = ability;
		Activate(null);
	}
}
