/*
 * Merges repeated applications of Combo on one target into a single effect whose stack count grows
 * to a ceiling of five, and drops the effect when its target is defeated.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System;

/// <summary>
/// Combo status effect
/// Can stack up to 5 times
/// </summary>
public class StatusEffect_Combo : StatusEffect
{
    public StatusEffect_Combo() : base()
    {
    }

    public override void Init()
    {
        base.Init();

        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
    }

    public override void Remove()
    {
        base.Remove();

        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
    }

    protected override string IconId()
    {
        return "iS35";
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

        // A matching new copy is refused and its stacks are folded in here: 4 held plus 2 new
        // gives 5, not 6.
        cancelApplication = true;

        //Increment the stacks
        Stacks = Math.Min(5, Stacks + model.Stacks);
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
