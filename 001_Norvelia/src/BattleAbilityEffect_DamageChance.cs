/*
 * Damages each target once per cast, then marks the hit targets at the matching visual impact.
 * ExecuteLogic deals Potency damage and records the target. OnVisualImpact acts only for
 * SourceAbility and only when targets are recorded. It shows immediate floating text over each
 * recorded target, clears the list and shakes the camera. Init and Remove reset the list and
 * manage the subscription.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System.Collections.Generic;

public class BattleAbilityEffect_DamageChance : BattleAbilityEffect
{
    private List<CharacterManager> targets = new List<CharacterManager>();

    public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        this.targets.Clear();
        BattleEvents.OnVisualImpact += this.OnVisualImpact;
    }

    public override void Remove()
    {
        base.Remove();
        targets.Clear();
        BattleEvents.OnVisualImpact -= this.OnVisualImpact;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        // A target already recorded since the last impact is skipped, so repeated executions in
        // one cast deal damage only once.
        if (targets.Contains(target) == true)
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
        // The camera shakes only when at least one target was recorded, because the empty case
        // returned earlier.
        BattleCamera.ShakeCamera(2, 0.35f);
    }
}
