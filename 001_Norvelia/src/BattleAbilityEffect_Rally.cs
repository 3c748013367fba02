/*
 * Grants RallyTempHealth to targets in proportion to how many opposing abilities have finished
 * animating this round, capped by BaseValue. The counter resets at every round start, and each
 * enemy ability completion re-activates the effect unless the source has NoProtect. Gaining
 * NoProtect strips all RallyTempHealth this source gave on every character and losing it
 * re-activates; Remove strips them as well.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

public class BattleAbilityEffect_Rally : BattleAbilityEffect
{
    /// <summary>
    /// Count of opposing-team ability animations completed since the last round start.
    /// </summary>
    int abilitiesActivated;

    public BattleAbilityEffect_Rally() { }

    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        BattleEvents.OnRoundStartIn += OnRoundStartIn;
        BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
        BattleEvents.OnStatusEffectApplied += OnStatusEffectApplied;
        BattleEvents.OnStatusEffectRemoved += OnStatusEffectRemoved;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnRoundStartIn -= OnRoundStartIn;
        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
        BattleEvents.OnStatusEffectApplied -= OnStatusEffectApplied;
        BattleEvents.OnStatusEffectRemoved -= OnStatusEffectRemoved;

        // Clears RallyTempHealth granted by this source on all characters so no temporary health
        // outlives the effect.
        foreach (var c in BattleManager.Instance.CharacterManagers)
        {
            if (c == null)
                continue;
            c.RemoveAllEffectsByType(EffectTypes.RallyTempHealth, SourceCharacter);
        }
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);
        if (SourceCharacter == null)
            return;
        if (SourceCharacter.CachedCharacter.IsDead)
            return;
        if (target == null)
            return;
        // Stacks are capped by BaseValue: with BaseValue 3, after 2 enemy abilities the value is
        // 2, and after 5 it stays 3.
        target.ApplyEffect(this, EffectTypes.RallyTempHealth, 476, System.Math.Min((int)BaseValue, abilitiesActivated), Multiplier);
    }

    private void OnRoundStartIn(int accountId)
    {
        // Resets on any round start; the id argument is not compared to TeamId.
        abilitiesActivated = 0;
    }

    private void OnAbilityAnimationComplete(BattleAbility ability)
    {
        if (ability == null)
            return;
        if (ability.TeamId == TeamId)
            return;

        // Counted before the NoProtect check, so abilities finishing while protection is blocked
        // still raise the value used once NoProtect is removed.
        abilitiesActivated++;

        if (SourceCharacter != null && SourceCharacter.HasStatusEffect(EffectTypes.NoProtect))
            return;

        Activate();
    }

    private void OnStatusEffectApplied(StatusEffect effect)
    {
        if (SourceCharacter == null)
            return;
        if (SourceCharacter != effect.TargetCharacter)
            return;
        if (effect.Data.Type == EffectTypes.NoProtect)
        {
            foreach (var c in BattleManager.Instance.CharacterManagers)
            {
                if (c == null)
                    continue;
                c.RemoveAllEffectsByType(EffectTypes.RallyTempHealth, SourceCharacter);
            }
        }
    }

    private void OnStatusEffectRemoved(StatusEffect effect)
    {
        if (SourceCharacter == null)
            return;
        if (SourceCharacter != effect.TargetCharacter)
            return;
        if (effect.Data.Type == EffectTypes.NoProtect)
        {
            Activate();
        }
    }
}
