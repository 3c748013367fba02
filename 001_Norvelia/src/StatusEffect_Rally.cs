/*
 * Reduces damage taken by the character it sits on, scaled by Potency and Stacks, and lasts until
 * the next round end. Init subscribes four battle-event handlers and Remove unsubscribes the same
 * four, so each pair must be kept in step. A repeat application with the same type, target, source
 * and source ability is folded into this instance instead of adding a copy. The effect also ends
 * when its target or its source is defeated.
 */
using System;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Rally : global::StatusEffect
{
	public StatusEffect_Rally()
	{
	}

	public override void Init()
	{
		base.Init();
		BattleEvents.OnRoundEndIn += new Action<int>(this.OnRoundEndIn);
		BattleEvents.OnDamageAllocation += new BattleEvents.AbilityEffectAllocationDelegate(this.OnDamageAllocation);
		BattleEvents.OnStatusEffectAdded += new BattleEvents.StatusEffectApplicationRequest(this.OnStatusEffectAdded);
		BattleEvents.OnCharacterDefeated += new Action<CharacterManager, BattleAbilityEffect>(this.OnCharacterDefeated);
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnRoundEndIn -= new Action<int>(this.OnRoundEndIn);
		BattleEvents.OnDamageAllocation -= new BattleEvents.AbilityEffectAllocationDelegate(this.OnDamageAllocation);
		BattleEvents.OnStatusEffectAdded -= new BattleEvents.StatusEffectApplicationRequest(this.OnStatusEffectAdded);
		BattleEvents.OnCharacterDefeated -= new Action<CharacterManager, BattleAbilityEffect>(this.OnCharacterDefeated);
	}

	protected override string IconId()
	{
		return "iS75";
	}

	/// <summary>
	/// Runs on every round end, whatever team id is passed, so the effect is removed at the first
	/// round end after it is applied.
	/// </summary>
	private void OnRoundEndIn(int activeTeamId)
	{
		if (base.TargetCharacter == null)
		{
			return;
		}
		base.TargetCharacter.RemoveEffect(this);
	}

	private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float value)
	{
		if (base.TargetCharacter == null)
		{
			return;
		}
		if (base.TargetCharacter != target)
		{
			return;
		}
		// Example: Potency 0.1 and Stacks 2 turn 100 damage into 100 - 100*0.1*2 = 80.
		value -= value * this.Potency * this.Stacks;
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Type != this.Data.Type)
		{
			return;
		}
		if (model.Target != this.Data.Target)
		{
			return;
		}
		if (model.Source != this.Data.Source)
		{
			return;
		}
		if (model.SourceAbility != this.Data.SourceAbility)
		{
			return;
		}
		// Keeps the larger of each value and cancels the new copy, so reapplying can only
		// strengthen this one.
		base.Stacks = Math.Max(model.Stacks, base.Stacks);
		this.Potency = Mathf.Max(model.Potency, this.Potency);
		cancelApplication = true;
	}

	private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		if (character == null)
		{
			return;
		}
		if (character != base.TargetCharacter && character != base.SourceCharacter)
		{
			return;
		}
		base.TargetCharacter.RemoveEffect(this);
	}
}
