using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manage the state of the BattleAbilityEffect_Shrink data object
/// </summary>
public class BattleAbilityEffect_Shrink : BattleAbilityEffect
{
	/// <summary>
	/// stores the targets affected
	/// </summary>
	List<CharacterManager> targets = new List<CharacterManager>();

	/// <summary>
	/// create the BattleAbilityEffect_Shrink object
	/// </summary>
	public BattleAbilityEffect_Shrink()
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
	}

	/// <summary>
	/// remove the old instance
	/// </summary>
	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnDamageApplied -= OnDamageApplied;
		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	/// <summary>
	/// custom logic of the BattleAbilityEffect object for the specified target
	/// </summary>
	/// <param name="target">the target of the Effect</param>
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		//dont let the same target be hit mutiple times
		if (targets.Contains(target)) return;
		targets.Add(target);
	}

	/// <summary>
	/// check for an enemy damaged by the source character
	/// </summary>
	/// <param name="effect">the effect</param>
	/// <param name="target">the target taking the damage</param>
	/// <param name="damageType">the damage type</param>
	/// <param name="amount">the amount applied</param>
	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (effect == null) return;
		// Damage from item abilities never triggers the shrink.
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Item) return;
		if (SourceCharacter == null) return;
		if (SourceCharacter != effect.SourceCharacter) return;
		if (target == null) return;
		// Only damage the source deals to the other team counts; damage to allies is ignored.
		if (TeamId == target.TeamId) return;
		// Each qualifying hit calls Activate; ExecuteLogic then queues the target once until the
		// next impact.
		Activate(target, true);
	}

	/// <summary>
	/// check for the visual impact of the attack
	/// </summary>
	/// <param name="ability">the ability being hit by</param>
	/// <param name="target">the target this function originated from</param>
	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		// This handler does not check the ability, so any visual impact flushes the queued
		// shrinks.
		if (targets.Count == 0) return;

		foreach (CharacterManager character in targets)
		{
			if (character == null) continue;
			// The reduction uses the lower of current and base power, floored; power 30, base 40,
			// Multiplier 0.25 gives 7.
			float reduction = Mathf.FloorToInt(System.Math.Min(character.CachedCharacter.CurrentPower, character.CachedCharacter.Power) * Multiplier);
			character.ApplyEffect(this, EffectTypes.Shrink, 5138, (int)BaseValue, reduction, true);
		}
		targets.Clear();
	}
}
