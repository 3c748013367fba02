/*
 * Bitten counts down its Stacks at each round end, and at the round end after Stacks reaches zero
 * it applies a ModifyTeamAdrenaline effect to the target, with the fixed arguments shown, then
 * removes itself. A dead target drops it at round end without that effect. A second Bitten on the
 * same target is refused, and defeat removes it.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Bitten : StatusEffect
{
    public override void Init()
    {
        base.Init();
        BattleEvents.OnRoundEndIn += OnRoundEndIn;
        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnRoundEndIn -= OnRoundEndIn;
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
    }

    protected override string IconId()
    {
        return "iS32";
    }

    private void OnRoundEndIn(int activeTeamId)
    {
        if (TargetCharacter == null) return;

        if (TargetCharacter.CachedCharacter.IsDead)
        {
            // Status effect is moot
            TargetCharacter.RemoveEffect(this);
            return;
        }

        // The effect fires one round end after the stacks run out. For example, Stacks 2 goes to
        // 1, then to 0, and the third round end applies the effect.
        if (Stacks > 0)
        {
            --Stacks;
        }
        else
        {
            // The follow-up effect is applied before this one is removed, while TargetCharacter is
            // still cached.
            TargetCharacter.ApplyEffect(
                null,
                EffectTypes.ModifyTeamAdrenaline,
                5149,
                -1,
                1083f,
                true,
                true,
                true,
                "iS49",
                "LycanFang");
            TargetCharacter.RemoveEffect(this);
        }
    }

    private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if (model.Type != Data.Type) return;
        if (model.Target != Data.Target) return;
        // Because the duplicate is refused, re-applying does not reset a countdown already in
        // progress.
        cancelApplication = true;
    }

    private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != character) return;
        TargetCharacter.RemoveEffect(this);
    }
}
