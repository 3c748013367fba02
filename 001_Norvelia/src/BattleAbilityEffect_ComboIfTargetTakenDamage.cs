using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

/// <summary>
/// Executes with logic. Used for granting the source a Catalyst stack when the ability hits a target that has taken damage earlier in the round.
/// </summary>
public class BattleAbilityEffect_ComboIfTargetTakenDamage : BattleAbilityEffect
{
	/// <summary>
	/// Targets damaged in earlier turns of this round; only these qualify for a Catalyst stack.
	/// </summary>
	private List<CharacterManager> targetsDamaged = new List<CharacterManager>();
	/// <summary>
	/// Targets damaged during the current turn, held apart so damage from the ongoing cast cannot
	/// qualify its own hit.
	/// </summary>
	private List<CharacterManager> targetsDamagedTemp = new List<CharacterManager>();

	/// <summary>
	/// Generates the effect from the ability reference and the raw data.
	/// </summary>
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		// Init the effect.
		base.Init(ability, abilityEffect);
		this.targetsDamaged.Clear();
		this.targetsDamagedTemp.Clear();

		// Add listeners.
		BattleEvents.OnRoundStartIn += this.OnRoundStartIn;
		// Damage records only into the temp list; OnTurnStartIn promotes them at the next turn.
		BattleEvents.OnDamageApplied += this.OnDamageApplied;
		BattleEvents.OnVisualImpact += this.OnVisualImpact;
		BattleEvents.OnTurnStartIn += this.OnTurnStartIn;
	}

	/// <summary>
	/// Event that is triggered upon removal of the effect.
	/// </summary>
	public override void Remove()
	{
		base.Remove();
		this.targetsDamaged.Clear();
		this.targetsDamagedTemp.Clear();

		// Remove listeners
		BattleEvents.OnRoundStartIn -= this.OnRoundStartIn;
		BattleEvents.OnDamageApplied -= this.OnDamageApplied;
		BattleEvents.OnVisualImpact -= this.OnVisualImpact;
		BattleEvents.OnTurnStartIn -= this.OnTurnStartIn;
	}

	/// <summary>
	/// Executes the logic of the ability.
	/// </summary>
	/// <param name="target">The target of the effect.</param>
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		this.happened = true;
	}

	/// <summary>
	/// Event that is fired when a game round starts from the side of the original round instigator.
	/// </summary>
	private void OnRoundStartIn(int accountId)
    {
        // Both lists reset each round, so damage only counts within the round it happened.
        this.targetsDamaged.Clear();
        this.targetsDamagedTemp.Clear();
    }

	/// <summary>
	/// Event that is fired when damage has been applied.
	/// </summary>
	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string source, float amount)
	{
		// Get out if the target is null.
		if (target == null)
			return;

		// Bail out if the damage isn't more than 0.
		if (amount <= 0f)
			return;

		// If the target has already been processed, pack it in.
		if (this.targetsDamagedTemp.Contains(target))
			return;

		// Add the target.
		this.targetsDamagedTemp.Add(target);
    }

	/// <summary>
	/// Event that is triggered upon the moment of impact of on ability.
	/// </summary>
	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (this.SourceAbility == null)
			return;

		if (this.SourceAbility != ability)
			return;

		if (this.SourceCharacter == null)
			return;

        if (!this.happened)
            return;

        // Each qualifying impact grants one stack; several qualifying targets give several stacks.
        if (!this.targetsDamaged.Contains(target))
			return;

		// Apply a Catalyst status effect to the Source with stack 1.
		this.SourceCharacter.ApplyEffect(this, EffectTypes.CATALYST, 5101, 1, 0f, false, true);
		BattleHUD.ShowFloatingText(this.SourceCharacter, Localization.GetString(4819), QueuedTextTriggers.Immediate);
	}

	/// <summary>
	/// Event that fires when turn has begun.
	/// </summary>
	private void OnTurnStartIn()
    {
		// Add all remaining targets.
        if (this.targetsDamagedTemp != null && this.targetsDamagedTemp.Count > 0)
        {
			// Promotion skips duplicates, so a target appears at most once in targetsDamaged.
			foreach (CharacterManager c in this.targetsDamagedTemp)
            {
				if (!this.targetsDamaged.Contains(c))
					this.targetsDamaged.Add(c);
			}
		}

		// Cleared after promotion so the same damage is not carried into a later turn twice.
		this.targetsDamagedTemp.Clear();
		this.happened = false;
	}
}
