/*
 * Rewards the caster after the ability runs. ExecuteLogic sets the shared happened flag, and each
 * visual impact while the flag is set gives the living caster TempArmour built from BaseValue and
 * Multiplier. The next ability animation completion clears the flag and grants Invulnerability.
 * Neither handler checks which ability raised the event, so the flag alone ties them to this
 * effect's execution.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using UnityEngine.UI;

public class BattleAbilityEffect_Ambush : BattleAbilityEffect
{
    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        BattleEvents.OnVisualImpact += OnVisualImpact;
        BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnVisualImpact -= OnVisualImpact;
        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);
        happened = true;
    }

    private void OnVisualImpact(BattleAbility ability, CharacterManager target)
    {
        if (!happened)
        {
            return;
        }

        if (SourceCharacter == null)
        {
            return;
        }

        if (SourceCharacter.CachedCharacter.IsDead)
        {
            return;
        }

        SourceCharacter.ApplyEffect(this, EffectTypes.TempArmour, 5087, (int)BaseValue, Multiplier, false, true, true, string.Empty, string.Empty);
    }

    private void OnAbilityAnimationComplete(BattleAbility ability)
    {
        if (!happened)
        {
            return;
        }

        // The flag is cleared before the remaining checks, so a zero BaseValue or a dead caster
        // still ends the window, and no later impact adds more TempArmour.
        happened = false;

        if (BaseValue == 0)
        {
            return;
        }

        if (SourceCharacter == null)
        {
            return;
        }

        if (SourceCharacter.CachedCharacter.IsDead)
        {
            return;
        }

        SourceCharacter.ApplyEffect(this, EffectTypes.Invulnerability, 5088, 3, 0f, false, true, true, string.Empty, string.Empty);
    }
}
