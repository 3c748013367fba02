using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manage the state of the BattleAbilityEffect_SpeedBoostOnDamageTaken data object
/// </summary>
public class BattleAbilityEffect_SpeedBoostOnDamageTaken : BattleAbilityEffect
{
	/// <summary>
	/// create the BattleAbilityEffect_SpeedBoostOnDamageTaken object
	/// </summary>
	public BattleAbilityEffect_SpeedBoostOnDamageTaken()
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
		BattleEvents.OnDamageApplied += OnDamageApplied;
		BattleEvents.OnVisualImpact += OnVisualImpact;
		BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
	}

	/// <summary>
	/// remove the old instance
	/// </summary>
	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnDamageApplied -= OnDamageApplied;
		BattleEvents.OnVisualImpact -= OnVisualImpact;
		BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
	}

	/// <summary>
	/// custom logic of the BattleAbilityEffect object for the specified target
	/// </summary>
	/// <param name="target">the target of the Effect</param>
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		// happened is set once Activate accepts, and the next impact or animation-complete event
		// consumes it.
		happened = true;
	}

	/// <summary>
	/// check for damage taken by the source character
	/// </summary>
	/// <param name="effect">the effect</param>
	/// <param name="target">the target taking the damage</param>
	/// <param name="damageType">the damage type</param>
	/// <param name="amount">the amount applied</param>
	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (SourceCharacter == null) return;
		// Any damage to the source triggers this, whatever its origin or damage type.
		if (SourceCharacter != target) return;
		Activate(null, true);
	}
	
	/// <summary>
	/// check for the visual impact of the attack
	/// </summary>
	/// <param name="ability">the ability being hit by</param>
	/// <param name="target">the target this function originated from</param>
	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		// Whichever of impact or animation-complete fires first applies the boost; the cleared
		// flag stops the other doubling it.
		if (!happened) return;
		happened = false;
		if (SourceCharacter == null) return;
		SourceCharacter.ApplyEffect(this, EffectTypes.SpeedBoost, 5116, (int)BaseValue, 0f, false);
	}

	/// <summary>
	/// check for the end of an ability animation
	/// </summary>
	/// <param name="ability">the ability</param>
	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		if (!happened) return;
		happened = false;
		if (SourceCharacter == null) return;
		SourceCharacter.ApplyEffect(this, EffectTypes.SpeedBoost, 5116, (int)BaseValue, 0f, false);
	}
}
