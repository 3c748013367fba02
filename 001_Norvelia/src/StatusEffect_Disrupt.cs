/*
 * Blocks the target's magic in two ways. On activation it strips the visible effects the target
 * placed on itself through its own magic abilities. While it lasts, it cancels each magic ability
 * effect that the target sources. Stacks count down by one per round end, and the effect removes
 * itself at zero. A reapplication on the same target is refused and raises the remaining count to
 * the larger value.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Models;
using System;

public class StatusEffect_Disrupt : StatusEffect
{
    public StatusEffect_Disrupt() : base()
    {
    }

    public override void Init()
    {
        base.Init();

        BattleEvents.OnRoundEndIn += OnRoundEndIn;
        BattleEvents.OnAbilityEffectActivated += OnAbilityEffectActivated;
        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
    }

    public override void Activate()
    {
        base.Activate();

        if (TargetCharacter == null)
        {
            return;
        }

        // Matches are gathered first and removed in a second loop, so ActiveEffects is not changed
        // during enumeration.
        List<StatusEffect> EffectsToRemove = new List<StatusEffect>();

        foreach (StatusEffect effect in TargetCharacter.ActiveEffects)
        {
            //Don't target this effect
            if (effect == this)
            {
                continue;
            }

            if (effect.SourceAbility == null)
            {
                continue;
            }

            // Only effects from the target's own abilities are removed; those from other
            // characters stay.
            if (effect.SourceAbility.SourceCharacter != TargetCharacter)
            {
                continue;
            }

            if (effect.SourceAbility.AbilityData.AbilityType != AbilityTypes.Magic)
            {
                continue;
            }

            //Don't bother with non-visible effects
            if (!effect.Data.IsVisible)
            {
                continue;
            }

            EffectsToRemove.Add(effect);
        }

        foreach (StatusEffect effect in EffectsToRemove)
        {
            TargetCharacter.RemoveEffect(effect);
        }
    }

    public override void Remove()
    {
        base.Remove();

        BattleEvents.OnRoundEndIn -= OnRoundEndIn;
        BattleEvents.OnAbilityEffectActivated -= OnAbilityEffectActivated;
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
    }

    protected override string IconId()
    {
        return "iS46";
    }

    void OnRoundEndIn(int activeTeamId)
    {
        // Example: 2 stacks lift the block at the second round end.
        Stacks--;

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

    void OnAbilityEffectActivated(BattleAbilityEffect effect, CharacterManager primaryTarget, ref bool cancelExecution)
    {
        if (TargetCharacter == null)
        {
            return;
        }

        if (effect == null)
        {
            return;
        }

        if (effect.SourceCharacter != TargetCharacter)
        {
            return;
        }

        if (effect.SourceAbility == null)
        {
            return;
        }

        if (effect.SourceAbility.Type != AbilityTypes.Magic)
        {
            return;
        }

        // Setting the ref flag cancels this magic effect; non-magic effects from the same
        // character pass through untouched.
        cancelExecution = true;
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
}
