/*
 * Heals its source character by Potency immediately each time a round starts, as long as the
 * effect stays subscribed. The round's id argument is not compared to TeamId, so it fires on every
 * team's round start, and a missing source skips activation.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_Regeneration : BattleAbilityEffect
{
    public BattleAbilityEffect_Regeneration() { }

    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        BattleEvents.OnRoundStartIn += OnRoundStartIn;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnRoundStartIn -= OnRoundStartIn;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);
        if (SourceCharacter == null)
            return;
        SourceCharacter.ApplyHeal(this, Potency, QueuedTextTriggers.Immediate);
    }

    private void OnRoundStartIn(int AccountRefID)
    {
        if (SourceCharacter == null)
            return;
        Activate();
    }
}
