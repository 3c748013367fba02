/*
 * Counters damage the caster takes from an enemy's non-basic ability by slowing that enemy.
 * OnDamageApplied activates the effect with the attacker as primary target, and ExecuteLogic
 * records the distinct targets picked by the ability's targeting. The next ability animation
 * completion slows each recorded target and clears the list.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_Backlash : BattleAbilityEffect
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
        if (targets.Contains(target))
        {
            return;
        }
        targets.Add(target);
    }

    private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
    {
        if (effect == null)
        {
            return;
        }

        if (effect.SourceCharacter == null)
        {
            return;
        }

        if (SourceCharacter == null)
        {
            return;
        }

        if (SourceCharacter != target)
        {
            return;
        }

        // An effect with no source ability is not treated as a basic attack and still triggers the
        // counter.
        if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.BasicAttack)
        {
            return;
        }

        // Damage from the caster's own team, the caster included, is ignored.
        if (SourceCharacter.TeamId == effect.SourceCharacter.TeamId)
        {
            return;
        }

        // Activate resets the targets, so the recorded list depends on what the ability's
        // targeting returns for the attacker as primary target.
        Activate(effect.SourceCharacter);
    }

    private void OnAbilityAnimationComplete(BattleAbility ability)
    {
        if (targets.Count == 0)
        {
            return;
        }

        foreach (var target in targets)
        {
            // Slow strength is half the lower of the target's current and base Power, floored:
            // Power 8 and CurrentPower 5 give 2.
            target.ApplyEffect(this, EffectTypes.Slow, 5089, 2, Mathf.FloorToInt(System.Math.Min(target.CachedCharacter.CurrentPower, target.CachedCharacter.Power) * 0.5f), true, true, true, string.Empty, string.Empty);
        }

        targets.Clear();
    }
}
