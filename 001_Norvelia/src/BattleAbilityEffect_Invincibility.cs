/*
 * Protects the hero from lethal damage and from negative status effects. Both damage hooks set to
 * zero any amount that would bring the hero's current health to 0 or below. One hook covers damage
 * from effects and the other covers remote damage. The status hook cancels negative effects aimed
 * at the hero before they apply. This effect works through these hooks alone for as long as it is
 * subscribed.
 */
using System;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

/// <summary>
/// Damage that would kill the hero is cancelled, and negative status effects are not applied to the hero.
/// </summary>
[System.Serializable, UsedImplicitly]
public class BattleAbilityEffect_Invincibility : BattleAbilityEffect
{
	public override void Init (BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init (ability, abilityEffect);

		//Ser up global events
		BattleEvents.OnDamageAllocation += OnDamageAllocation;
		// Remote damage arrives through its own hook, so both hooks are needed for the lethal
		// check to cover both kinds of damage.
		BattleEvents.OnRemoteDamageAllocation += OnRemoteDamageAllocation;
		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
	}

	public override void Remove()
	{
		base.Remove ();

		//Remove global events
		BattleEvents.OnDamageAllocation -= OnDamageAllocation;
		BattleEvents.OnRemoteDamageAllocation -= OnRemoteDamageAllocation;
		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
	}

	private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float amount)
	{
		if (SourceCharacter == null)
		{
			return;
		}

		if (SourceCharacter != target)
		{
			return;
		}
		
		// For example, at 30 health a 25-damage hit leaves 5 and passes unchanged, while a hit of
		// 30 or 45 is set to 0. Hits that are not lethal are never reduced.
		if (SourceCharacter.CachedCharacter.CurrentHealth - amount > 0)
		{
			return;
		}

		amount = 0;
	}

	private void OnRemoteDamageAllocation(string source, int sourceLanguageId, CharacterManager target, ref float amount)
	{
		if (SourceCharacter == null)
		{
			return;
		}

		if (SourceCharacter != target)
		{
			return;
		}

		// The same lethal-hit rule applies to damage reported with a source name instead of an
		// effect.
		if (SourceCharacter.CachedCharacter.CurrentHealth - amount > 0)
		{
			return;
		}

		amount = 0;
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (SourceCharacter == null)
		{
			return;
		}

		if (model.Target != SourceCharacter.CachedCharacter.BattleCharacterGuid)
		{
			return;
		}
		
		if (!model.IsNegative)
		{
			return;
		}
		
		// Setting the ref flag stops the effect from being applied, so there is nothing to remove
		// afterwards.
		cancelApplication = true;
	}
}
