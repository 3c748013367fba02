/*
 * Puts a DebuffDifference status on enemies that this effect's character damages. OnDamageApplied
 * calls Activate for each qualifying hit, and ExecuteLogic queues each distinct target. At the end
 * of an ability animation every queued target gets the debuff and the queue is emptied.
 */
using UnityEngine;
using System.Collections.Generic;

using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_ExposedDmg : BattleAbilityEffect
{
    private List<CharacterManager> targets = new List<CharacterManager>();

    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);

        targets.Clear();

        BattleEvents.OnDamageApplied += OnDamageApplied;
        BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
    }

    public override void Remove()
    {
        base.Remove();

        targets.Clear();

        BattleEvents.OnDamageApplied -= OnDamageApplied;
        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        if (targets.Contains(target)) { return; }

        targets.Add(target);
    }

    private void OnDamageApplied(BattleAbilityEffect effect,
        CharacterManager target, string damageType, float amount)
    {
        if (effect == null) { return; }
        // Damage from an Assist ability is ignored; damage whose effect has no source ability
        // still counts.
        if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Assist) { return; }
        if (SourceCharacter == null) { return; }
        // Only damage dealt by this effect's own character to a non-null target on another team
        // activates the effect.
        if (SourceCharacter != effect.SourceCharacter) { return; }
        if (target == null) { return; }
        if (SourceCharacter.TeamId == target.TeamId) { return; }

        Activate(target, true, false);
    }

    /// <summary>
    /// Reacts to the end of any ability's animation, not only SourceAbility's, so queued targets
    /// are debuffed at the first animation end after the hit.
    /// </summary>
    private void OnAbilityAnimationComplete(BattleAbility ability)
    {
        if (targets.Count == 0) { return; }

        foreach (var e in targets)
        {
            if (e == null) { continue; }

            // BaseValue is truncated to int, and Multiplier is passed as it is.
            e.ApplyEffect(this, EffectTypes.DebuffDifference, StringIds.Dodging, (int)BaseValue, Multiplier, true, true, true);
        }

        targets.Clear();
    }
}
