using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manage the state of the BattleAbilityEffect_Shunt data object
/// </summary>
public class BattleAbilityEffect_Shunt : BattleAbilityEffect
{
	/// <summary>
	/// true if the source character cast an ability this round
	/// </summary>
	bool abilityCast = false;

	/// <summary>
	/// create the BattleAbilityEffect_Shunt object
	/// </summary>
	public BattleAbilityEffect_Shunt()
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
		BattleEvents.OnRoundEndIn += OnRoundEndIn;
		BattleEvents.OnAbilityActivated += OnAbilityActivated;
		BattleEvents.OnDamageAllocation += OnDamageAllocation;
	}

	/// <summary>
	/// remove the old instance
	/// </summary>
	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnRoundEndIn -= OnRoundEndIn;
		BattleEvents.OnAbilityActivated -= OnAbilityActivated;
		BattleEvents.OnDamageAllocation -= OnDamageAllocation;
	}

	/// <summary>
	/// custom logic of the BattleAbilityEffect object for the specified target
	/// </summary>
	/// <param name="target">the target of the Effect</param>
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		// happened marks that Activate found a valid target, which the round-end and damage hooks
		// read afterwards.
		happened = true;
	}

	/// <summary>
	/// check for the round end
	/// </summary>
	/// <param name="AccountRefID">the index of the root player</param>
	private void OnRoundEndIn(int AccountRefID)
	{
		// If the source cast an ability this round, the round-end check is skipped once and the
		// flag resets.
		if (abilityCast)
		{
			abilityCast = false;
			return;
		}

		// happened is reset before Activate so only targets found now count.
		happened = false;

		if (BaseValue == 0) return;

		//run the ability to check for effect targets
		Activate(null, true);

		if (!happened) return;
		// The flag is cleared again so a round-end probe does not arm the damage split.
		happened = false;

		// Only the owning team's round end grants Offering, and never while one is already active.
		if (TeamId != AccountRefID) return;
		if (SourceCharacter == null) return;
		if (SourceCharacter.HasStatusEffect(EffectTypes.Offering)) return;

		SourceCharacter.ApplyEffect(this, EffectTypes.Offering, 5088, 2, 0f, false);
	}

	/// <summary>
	/// check for the ability activation
	/// </summary>
	/// <param name="ability">the attacking ability</param>
	/// <param name="target">the target for the event</param>
	/// <param name="ignoreEffects">true to stop the ability effects</param>
	private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
	{
		if (ability == null) return;
		if (ability.Type == AbilityTypes.Item) return;
		if (SourceCharacter == null) return;
		//if the owner of the ability is the source
		if (SourceCharacter == ability.SourceCharacter)
		{
			abilityCast = true;
		}
		//else if its another target
		else
		{
			// Enemy abilities probe Activate, which sets happened and arms the split for the
			// coming damage.
			if (ability.TeamId == TeamId) return;
			//run the ability to check for effect targets
			Activate(null, true);
		}
	}

	/// <summary>
	/// check for damage allocation
	/// </summary>
	/// <param name="effect">the effect requesting the check</param>
	/// <param name="target">the target of the effect</param>
	/// <param name="damageType">the damage type from the event</param>
	/// <param name="value">the value of damage</param>
	private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float value)
	{
		if (effect == null) return;
		if (SourceCharacter == null) return;
		// Only area damage is split; single-target hits pass through in full.
		if (effect.IsSingleTarget) return;
		if (SourceCharacter != target) return;
		if (!happened) return;

		// The split is used up by one allocation; with value 100 and Multiplier 0.3 the source
		// takes 70.
		happened = false;
		float damage = value * Multiplier;
		value -= damage;
	}
}
