/*
 * Retaliates when its source character takes damage from an enemy: the attacker becomes the
 * activation's primary target, is collected in ExecuteLogic, and receives an InflictedRegor status
 * effect when the next ability animation completes.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_Repulse : BattleAbilityEffect
{
    List<CharacterManager> targets = new List<CharacterManager>();

    public BattleAbilityEffect_Repulse() { }

    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        BattleEvents.OnDamageApplied += OnDamageApplied;
        BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnDamageApplied -= OnDamageApplied;
        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);
        if (targets.Contains(target))
            return;
        targets.Add(target);
    }

    private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
    {
        if (effect == null)
            return;
        // Damage from abilities of type DoTDamage is ignored; effects with no source ability pass
        // this check.
        if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.DoTDamage)
            return;
        if (effect.SourceCharacter == null)
            return;
        if (SourceCharacter == null)
            return;
        if (SourceCharacter != target)
            return;

        // Same-team damage does not retaliate.
        if (SourceCharacter.TeamId == effect.SourceCharacter.TeamId)
            return;

        Activate(effect.SourceCharacter);
    }

    /// <summary>
    /// Any ability's animation completion flushes the list, not only this one's, and the list is
    /// cleared after applying.
    /// </summary>
    private void OnAbilityAnimationComplete(BattleAbility ability)
    {
        if (targets.Count == 0)
            return;
        foreach (var t in targets)
        {
            // Uses a fixed 0.5 instead of Multiplier, alongside BaseValue truncated to an int.
            t.ApplyEffect(this, EffectTypes.InflictedRegor, 5093, (int)BaseValue, 0.5f, true, true, true);
        }
        targets.Clear();
    }
}
