/*
 * Freezes enemies that damage this effect's character. OnDamageApplied activates the effect with
 * the attacker's character, and ExecuteLogic queues each distinct attacker. At the end of an
 * ability animation each queued character gets a FreezeRatio status with BaseValue truncated to
 * int, and the queue is then emptied.
 */
using UnityEngine;
using System.Collections.Generic;

using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_Freeze : BattleAbilityEffect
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
        // Assist abilities are excluded; damage from an effect with no source ability still
        // counts.
        if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Assist) { return; }
        if (effect.SourceCharacter == null) { return; }
        if (SourceCharacter == null) { return; }
        // Only hits on this effect's own character count, and only from an attacker on another
        // team.
        if (SourceCharacter != target) { return; }
        if (SourceCharacter.TeamId == effect.SourceCharacter.TeamId) { return; }

        // The attacker is passed on, not the damaged character, so the freeze lands on whoever
        // struck.
        Activate(effect.SourceCharacter, true, false);
    }

    private void OnAbilityAnimationComplete(BattleAbility ability)
    {
        // Runs at the end of any ability's animation; an empty queue does nothing.
        if (targets.Count == 0) { return; }

        foreach (var e in targets)
        {
            e.ApplyEffect(this, EffectTypes.FreezeRatio, StringIds.Freeze, (int)BaseValue, 0, true, true, true);
        }

        targets.Clear();
    }
}
