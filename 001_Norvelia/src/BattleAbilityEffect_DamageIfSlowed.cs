/*
 * Adds Potency damage against targets that carry the Slow status, then marks them at the impact.
 * ExecuteLogic skips null targets and targets without Slow, damages the rest and records them.
 * OnVisualImpact acts only for SourceAbility. It shows immediate floating text over each recorded
 * target, clears the list and shakes the camera. Init and Remove clear the list and handle the
 * subscription.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;
using System.Collections.Generic;

public class BattleAbilityEffect_DamageIfSlowed : BattleAbilityEffect
{
    private List<CharacterManager> targets = new List<CharacterManager>();

    public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        this.targets.Clear();
        BattleEvents.OnVisualImpact += OnVisualImpact;
    }

    public override void Remove()
    {
        base.Remove();
        this.targets.Clear();
        BattleEvents.OnVisualImpact -= OnVisualImpact;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        if (target == null)
        {
            return;
        }

        // Targets without Slow take no damage and are not recorded, so they get no text at impact.
        if (target.HasStatusEffect(EffectTypes.Slow, 0) == false)
        {
            return;
        }

        target.ApplyDamage(this, Potency, QueuedTextTriggers.OnVisualImpact, false);

        // register the target
        targets.Add(target);
    }

    private void OnVisualImpact(BattleAbility ability, CharacterManager target)
    {
        if (SourceAbility == null)
        {
            return;
        }

        if (SourceAbility != ability)
        {
            return;
        }

        // With no recorded target, this impact shows no text and causes no camera shake.
        if (targets.Count == 0)
        {
            return;
        }

        foreach (CharacterManager characterToDamage in targets)
        {
            if (characterToDamage == null)
            {
                continue;
            }

            BattleHUD.ShowFloatingText(characterToDamage, Localization.GetString(4821), QueuedTextTriggers.Immediate);
        }

        targets.Clear();
        BattleCamera.ShakeCamera(2, 0.35f);
    }
}
