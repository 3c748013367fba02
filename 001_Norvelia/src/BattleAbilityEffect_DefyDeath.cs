/*
 * Keeps the source character at 1 health when it would die, then cleanses and optionally stuns it.
 * OnDamageApplied finds the source dead without a Kill status and calls Activate, noting whether
 * the lethal hit came from an Active ability. ExecuteLogic sets happened, applies Kill and pins
 * HealthMod so that health sits at 1. It then runs TriggerEffect at once, or at the next visual
 * impact for Active hits. While happened is set, OnDamageAllocation zeroes damage to the source
 * and OnDamageApplied keeps re-pinning its health.
 */
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;
using System.Collections.Generic;

public class BattleAbilityEffect_DefyDeath : BattleAbilityEffect
{
    /// <summary>
    /// True when the lethal hit came from an Active ability. The cleanse then waits for the next
    /// visual impact instead of running immediately.
    /// </summary>
    private bool triggerOnImpact = false;

    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        this.triggerOnImpact = false;
        BattleEvents.OnTurnEndOut += OnTurnEndOut;
        BattleEvents.OnAbilityActivated += OnAbilityActivated;
        BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
        BattleEvents.OnVisualImpact += OnVisualImpact;
        BattleEvents.OnDamageAllocation += this.OnDamageAllocation;
        BattleEvents.OnDamageApplied += OnDamageApplied;
    }

    public override void Remove()
    {
        base.Remove();
        this.triggerOnImpact = false;
        BattleEvents.OnTurnEndOut -= OnTurnEndOut;
        BattleEvents.OnAbilityActivated -= OnAbilityActivated;
        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
        BattleEvents.OnVisualImpact -= OnVisualImpact;
        BattleEvents.OnDamageAllocation -= OnDamageAllocation;
        BattleEvents.OnDamageApplied -= OnDamageApplied;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        // A second activation before a reset handler clears happened does nothing.
        if (happened == true)
        {
            return;
        }

        happened = true;
        // The Kill status also acts as a marker: OnDamageApplied will not activate again while the
        // source carries it.
        SourceCharacter.ApplyEffect(this, EffectTypes.Kill, 0x13F0, 1, 0, false, false, false);
        // Example: Health 500 gives HealthMod -499, and 500 + (-499) = 1.
        SourceCharacter.CachedCharacter.HealthMod = (SourceCharacter.CachedCharacter.Health - 1) * -1;
        BattleEvents.CharacterHealthModified(SourceCharacter);

        if (this.triggerOnImpact == true)
        {
            return;
        }

        // For non-Active lethal hits, the cleanse and stun run now rather than waiting for an
        // impact.
        TriggerEffect();
    }

    private void TriggerEffect()
    {
        if (SourceCharacter == null)
        {
            return;
        }

        // remove all negative buffs
        List<StatusEffect> effectsToRemove = new List<StatusEffect>();
        // Only visible, dispellable negative effects are collected, and several specific types are
        // kept even if they match.
        foreach (StatusEffect activeEffect in SourceCharacter.ActiveEffects)
        {
            if (activeEffect.Data.IsNegative == false)
            {
                continue;
            }

            if (activeEffect.Data.IsDispellable == false)
            {
                continue;
            }

            // CrossBow_Blast
            if (activeEffect.Data.IsVisible == false)
            {
                continue;
            }

            // Plunder
            if (activeEffect.Data.Type == EffectTypes.Uncollectible)
            {
                continue;
            }

            if ((int)activeEffect.Data.Type == 177)
            {
                continue;
            }

            // Rip Off the Skill Limiters
            if (activeEffect.Data.Type == EffectTypes.Forcemina)
            {
                continue;
            }

            effectsToRemove.Add(activeEffect);
        }

        // Collecting first and removing afterwards leaves ActiveEffects unchanged while the loop
        // above enumerates it.
        foreach (StatusEffect effectToRemove in effectsToRemove)
        {
            SourceCharacter.RemoveEffect(effectToRemove);
        }

        // apply stunned
        if (BaseValue == 1)
        {
            // The stun is applied only when BaseValue is exactly 1, and it is passed null as its
            // source effect.
            SourceCharacter.ApplyEffect(null, EffectTypes.Stun, 0x13DC, 2, 0, false, true, true);
        }

        BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4822), QueuedTextTriggers.Immediate);
    }

    /// <summary>
    /// This handler and the two below all clear both flags, so turn end, ability activation or
    /// animation completion each allow another activation and drop a pending impact.
    /// </summary>
    private void OnTurnEndOut()
    {
        happened = false;
        this.triggerOnImpact = false;
    }

    private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
    {
        happened = false;
        this.triggerOnImpact = false;
    }

    private void OnAbilityAnimationComplete(BattleAbility ability)
    {
        happened = false;
        this.triggerOnImpact = false;
    }

    private void OnVisualImpact(BattleAbility ability, CharacterManager target)
    {
        if (happened == false)
        {
            return;
        }

        // The flag is cleared before TriggerEffect runs, so one pending activation cleanses only
        // once even if several impacts follow.
        if (this.triggerOnImpact == false)
        {
            return;
        }

        this.triggerOnImpact = false;
        TriggerEffect();
    }

    private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float damage)
    {
        if (happened == false)
        {
            return;
        }

        if (target == null)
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

        // After a forfeit, damage to the source passes through unchanged.
        if (BattleManager.Instance.PlayerForfeited == true)
        {
            return;
        }

        // Example: once activated, a 300-damage hit on the source is allocated as 0.
        damage = 0;
    }

    private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float damage)
    {
        if (happened == true)
        {
            // This runs before any of the filters below, for every damage event while happened is
            // set, even when another character was hit.
            SourceCharacter.CachedCharacter.HealthMod = (SourceCharacter.CachedCharacter.Health - 1) * -1;
        }

        if (target == null)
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

        if (SourceCharacter.CachedCharacter.IsDead == false)
        {
            return;
        }
        
        // check if we already have this buff
        if (SourceCharacter.HasStatusEffect(EffectTypes.Kill, 0) == true)
        {
            return;
        }

        if (BattleManager.Instance.PlayerForfeited == true)
        {
            return;
        }

        // The flag is false when the damage has no effect or no source ability. In that case the
        // cleanse runs inside ExecuteLogic.
        this.triggerOnImpact = effect != null && effect.SourceAbility != null && effect.SourceAbility.AbilityData.AbilityType == AbilityTypes.Active;
        Activate(null, true, false);
    }

    private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if (SourceCharacter == null)
        {
            return;
        }

        if (model.Target != SourceCharacter.BattleCharacterGuid)
        {
            return;
        }

        if (happened == false)
        {
            return;
        }

        if (model.IsNegative == true && model.IsVisible == true && model.IsDispellable == true)
        {
            cancelApplication = true;
        }
    }
}
