using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;

/// <summary>
/// Executes with logic. Used for swapping the current health percentage of the source and target.
/// </summary>
public class BattleAbilityEffect_Convert : BattleAbilityEffect
{
	/// <summary>
	/// Targets whose health was already swapped this cast; they are removed once their impact is
	/// shown.
	/// </summary>
	private List<CharacterManager> targets = new List<CharacterManager>();

	/// <summary>
	/// Generates the effect from the ability reference and the raw data.
	/// </summary>
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		// Init the effect.
		base.Init(ability, abilityEffect);
		this.targets.Clear();

		// Add listeners.
		BattleEvents.OnVisualImpact += this.OnVisualImpact;
	}

	/// <summary>
	/// Event that is triggered upon removal of the effect.
	/// </summary>
	public override void Remove()
	{
		base.Remove();
		this.targets.Clear();

		// Remove listeners
		BattleEvents.OnVisualImpact -= this.OnVisualImpact;
	}

	/// <summary>
	/// Executes the logic of the ability.
	/// </summary>
	/// <param name="target">The target of the effect.</param>
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (this.targets.Contains(target))
			return;

		if (this.SourceCharacter == null)
			return;

		// Get the health ratios of both characters.
		float sourceRatio = target.CachedCharacter.CurrentHealthRatio;
		// Both ratios are read before either HealthMod changes; reading after would copy one
		// side's new ratio back.
		float targetRatio = this.SourceCharacter.CachedCharacter.CurrentHealthRatio;

		// Set the health mods so that the ratios are swapped.
		this.SourceCharacter.CachedCharacter.HealthMod = Mathf.FloorToInt(sourceRatio * this.SourceCharacter.CachedCharacter.Health) - this.SourceCharacter.CachedCharacter.Health;
		target.CachedCharacter.HealthMod = Mathf.FloorToInt(targetRatio * target.CachedCharacter.Health) - target.CachedCharacter.Health;

		this.targets.Add(target);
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

		// Trigger UI refresh and apply a floating text.
		if (this.SourceCharacter != null)
		{
			// The source is refreshed on every impact of this ability, even for targets that were
			// not swapped.
			BattleEvents.CharacterHealthModified(this.SourceCharacter);
			BattleEvents.VisualHealthModified(this.SourceCharacter);
		}

		if (!this.targets.Contains(target))
			return;

		// Removal keeps each target's swap text to one display per ExecuteLogic.
		this.targets.Remove(target);
		if (target == null)
			return;

		BattleEvents.CharacterHealthModified(target);
		BattleEvents.VisualHealthModified(target);
		BattleHUD.ShowFloatingText(target, Localization.GetString(4820), QueuedTextTriggers.Immediate);
	}
}
