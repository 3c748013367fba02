/*
 * Buff adds Potency, cast to int, to the target's PowerMod while active and removes it in Remove.
 * Stacks count down each round end and it is removed at zero. Re-applying it to the same target
 * only extends the duration, and defeat removes it.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Buff : StatusEffect
{
    public override void Init()
    {
        base.Init();
        BattleEvents.OnRoundEndIn += OnRoundEndIn;
        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
    }

    public override void Activate()
    {
        base.Activate();
        // The (int) cast truncates toward zero, unlike the floor used by other effects. For
        // example, -1.5 gives -1 here but -2 with Mathf.FloorToInt. Remove uses the same cast, so
        // the amounts match.
        if (TargetCharacter == null) return;
        (TargetCharacter.CachedCharacter).PowerMod += (int)Potency;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnRoundEndIn -= OnRoundEndIn;
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
        if (TargetCharacter == null) return;
        (TargetCharacter.CachedCharacter).PowerMod -= (int)Potency;
    }

    protected override string IconId()
    {
        return "iS5";
    }

    private void OnRoundEndIn(int activeTeamId)
    {
        // The decrement comes first, so Stacks 2 lasts two round ends.
        --Stacks;
        if (Stacks > 0) return;
        if (TargetCharacter == null) return;
        TargetCharacter.RemoveEffect(this);
    }

    private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if (model.Type != Data.Type) return;
        if (model.Target != Data.Target) return;
        // The duplicate is always refused. Its Potency is ignored and only the longer of the two
        // durations is kept.
        Stacks = Math.Max(model.Stacks, Stacks);
        cancelApplication = true;
    }

    private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != character) return;
        TargetCharacter.RemoveEffect(this);
    }
}
