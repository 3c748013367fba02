using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manage the state of the BattleAbilityEffect_ShootKill data object
/// </summary>
public class BattleAbilityEffect_ShootKill : BattleAbilityEffect
{
	/// <summary>
	/// create the BattleAbilityEffect_ShootKill object
	/// </summary>
	public BattleAbilityEffect_ShootKill()
	{
	}

	/// <summary>
	/// attach the instance to the ability and initialize
	/// </summary>
	/// <param name="ability">the link to the parent BattleAbility</param>
	/// <param name="data">the root data for this object</param>
	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect data)
	{
		base.Init(ability, data);
		BattleEvents.OnAbilityCostCheck_Set += OnAbilityCostCheck_Set;
		BattleEvents.OnAbilityComplete += OnAbilityComplete;
	}

	/// <summary>
	/// remove the old instance
	/// </summary>
	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnAbilityCostCheck_Set -= OnAbilityCostCheck_Set;
		BattleEvents.OnAbilityComplete -= OnAbilityComplete;
	}

	/// <summary>
	/// check for a cost check
	/// </summary>
	/// <param name="ability">the checking ability</param>
	/// <param name="value">the value of the ability cost</param>
	private void OnAbilityCostCheck_Set(BattleAbility ability, ref int value)
	{
		if (ability == null) return;
		// Only this effect's own ability has its cost changed.
		if (ability != SourceAbility) return;
		if (SourceCharacter == null) return;

		//check to see if there is any quick shot remaining
		bool freeShotActive = false;
		// A QuickDraw charge added this turn does not count; only a charge from an earlier turn
		// makes the shot free.
		if (SourceCharacter.CachedCharacter.HasStatusEffect(EffectTypes.QuickDraw))
		{
			foreach (StatusEffect effect in SourceCharacter.ActiveEffects)
			{
				StatusEffect_ChargeKill chargeKillEffect = effect.GetComponent<StatusEffect_ChargeKill>();
				if (chargeKillEffect != null && !chargeKillEffect.addedThisTurn)
				{
					freeShotActive = true;
				}
			}
		}

		//if a free shot is active do nothing
		if (freeShotActive) return;

		// Otherwise the cost is forced to 100, whatever it was before.
		value = 100;
	}

	/// <summary>
	/// check for ability complete and remove effect
	/// </summary>
	/// <param name="ability">the ability in question</param>
	/// <param name="target">the target of the ability</param>
	/// <param name="success">true if successful</param>
	private void OnAbilityComplete(BattleAbility ability, CharacterManager target, bool success)
	{
		if (ability == null) return;
		if (SourceAbility != ability) return;
		if (SourceCharacter == null) return;
		// Every QuickDraw stack is consumed once the ability completes, whether it succeeded or
		// not.
		SourceCharacter.RemoveAllEffectsByType(EffectTypes.QuickDraw);
	}
}
