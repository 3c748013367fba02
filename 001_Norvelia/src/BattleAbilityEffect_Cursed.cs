/*
 * Reacts to the defeat of this effect's source character, then waits until the end of the turn.
 * OnClientCharacterDefeated calls Activate when the defeated character is SourceCharacter.
 * ExecuteLogic sets the inherited happened flag only if the source is dead and at least one living
 * character on TeamId remains. At the next OnTurnEndIn the flag is consumed, and if the source is
 * still dead a Demon effect is applied to it with the "Bozra_Spawn" argument. Init subscribes both
 * handlers and Remove unsubscribes them.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System.Collections.Generic;

public class BattleAbilityEffect_Cursed : BattleAbilityEffect
{
    public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        BattleEvents.OnClientCharacterDefeated += OnClientCharacterDefeated;
        BattleEvents.OnTurnEndIn += OnTurnEndIn;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnClientCharacterDefeated -= OnClientCharacterDefeated;
        BattleEvents.OnTurnEndIn -= OnTurnEndIn;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        if (SourceCharacter == null)
        {
            return;
        }

        // check that the source character is dead
        if (SourceCharacter.CachedCharacter.IsDead == false)
        {
            return;
        }

        // check if there are no fighters remaining
        bool hasNoFightersLeft = true;
        // Scans every character manager for a living member of TeamId and stops at the first one
        // found. Example: if all teammates are dead, hasNoFightersLeft stays true.
        foreach (CharacterManager database_characterManager in BattleManager.Instance.CharacterManagers)
        {
            if (database_characterManager == null)
            {
                continue;
            }

            if (database_characterManager.TeamId != TeamId)
            {
                continue;
            }

            if (database_characterManager.CachedCharacter.IsDead == true)
            {
                continue;
            }

            hasNoFightersLeft = false;
            break;
        }

        // With no living teammate, happened stays unset and OnTurnEndIn does nothing.
        if (hasNoFightersLeft == true)
        {
            return;
        }

        happened = true;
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

        Activate(null, true, false);
    }

    private void OnTurnEndIn()
    {
        if (happened == false)
        {
            return;
        }

        // The flag is reset before the null and death checks, so a flagged turn is consumed even
        // when the source is no longer dead.
        happened = false;

        if (SourceCharacter == null)
        {
            return;
        }

        if (SourceCharacter.CachedCharacter.IsDead == false)
        {
            return;
        }

        SourceCharacter.ApplyEffect(this, EffectTypes.Demon, 0x13EF, 1, 1068, false, false, false, string.Empty, "Bozra_Spawn");
    }
}
