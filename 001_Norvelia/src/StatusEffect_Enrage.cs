/*
 * Adds to the target's PowerMod for up to four stacks, and ends once the target finishes a
 * non-magic ability outside the turn it was added. Activate doubles Potency when the target has a
 * ForceMove ability and no BlockForceMove status, then adds floor(Potency) per stack. Each merged
 * reapplication adds one stack and floor(Potency), and Remove subtracts floor(Potency) times the
 * stack count.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Models;
using System;

public class StatusEffect_Enrage : StatusEffect
{
    public StatusEffect_Enrage() : base()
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

        if (TargetCharacter.HasAbilityWithEffect(EffectTypes.ForceMove) && !TargetCharacter.HasStatusEffect(EffectTypes.BlockForceMove))
        {
            // Doubling changes Potency itself, so later stack additions and the subtraction in
            // Remove use the doubled value. Potency 5 becomes 10, one stack adds 10, three more
            // add 30, and Remove takes back 40.
            Potency *= 2f;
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
        return "iS6";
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

        // A copy arriving while four stacks are held is refused without any power change.
        if (Stacks >= 4)
        {
            return;
        }

        Stacks++;

        //Increase the damage
        TargetCharacter.CachedCharacter.PowerMod += Mathf.FloorToInt(Potency);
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
