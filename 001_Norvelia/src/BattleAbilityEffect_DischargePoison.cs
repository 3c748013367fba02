/*
 * Poisons targets after the source character is defeated. OnClientCharacterDefeated acts for the
 * source only, outside a forfeit and while happened is unset; it sets happened and calls Activate.
 * ExecuteLogic poisons each target not yet poisoned this turn and records it. It passes BaseValue
 * as an int and the source's CurrentPower × Multiplier. OnTurnEndOut empties the record, and Init
 * and Remove reset it along with the subscriptions.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using System.Collections.Generic;

public class BattleAbilityEffect_DischargePoison : BattleAbilityEffect
{
    /// <summary>
    /// Targets already poisoned since the last turn end, which keeps one turn from poisoning the
    /// same target twice.
    /// </summary>
    private List<CharacterManager> targets = new List<CharacterManager>();

    public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        this.targets.Clear();
        BattleEvents.OnClientCharacterDefeated += OnClientCharacterDefeated;
        BattleEvents.OnTurnEndOut += OnTurnEndOut;
    }

    public override void Remove()
    {
        base.Remove();
        this.targets.Clear();
        BattleEvents.OnClientCharacterDefeated -= OnClientCharacterDefeated;
        BattleEvents.OnTurnEndOut -= OnTurnEndOut;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        if (targets.Contains(target) == true)
        {
            return;
        }

        if (SourceCharacter == null)
        {
            return;
        }

        // Example: power 300 with Multiplier 0.2 passes 60 as the poison value.
        target.ApplyEffect(this, EffectTypes.Poison, 0x13E3, (int)BaseValue, SourceCharacter.CachedCharacter.CurrentPower * Multiplier, true, true, true);

        // register the target
        targets.Add(target);
    }

    private void OnClientCharacterDefeated(CharacterManager character)
    {
        if (SourceCharacter == null)
        {
            return;
        }

        if (SourceCharacter != character)
        {
            return;
        }

        if (BattleManager.Instance.PlayerForfeited == true)
        {
            return;
        }

        if (happened == true)
        {
            return;
        }

        happened = true;

        Activate(null, true, false);
    }

    private void OnTurnEndOut()
    {
        // Clearing the record at turn end lets the same target be poisoned again on a later turn.
        targets.Clear();
    }
}
