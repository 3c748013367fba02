/*
 * When its source character is reported defeated on the client, activates itself and gives that
 * character a Reanimate status effect sized by BaseValue and Multiplier; the effect is applied
 * only if the character is dead at execution time.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_Reanimate : BattleAbilityEffect
{
    public BattleAbilityEffect_Reanimate() { }

    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        BattleEvents.OnClientCharacterDefeated += OnClientCharacterDefeated;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnClientCharacterDefeated -= OnClientCharacterDefeated;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);
        if (SourceCharacter == null)
            return;
        // Guards execution however Activate was reached, so a living source never gets the effect.
        if (!SourceCharacter.CachedCharacter.IsDead)
            return;
        SourceCharacter.ApplyEffect(this, EffectTypes.Reanimate, 5135, (int)BaseValue, Multiplier, false, true, true);
    }

    private void OnClientCharacterDefeated(CharacterManager character)
    {
        if (SourceCharacter == null)
            return;
        if (SourceCharacter != character)
            return;
        Activate();
    }
}
