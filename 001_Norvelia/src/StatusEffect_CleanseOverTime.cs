/*
 * Gives a target a chance each round to strip its negative, dispellable status effects, for as
 * many rounds as the effect has stacks. At each round end, a random roll below Potency triggers
 * the cleanse and a floating text. The stack count then drops by one, and the effect removes
 * itself at zero. A matching reapplication from the same source and ability either merges into
 * this effect or replaces it. A defeated target also loses the effect.
 */
using UnityEngine;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Models;
using System;

/// <summary>
/// Has a chance to cleanse negative status effects each round.
/// </summary>
public class StatusEffect_CleanseOverTime : StatusEffect
{
    public StatusEffect_CleanseOverTime() : base()
    {
    }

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
        return "iS74";
    }

    void OnRoundEndIn(int AccountRefID)
    {
        if (TargetCharacter == null)
        {
            return;
        }

        // For example, with Potency 0.3 a roll of 0.25 cleanses and a roll of 0.4 does not.
        float chance = BattleManager.Instance.GetRandomFloat();

        if (chance < Potency)
        {
            // Effects are gathered first and removed in a second loop, so ActiveEffects is not
            // changed while it is being enumerated.
            List<StatusEffect> ToRemove = new List<StatusEffect>();

            foreach (StatusEffect effect in TargetCharacter.ActiveEffects)
            {
                if (effect.Data.IsNegative && effect.Data.IsDispellable)
                {
                    ToRemove.Add(effect);
                }
            }

            foreach (StatusEffect negativeEffect in ToRemove)
            {
                TargetCharacter.RemoveEffect(negativeEffect);
            }

            // The text shows whenever the roll succeeds, even if no effect matched.
            BattleHUD.ShowFloatingText(TargetCharacter, Localization.GetString(4818), QueuedTextTriggers.Immediate);
        }

        Stacks--;

        if (Stacks > 0)
        {
            return;
        }

        TargetCharacter.RemoveEffect(this);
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

        if (model.Source != Data.Source)
        {
            return;
        }

        if (model.SourceAbility != Data.SourceAbility)
        {
            return;
        }

        // Stacks are raised to the newer count before the potency check, and a stronger copy that
        // replaces this one is given that longer duration.
        Stacks = Math.Max(model.Stacks, Stacks);

        // Example: this copy has 2 stacks at Potency 0.3 and a new one has 3 at 0.5, so Stacks
        // becomes 3 and the new copy applies with 3; a new copy with 1 stack at 0.2 is refused and
        // this one keeps 2.
        if (model.Potency > Potency)
        {
            model.Stacks = Stacks;
            TargetCharacter.RemoveEffect(this);

            return;
        }

        cancelApplication = true;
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
