/*
 * While active, Bloodbath heals its target by Potency times the amount of damage applied by any
 * effect from the target's team, except effects of AI-type abilities. Stacks count down at each
 * round end and the effect is removed when they reach zero. A copy from the same source and
 * ability merges stacks and then either replaces this one, if stronger, or is refused. Defeat
 * removes it.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Bloodbath : StatusEffect
{
    public override void Init()
    {
        base.Init();
        BattleEvents.OnRoundEndIn += OnRoundEndIn;
        BattleEvents.OnDamageApplied += OnDamageApplied;
        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnRoundEndIn -= OnRoundEndIn;
        BattleEvents.OnDamageApplied -= OnDamageApplied;
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
    }

    protected override string IconId()
    {
        return "iS66";
    }

    private void OnRoundEndIn(int activeTeamId)
    {
        // The decrement comes first, so Stacks 1 ends at the first round end and Stacks 3 lasts
        // three round ends. Each decrement raises a StatusEffectUpdated event.
        --Stacks;
        if (Stacks > 0) return;
        if (TargetCharacter == null) return;
        TargetCharacter.RemoveEffect(this);
    }

    private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
    {
        if (effect == null) return;
        // Only abilities typed AI are skipped; an effect with no source ability still triggers the
        // heal.
        if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.AI) return;
        if (TargetCharacter == null) return;
        // The match is on team, not target, so damage from any teammate, including the target
        // itself, heals. For example, Potency 0.25 and 80 damage heal 20.
        if (effect.TeamId != TargetCharacter.TeamId) return;
        TargetCharacter.ApplyHeal(null, Potency * amount, QueuedTextTriggers.OnAbilityComplete, false, "bloodbath");
    }

    private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if (model.Type != Data.Type) return;
        if (model.Target != Data.Target) return;
        // A copy from a different source or ability falls through untouched, so both effects
        // coexist on the target.
        if (model.Source != Data.Source) return;
        if (model.SourceAbility != Data.SourceAbility) return;
        // Stacks merge to the larger count before the strength check. For example, 3 stacks at 0.2
        // held and an incoming 1 stack at 0.3 means this one is removed and the newcomer applies
        // with 3 stacks.
        Stacks = Math.Max(model.Stacks, Stacks);
        if (model.Potency > Potency)
        {
            model.Stacks = Stacks;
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
