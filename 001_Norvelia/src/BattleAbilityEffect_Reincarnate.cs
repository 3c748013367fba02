/*
 * On its source character's client-side defeat, converts the stacks of that character's
 * InstantVisualHit effects into an InflictedShield status effect and then removes those
 * InstantVisualHit effects.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

public class BattleAbilityEffect_Reincarnate : BattleAbilityEffect
{
    public BattleAbilityEffect_Reincarnate() { }

    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        BattleEvents.OnClientCharacterDefeated += OnClientCharacterDefeated;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnClientCharacterDefeated -= OnClientCharacterDefeated;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);
        if (SourceCharacter == null)
            return;
        if (!SourceCharacter.CachedCharacter.IsDead)
            return;
        // Sums stacks over all InstantVisualHit effects; with 4 stacks and Multiplier 2.5 the
        // shield value is 10, and with none no shield is applied.
        int stacks = 0;
        foreach (StatusEffect se in SourceCharacter.ActiveEffects)
        {
            if (se.Data.Type == EffectTypes.InstantVisualHit)
            {
                stacks += se.Stacks;
            }
        }
        if (stacks > 0)
        {
            SourceCharacter.ApplyEffect(this, EffectTypes.InflictedShield, 5137, (int)BaseValue, stacks * Multiplier, false, true, true, string.Empty);
        }
        // Runs whether or not a shield was applied, so the hit stacks are consumed on every
        // execution on a dead source.
        SourceCharacter.RemoveAllEffectsByType(EffectTypes.InstantVisualHit, null);
    }

    private void OnClientCharacterDefeated(CharacterManager character)
    {
        if (SourceCharacter == null)
            return;
        if (SourceCharacter != character)
            return;
        Activate();
    }
}
