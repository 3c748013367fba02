/*
 * Grants its own character a BonusInitiativePotency status, with BaseValue truncated to int and a
 * value of 1. The grant happens when a battle starts at round 0 and when this character is loaded
 * as a horde character.
 */
using UnityEngine;
using System.Collections.Generic;

using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_FirstStrike : BattleAbilityEffect
{
    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);

        BattleEvents.OnBattleStartIn += OnBattleStartIn;
        BattleEvents.OnHordeCharacterLoaded += OnHordeCharacterLoaded;
    }

    public override void Remove()
    {
        base.Remove();

        BattleEvents.OnBattleStartIn -= OnBattleStartIn;
        BattleEvents.OnHordeCharacterLoaded -= OnHordeCharacterLoaded;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        // With no source character there is nobody to boost.
        if (SourceCharacter == null) { return; }
        
        SourceCharacter.ApplyEffect(this, EffectTypes.BonusInitiativePotency, StringIds.FirstStrikeBoosted, (int)BaseValue, 1, false, true, true);
    }

    private void OnBattleStartIn()
    {
        // Only a start at round number 0 activates the effect, so later rounds do not reapply the
        // bonus.
        if (BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber != 0) { return; }
        
        Activate(null, true, false);
    }
    
    private void OnHordeCharacterLoaded(CharacterManager character)
    {
        if (SourceCharacter == null) { return; }
        // Only the load of this effect's own character counts.
        if (SourceCharacter != character) { return; }
        
        Activate(null, true, false);
    }
}
