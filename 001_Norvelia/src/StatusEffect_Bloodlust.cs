/*
 * Bloodlust adds the floor of Potency to the target's PowerMod on activation and subtracts the
 * same amount in Remove. It lasts until the target completes a non-AI ability in a turn after the
 * one it was added in, or until the target is defeated. A stronger Bloodlust on the same target
 * replaces it, and an equal or weaker one is refused.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Bloodlust : StatusEffect
{
    public override void Init()
    {
        base.Init();
        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
        BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
        BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
    }

    public override void Activate()
    {
        base.Activate();
        if (TargetCharacter == null) return;
        (TargetCharacter.CachedCharacter).PowerMod += Mathf.FloorToInt(Data.Potency);
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
        if (TargetCharacter == null) return;
        (TargetCharacter.CachedCharacter).PowerMod -= Mathf.FloorToInt(Data.Potency);
    }

    protected override string IconId()
    {
        return "iS19";
    }

    private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if (model.Type != Data.Type) return;
        if (model.Target != Data.Target) return;
        // Only a strictly higher Potency wins: with 3 held, an incoming 3 is cancelled and an
        // incoming 4 removes this one, so the newcomer applies and its power bonus replaces this
        // one.
        if (model.Potency > Potency)
            TargetCharacter.RemoveEffect(this);
        else
            cancelApplication = true;
    }

    private void OnAbilityAnimationComplete(BattleAbility ability)
    {
        if (TargetCharacter == null) return;
        if (ability == null) return;
        if (ability.SourceCharacter != TargetCharacter) return;
        if (ability.Type == AbilityTypes.AI) return;
        // An ability completed in the turn the effect was added leaves it in place.
        if (AddedThisTurn) return;
        TargetCharacter.RemoveEffect(this);
    }

    private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != character) return;
        TargetCharacter.RemoveEffect(this);
    }
}
