/*
 * Deals Potency damage only until the first ability animation of a round completes.
 * abilityHasActivated is cleared by OnRoundStartIn and set by OnAbilityAnimationComplete. Until
 * the flag is set, ExecuteLogic damages and records targets. OnVisualImpact for SourceAbility then
 * shows text over the recorded targets, clears them and shakes the camera. Init and Remove reset
 * both pieces of state and all three subscriptions.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;
using System.Collections.Generic;

public class BattleAbilityEffect_DamageIfFirstAttack : BattleAbilityEffect
{
    /// <summary>
    /// False at round start. It becomes true when any ability's animation completes, not only
    /// SourceAbility's.
    /// </summary>
    private bool abilityHasActivated = false;
    private List<CharacterManager> targets = new List<CharacterManager>();

    public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        this.abilityHasActivated = false;
        targets.Clear();
        BattleEvents.OnRoundStartIn += OnRoundStartIn;
        BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
        BattleEvents.OnVisualImpact += this.OnVisualImpact;
    }

    public override void Remove()
    {
        base.Remove();
        this.abilityHasActivated = false;
        targets.Clear();
        BattleEvents.OnRoundStartIn -= OnRoundStartIn;
        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
        BattleEvents.OnVisualImpact -= this.OnVisualImpact;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        // Example: once the first attack's animation has completed in a round, a later attack that
        // round deals no damage here.
        if (this.abilityHasActivated == true)
        {
            return;
        }

        if (target == null)
        {
            return;
        }

        // There is no Contains check, so a target executed twice before the impact is recorded
        // twice and gets the text twice.
        target.ApplyDamage(this, Potency, QueuedTextTriggers.OnVisualImpact, false);

        // register the target
        targets.Add(target);
    }

    private void OnRoundStartIn(int accountId)
    {
        // accountId is ignored, so any round start clears the flag.
        this.abilityHasActivated = false;
    }

    private void OnAbilityAnimationComplete(BattleAbility ability)
    {
        this.abilityHasActivated = true;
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
        BattleCamera.ShakeCamera(2, 0.35f);
    }
}
