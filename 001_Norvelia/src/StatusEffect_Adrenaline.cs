/*
 * Adrenaline adds the floor of Potency to the target's PowerMod when activated and subtracts the
 * same amount in Remove. It is dropped at the next turn start unless the target holds an ability
 * with the DealDamageAndReduceAdrenaline effect. It is also dropped when a new Adrenaline is added
 * to the same target, when the target is defeated, and when the target is reloaded.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Adrenaline : StatusEffect
{
    public override void Init()
    {
        base.Init();
        BattleEvents.OnTurnStartIn += OnTurnStartIn;
        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
        BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
    }

    public override void Activate()
    {
        base.Activate();
        // The amount is floored, so a Potency of 2.7 adds 2. Remove subtracts the same floored
        // value, so the net change is zero as long as Potency does not change in between.
        if (TargetCharacter == null) return;
        (TargetCharacter.CachedCharacter).PowerMod += Mathf.FloorToInt(Data.Potency);
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnTurnStartIn -= OnTurnStartIn;
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
        BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;
        if (TargetCharacter == null) return;
        (TargetCharacter.CachedCharacter).PowerMod -= Mathf.FloorToInt(Data.Potency);
    }

    protected override string IconId()
    {
        return "iS18";
    }

    private void OnTurnStartIn()
    {
        if (TargetCharacter == null) return;
        // This runs at every turn start, whichever team is taking its turn.
        if (TargetCharacter.HasAbilityWithEffect(EffectTypes.DealDamageAndReduceAdrenaline)) return;
        TargetCharacter.RemoveEffect(this);
    }

    private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        // The newcomer replaces this one: it is removed and cancelApplication stays false, so the
        // new model applies with its own Potency.
        if (model.Type != Data.Type) return;
        if (model.Target != Data.Target) return;
        TargetCharacter.RemoveEffect(this);
    }

    private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != character) return;
        TargetCharacter.RemoveEffect(this);
    }

    private void OnCharacterLoaded(CharacterManager character)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != character) return;
        TargetCharacter.RemoveEffect(this);
    }
}
