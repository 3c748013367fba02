/*
 * Steals a random positive, dispellable status from an enemy that the source character damages,
 * and gives it to the source after the animation. OnDamageApplied handles non-Reaction damage
 * dealt by SourceCharacter to a character of another team, while BaseValue is at least 1. It
 * remembers that character and calls Activate. ExecuteLogic picks one of the remembered
 * character's positive dispellable effects, removes it and queues a copy aimed at the source.
 * OnAbilityAnimationComplete applies every queued copy to the source and empties the queue.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_Deadeye : BattleAbilityEffect
{
    /// <summary>
    /// The last enemy damaged by the source. It is set in OnDamageApplied and read by ExecuteLogic,
    /// which does not use its own target argument.
    /// </summary>
    private CharacterManager targetCharacter;
    /// <summary>
    /// Copies that wait here until an ability animation completes, then go to the source.
    /// </summary>
    private List<BattleStatusEffectModel> newEffects = new List<BattleStatusEffectModel>();

    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        this.newEffects.Clear();
        this.targetCharacter = null;
        BattleEvents.OnDamageApplied += OnDamageApplied;
        BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
    }

    public override void Remove()
    {
        base.Remove();
        this.newEffects.Clear();
        this.targetCharacter = null;
        BattleEvents.OnDamageApplied -= OnDamageApplied;
        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        // There is nothing to steal until a qualifying damage event has recorded a character.
        if (this.targetCharacter == null)
        {
            return;
        }

        // see if the target has a positive and dispellable effect
        List<StatusEffect> possibleEffects = new List<StatusEffect>();
        foreach (StatusEffect activeEffect in this.targetCharacter.ActiveEffects)
        {
            if (activeEffect.Data.IsNegative == true)
            {
                continue;
            }

            if (activeEffect.Data.IsDispellable == false)
            {
                continue;
            }

            possibleEffects.Add(activeEffect);
        }

        // If no status on the target is both positive and dispellable, nothing is taken and no
        // text is shown.
        if (possibleEffects.Count <= 0)
        {
            return;
        }

        // select a random effect, remove it from the target, redirect it to the source
        int randomIndex = Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * possibleEffects.Count);
        StatusEffect randomEffect = possibleEffects[randomIndex];
        // The source receives a duplicate, with its Target switched to the source and HasActivated
        // cleared.
        BattleStatusEffectModel redirectedEffect = randomEffect.Data.Duplicate();
        redirectedEffect.Target = SourceCharacter.BattleCharacterGuid;
        redirectedEffect.HasActivated = false;
        this.newEffects.Add(redirectedEffect);
        // The original is removed from the target at once, while the copy waits in newEffects
        // until the animation completes.
        this.targetCharacter.RemoveEffect(randomEffect);
        BattleHUD.ShowFloatingText(this.targetCharacter, Localization.GetString(4846), QueuedTextTriggers.OnVisualImpact);
    }

    private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
    {
        // A BaseValue below 1 turns stealing off entirely.
        if (this.BaseValue < 1)
        {
            return;
        }

        if (effect == null)
        {
            return;
        }

        if (effect.SourceAbility != null)
        {
            // Damage from Reaction abilities does not trigger a steal.
            if (effect.SourceAbility.Type == AbilityTypes.Reaction)
            {
                return;
            }
        }

        if (SourceCharacter == null)
        {
            return;
        }

        if (SourceCharacter != effect.SourceCharacter)
        {
            return;
        }

        if (target == null)
        {
            return;
        }

        // Damage to characters on this effect's own team is ignored, so teammates are not robbed.
        if (TeamId == target.TeamId)
        {
            return;
        }

        // Recorded before Activate so that ExecuteLogic has a character to read from.
        this.targetCharacter = target;

        // check if valid to proc
        Activate(null, true, false);
    }

    private void OnAbilityAnimationComplete(BattleAbility ability)
    {
        if (SourceCharacter == null)
        {
            return;
        }

        if (this.newEffects == null || this.newEffects.Count == 0)
        {
            return;
        }

        foreach (BattleStatusEffectModel redirectEffectModel in this.newEffects)
        {
            SourceCharacter.ApplyEffect(redirectEffectModel);
        }

        this.newEffects.Clear();
    }
}
