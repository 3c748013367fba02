/*
 * Gives the caster Adrenaline stacks that grow as its health drops, and halves the damage it takes
 * below a quarter of its health. Init subscribes to load, health-change and damage-allocation
 * events, then activates once if the caster is alive. Each later load or health change of the
 * caster activates the effect again, so the stack count is recomputed from current health. Remove
 * unsubscribes and strips every Adrenaline effect from the caster.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_Adrenaline : BattleAbilityEffect
{
    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
        BattleEvents.OnCharacterHealthModified += OnCharacterHealthModified;
        BattleEvents.OnDamageAllocation += OnDamageAllocation;

        if (SourceCharacter == null)
        {
            return;
        }

        if (SourceCharacter.CachedCharacter.IsDead)
        {
            return;
        }

        Activate();
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;
        BattleEvents.OnCharacterHealthModified -= OnCharacterHealthModified;
        BattleEvents.OnDamageAllocation -= OnDamageAllocation;

        if (SourceCharacter == null)
        {
            return;
        }
        
        SourceCharacter.RemoveAllEffectsByType(EffectTypes.Adrenaline, null);
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        if (SourceCharacter == null)
        {
            return;
        }

        // Stacks come from missing health. At 60% health the ratio is 0.4, and 0.4 × 11 = 4.4,
        // truncated to 4 stacks with a value of BasePotency × 4. At full health the result is 0,
        // and existing stacks are cleared instead.
        var calcRatio = 1f - SourceCharacter.CachedCharacter.CurrentHealthRatio;
        var calcStacks = (int) (calcRatio * 11f);

        if (calcStacks <= 0)
        {
            SourceCharacter.RemoveAllEffectsByType(EffectTypes.Adrenaline, null);
            return;
        }

        SourceCharacter.ApplyEffect(this, EffectTypes.Adrenaline, 5082, calcStacks, (BasePotency * calcStacks), false, false, true, string.Empty, string.Empty);
    }

    private void OnCharacterLoaded(CharacterManager source)
    {
        if (SourceCharacter == null)
        {
            return;
        }

        if (SourceCharacter != source)
        {
            return;
        }

        if (SourceCharacter.CachedCharacter.IsDead)
        {
            return;
        }

        Activate(SourceCharacter);
    }

    private void OnCharacterHealthModified(CharacterManager source)
    {
        if (SourceCharacter == null)
        {
            return;
        }

        if (SourceCharacter != source)
        {
            return;
        }

        if (SourceCharacter.CachedCharacter.IsDead)
        {
            return;
        }

        Activate(SourceCharacter);
    }

    private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float amount)
    {
        // Damage to the caster is halved only when the effect has a nonzero BaseValue, the caster
        // is not taunted and its health ratio is under 0.25. The target check lets damage to other
        // characters pass unchanged.
        var baseValue = BaseValue;

        if (baseValue == 0)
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

        if (SourceCharacter.HasStatusEffect(EffectTypes.Taunt, 0))
        {
            return;
        }

        if (SourceCharacter.CachedCharacter.CurrentHealthRatio >= 0.25f)
        {
            return;
        }

        amount *= 0.50f;
    }
}
