/*
 * Raises the target's PowerMod while the effect lasts, up to three stacks, and ends the effect
 * after the target finishes a non-magic ability or is defeated. Activate adds floor(Potency) per
 * stack, and each merged reapplication adds one stack and floor(Data.Potency). Remove takes back
 * floor(Potency) times the final stack count, so the power change sits in CachedCharacter.PowerMod
 * between Activate and Remove.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Models;
using System;

public class StatusEffect_Concentrate : StatusEffect
{
    public StatusEffect_Concentrate() : base()
    {
    }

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

        if (TargetCharacter == null)
        {
            return;
        }

        //Increase the damage
        TargetCharacter.CachedCharacter.PowerMod += Mathf.FloorToInt(Potency) * Stacks;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;

        if (TargetCharacter == null)
        {
            return;
        }

        //Decrease the damage
        TargetCharacter.CachedCharacter.PowerMod -= Mathf.FloorToInt(Potency) * Stacks;
    }

    protected override string IconId()
    {
        return "iS15";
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

        // Further copies never apply separately; once three stacks are held they are refused with
        // no extra power.
        cancelApplication = true;

        if (Stacks >= 3)
        {
            return;
        }

        Stacks++;

        //Increase the damage
        TargetCharacter.CachedCharacter.PowerMod += Mathf.FloorToInt(Data.Potency);
    }

    void OnAbilityAnimationComplete(BattleAbility ability)
    {
        if (TargetCharacter == null)
        {
            return;
        }

        if (ability == null)
        {
            return;
        }

        if (ability.SourceCharacter != TargetCharacter)
        {
            return;
        }

        if (ability.Type == AbilityTypes.Magic)
        {
            return;
        }

        // While AddedThisTurn is set, the target's own ability does not end the effect.
        if (AddedThisTurn)
        {
            return;
        }

        TargetCharacter.RemoveEffect(this);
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
