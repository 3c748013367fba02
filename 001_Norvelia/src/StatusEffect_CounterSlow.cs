/*
 * Retaliates against enemies who hit the target with non-magic damage, applying a fixed status
 * effect to the attacker once that ability's animation has finished. OnDamageApplied only records
 * the hit in happened and damageSource. OnAbilityAnimationComplete consumes that record and
 * applies the effect, so the counter lands after the attack rather than during its damage step.
 * Stacks count down at each round end, a reapplication keeps the larger stack count, and the
 * effect removes itself when its target is defeated.
 */
using System;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Models;

public class StatusEffect_CounterSlow : StatusEffect
{
    /// <summary>
    /// The attacker of the last qualifying hit; a later hit overwrites it before the animation
    /// completes.
    /// </summary>
    CharacterManager damageSource;

    public StatusEffect_CounterSlow() : base()
    {
    }

    public override void Init()
    {
        base.Init();

        BattleEvents.OnRoundEndIn += OnRoundEndIn;
        BattleEvents.OnDamageApplied += OnDamageApplied;
        BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnRoundEndIn -= OnRoundEndIn;
        BattleEvents.OnDamageApplied -= OnDamageApplied;
        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
    }

    protected override string IconId()
    {
        return "iS33";
    }

    void OnRoundEndIn(int activeTeamId)
    {
        Stacks -= 1;

        if (Stacks > 0)
        {
            return;
        }

        if (TargetCharacter == null)
        {
            return;
        }

        TargetCharacter.RemoveEffect(this);
    }

    void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
    {
        if (effect == null)
        {
            return;
        }

        if (effect.SourceCharacter == null)
        {
            return;
        }

        // A hit with no source ability is not treated as magic and can still trigger the counter.
        if (effect.SourceAbility != null)
        {
            if (effect.SourceAbility.Type == AbilityTypes.Magic)
            {
                return;
            }
        }

        if (TargetCharacter == null)
        {
            return;
        }

        if (TargetCharacter != target)
        {
            return;
        }

        // Damage from the target's own team, matched by TeamId, does not trigger it.
        if (TargetCharacter.TeamId == effect.TeamId)
        {
            return;
        }

        happened = true;
        damageSource = effect.SourceCharacter;
    }

    void OnAbilityAnimationComplete(BattleAbility ability)
    {
        if (!happened)
        {
            return;
        }

        // The flag is cleared before the checks, so a hit whose attacker is missing or dead is
        // dropped rather than retried on a later animation.
        happened = false;

        if (damageSource == null)
        {
            return;
        }

        if (damageSource.CachedCharacter.IsDead)
        {
            return;
        }

        damageSource.ApplyEffect(null, EffectTypes.StatusEffect, 5092, 1);
    }

    void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if (model.Type != Data.Type)
        {
            return;
        }


        if (model.Target != Data.Target)
        {
            return;
        }

        cancelApplication = true;

        Stacks = Math.Max(model.Stacks, Stacks);
    }

    void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
    {
        if (TargetCharacter == null)
        {
            return;
        }

        if (TargetCharacter != character)
        {
            return;
        }

        TargetCharacter.RemoveEffect(this);
    }
}
