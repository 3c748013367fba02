/*
 * Makes each ability used by the target cost one more, for a number of rounds equal to its stacks.
 * Each round end takes off one stack, and the effect removes itself at zero. A reapplication on
 * the same target is refused but raises the remaining rounds to the larger count. The target's
 * defeat also removes the effect.
 */
using UnityEngine;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System;

public class StatusEffect_Disorient : StatusEffect
{
    public StatusEffect_Disorient() : base()
    {
    }

    public override void Init()
    {
        base.Init();

        BattleEvents.OnRoundEndIn += OnRoundEndIn;
        BattleEvents.OnAbilityCostCheck_Modify += OnAbilityCostCheck_Modify;
        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
    }

    public override void Remove()
    {
        base.Remove();

        BattleEvents.OnRoundEndIn -= OnRoundEndIn;
        BattleEvents.OnAbilityCostCheck_Modify -= OnAbilityCostCheck_Modify;
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
    }

    /// <summary>
    /// Example: 2 stacks end the effect at the second round end; a reapplication with 3 while 1
    /// remains resets the count to 3.
    /// </summary>
    void OnRoundEndIn(int activeTeamId)
    {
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

    void OnAbilityCostCheck_Modify(BattleAbility ability, ref int cost)
    {
        if (ability == null)
        {
            return;
        }

        if (ability.SourceCharacter == null)
        {
            return;
        }

        if (ability.SourceCharacter != TargetCharacter)
        {
            return;
        }

        // The cost is changed in place through ref, so this increase adds to whatever other
        // handlers of the same event have done to it.
        cost += 1;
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
