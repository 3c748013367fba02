/*
 * Ambush raises damage dealt by its source character by a fraction equal to Potency. It is
 * consumed when its target takes positive damage, or when the target finishes a non-AI ability in
 * a later turn than the one it was added in. It is also consumed on the target's defeat, or when a
 * stronger Ambush is added to the same target. Equal or weaker copies are refused.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Ambush : StatusEffect
{
    public override void Init()
    {
        base.Init();
        BattleEvents.OnDamageAllocation += OnDamageAllocation;
        BattleEvents.OnDamageApplied += OnDamageApplied;
        BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
    }

    public override void Activate()
    {
        base.Activate();
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnDamageAllocation -= OnDamageAllocation;
        BattleEvents.OnDamageApplied -= OnDamageApplied;
        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
    }

    protected override string IconId()
    {
        return "iS8";
    }

    private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float damage)
    {
        // The damage boost keys on the effect's source character, not its target, and changes the
        // value by reference, so handlers that run later see the raised amount. For example, 100
        // damage with Potency 0.5 becomes 150.
        if (effect == null) return;
        if (SourceCharacter == null) return;
        if (SourceCharacter != effect.SourceCharacter) return;
        damage += (damage * Potency);
    }

    private void OnDamageApplied(BattleAbilityEffect source, CharacterManager target, string damageType, float damage)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != target) return;
        // Zero or negative damage, for example from a fully blocked hit, leaves Ambush in place.
        if (damage <= 0.0f) return;
        TargetCharacter.RemoveEffect(this);
    }

    private void OnAbilityAnimationComplete(BattleAbility ability)
    {
        if (TargetCharacter == null) return;
        if (ability == null) return;
        if (ability.SourceCharacter != TargetCharacter) return;
        if (ability.Type == AbilityTypes.AI) return;
        // AI-type abilities and any ability finishing in the turn the effect was added leave it in
        // place.
        if (AddedThisTurn) return;
        TargetCharacter.RemoveEffect(this);
    }

    private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if (model.Type != Data.Type) return;
        if (model.Target != Data.Target) return;
        // Only a strictly higher Potency replaces the held copy. With 0.5 held, an incoming 0.5 is
        // cancelled and an incoming 0.6 removes this one.
        if (model.Potency > Potency)
        {
            TargetCharacter.RemoveEffect(this);
            return;
        }
        cancelApplication = true;
    }

    private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != character) return;
        TargetCharacter.RemoveEffect(this);
    }
}
