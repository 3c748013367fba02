/*
 * Shields the owner after it takes damage from an enemy's non-passive effect. OnDamageApplied
 * filters each hit and calls Activate, and ExecuteLogic sets happened. The next visual-impact
 * event clears the flag and applies a Shield sized by Potency.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_Item_Turtle : BattleAbilityEffect
{
	public BattleAbilityEffect_Item_Turtle() : base()
	{
	}

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnDamageApplied += this.OnDamageApplied;
		BattleEvents.OnVisualImpact += this.OnVisualImpact;
		return;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnDamageApplied -= this.OnDamageApplied;
		BattleEvents.OnVisualImpact -= this.OnVisualImpact;
		return;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		this.happened = true;
		return;
	}

	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (this.SourceCharacter == null)
		{
			return;
		}
		if (this.SourceCharacter != target)
		{
			return;
		}
		if (effect == null)
		{
			return;
		}
		// An effect with no SourceAbility passes this check; only a known passive source is
		// ignored.
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Passive)
		{
			return;
		}
		// Damage from the owner's own team, including self-damage, does not trigger the shield.
		if (effect.TeamId == this.TeamId)
		{
			return;
		}
		this.Activate(null, true, false);
		return;
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (!this.happened)
		{
			return;
		}
		this.happened = false;
		if (!(this.SourceCharacter == null))
		{
			// Potency is floored, so 12.8 is passed as 12.
			this.SourceCharacter.ApplyEffect(this, EffectTypes.Shield, 5117, Mathf.FloorToInt(this.Potency), 0f, false, true, true, "iS42", "StaticShield");
		}
		return;
	}
}
