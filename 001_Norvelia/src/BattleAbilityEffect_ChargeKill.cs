using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Sets its ability's cost to 100 while the source has FullCharge, and grants FullCharge once the
/// ability lands.
/// </summary>
public class BattleAbilityEffect_ChargeKill : BattleAbilityEffect
{
	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		// Subscribe to the used event
		BattleEvents.OnAbilityCostCheck_Set += OnAbilityCostCheck_Set;
		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();

		// De-activate the used event
		BattleEvents.OnAbilityCostCheck_Set -= OnAbilityCostCheck_Set;
		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		happened = true;
	}

	private void OnAbilityCostCheck_Set(BattleAbility ability, ref int value)
	{
		// Make sure we have a source abiliy
		if (SourceAbility == null)
		{
			return;
		}

		// Make sure we are the source
		if (SourceAbility != ability)
		{
			return;
		}

		// Make sure we have a source character
		if (SourceCharacter == null)
		{
			return;
		}

		// Make sure we have full charge
		if (SourceCharacter.CachedCharacter.HasStatusEffect(EffectTypes.FullCharge) == false)
		{
			return;
		}

		// Make up value
		value = 100;
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		// Make sure we have a source ability
		if (SourceAbility == null)
		{
			return;
		}

		// Make sure its our ability
		if (SourceAbility != ability)
		{
			return;
		}

		// Make sure we happened
		if (happened == false)
		{
			return;
		}

		// Clean up
		happened = false;

		// Make sure we have a source character
		if (SourceCharacter == null)
		{
			return;
		}

		// Apply charge
		SourceCharacter.ApplyEffect(this, EffectTypes.FullCharge, 5100, 1);
	}
}
