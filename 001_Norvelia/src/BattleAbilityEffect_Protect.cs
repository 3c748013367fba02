/*
 * Cuts damage allocated to its own source character by the fraction Multiplier while the effect is
 * subscribed, unless that character carries NoProtect.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_Protect : BattleAbilityEffect
{
    public BattleAbilityEffect_Protect() { }

    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        BattleEvents.OnDamageAllocation += OnDamageAllocation;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnDamageAllocation -= OnDamageAllocation;
    }

    private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float value)
    {
        if (SourceCharacter == null)
            return;

        if (SourceCharacter != target)
            return;

        if (SourceCharacter.HasStatusEffect(EffectTypes.NoProtect))
            return;

        // Removes Multiplier's share of the damage and clamps at zero: 100 damage with Multiplier
        // 0.25 becomes 75, and any Multiplier of 1 or more yields 0.
        value = Mathf.Max(0, value - (value * Multiplier));
    }
}
