/*
 * Shields the owner after an enemy hurts it. Damage to the owner from a non-Corrupt enemy effect
 * calls Activate, and ExecuteLogic only raises the happened flag. The next visual-impact event,
 * from any ability, clears the flag and applies a Shield to the owner, so the shield lands with
 * the impact rather than at the moment of damage.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_Turtle : BattleAbilityEffect
{
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnDamageApplied += OnDamageApplied;
		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnDamageApplied -= OnDamageApplied;
		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		happened = true;
	}

	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (SourceCharacter == null)
		{
			return;
		}
		if (SourceCharacter != target)
		{
			return;
		}
		if (effect == null)
		{
			return;
		}
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Corrupt)
		{
			return;
		}
		if (effect.TeamId == TeamId)
		{
			return;
		}
		Activate(null);
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (!happened)
		{
			return;
		}
		happened = false;
		if (SourceCharacter == null)
		{
			return;
		}
		// Potency is floored to an int, so 12.8 gives 12; character ID 59 gets a different visual
		// name from every other character.
		SourceCharacter.ApplyEffect(this, EffectTypes.Shield, 5117, Mathf.FloorToInt(Potency), 0f, false, true, true, "iS42", (SourceCharacter.CachedCharacter.CharacterID == 59) ? "SoloShield" : "StaticShield");
	}
}
