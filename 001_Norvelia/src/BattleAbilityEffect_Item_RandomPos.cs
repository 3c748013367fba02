/*
 * Grants its owner one randomly chosen buff after the owner uses a non-passive ability.
 * OnAbilityActivated accepts only abilities cast by this effect's own source character and calls
 * Activate on that character. ExecuteLogic then raises the inherited happened flag. The next
 * visual-impact event consumes that flag and picks one of seven ApplyEffect calls. Init and Remove
 * must stay paired so the two static event subscriptions do not outlive the effect.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using System.Collections.Generic;
using UnityEngine;

public class BattleAbilityEffect_Item_RandomPos : BattleAbilityEffect
{
	public BattleAbilityEffect_Item_RandomPos() : base()
	{
	}

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnAbilityActivated += this.OnAbilityActivated;
		BattleEvents.OnVisualImpact += this.OnVisualImpact;
		return;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnAbilityActivated -= this.OnAbilityActivated;
		BattleEvents.OnVisualImpact -= this.OnVisualImpact;
		return;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		this.happened = true;
		return;
	}

	private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
	{
		if (ability == null)
		{
			return;
		}
		if (ability.SourceCharacter == null)
		{
			return;
		}
		// Passive abilities are skipped, so only abilities that are actively used can start the
		// roll.
		if (ability.Type == AbilityTypes.Passive)
		{
			return;
		}
		if (this.SourceCharacter == null)
		{
			return;
		}
		if (this.SourceCharacter != ability.SourceCharacter)
		{
			return;
		}
		this.Activate(this.SourceCharacter, true, false);
		return;
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (!this.happened)
		{
			return;
		}
		// The flag is cleared before the buff is applied, so later impact events do nothing until
		// ExecuteLogic sets it again.
		this.happened = false;
		if (this.SourceCharacter == null)
		{
			return;
		}
		// Scaling by 7 and flooring picks a branch. A roll of 0.5 gives 3.5, which floors to 3 and
		// selects MarkOfLight. A result of 0, or any result outside 1 to 6, goes to the default
		// Thorns branch.
		switch (Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * 7f))
		{
			case 1:
				this.SourceCharacter.ApplyEffect(this, EffectTypes.Evasion, 5085, 1, 0.25f, false, true, true, string.Empty, string.Empty);
				break;
			case 2:
				// Power-scaled values are floored. With Power 100, Regeneration gets 25, and the
				// Shield and Thorns branches get 50.
				this.SourceCharacter.ApplyEffect(this, EffectTypes.Regeneration, 5080, 4, Mathf.FloorToInt(this.SourceCharacter.CachedCharacter.Power * 0.25f), false, true, true, string.Empty, string.Empty);
				break;
			case 3:
				this.SourceCharacter.ApplyEffect(this, EffectTypes.MarkOfLight, 5081, 1, 0.5f, false, true, true, string.Empty, string.Empty);
				break;
			case 4:
				this.SourceCharacter.ApplyEffect(this, EffectTypes.Shield, 5083, Mathf.FloorToInt(this.SourceCharacter.CachedCharacter.Power * 0.5f), 0f, false, true, true, string.Empty, string.Empty);
				break;
			case 5:
				this.SourceCharacter.ApplyEffect(this, EffectTypes.Reflect, 5084, 2, 0f, false, true, true, string.Empty, string.Empty);
				break;
			case 6:
				this.SourceCharacter.ApplyEffect(this, EffectTypes.SpeedBoost, 4799, 1, 0f, false, true, true, string.Empty, string.Empty);
				break;
			default:
				this.SourceCharacter.ApplyEffect(this, EffectTypes.Thorns, 5086, 3, Mathf.FloorToInt(this.SourceCharacter.CachedCharacter.Power * 0.5f), false, true, true, string.Empty, string.Empty);
				break;
		}
		return;
	}
}
