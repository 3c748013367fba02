/*
 * Reduces heals and blocks revives for the opposing team while the source character is alive and
 * not Undead. OnHealAllocation shrinks each heal on an enemy by the Multiplier fraction, but only
 * when BaseValue is at least 1. OnCharacterReviveRequested cancels any enemy revive and shows
 * floating text over the target. Init attaches both handlers and Remove detaches them.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class BattleAbilityEffect_Desecrate : BattleAbilityEffect
{

    public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);

        BattleEvents.OnHealAllocation += OnHealAllocation;
        BattleEvents.OnCharacterReviveRequested += OnCharacterReviveRequested;
    }

    public override void Remove()
    {
        base.Remove();

        BattleEvents.OnHealAllocation -= OnHealAllocation;
        BattleEvents.OnCharacterReviveRequested -= OnCharacterReviveRequested;
    }

    /// <summary>
    /// Example: a 200 heal with Multiplier 0.4 becomes 200 - 80 = 120, and a Multiplier of 1
    /// reduces it to 0.
    /// </summary>
    private void OnHealAllocation(BattleAbilityEffect effect, CharacterManager target, string healType, ref float amount)
    {
        // A BaseValue below 1 turns off only the heal reduction; revive blocking does not check
        // it.
        if (BaseValue < 1)
        {
            return;
        }

        if (effect == null)
        {
            return;
        }

        if (target == null)
        {
            return;
        }

        if (target.TeamId == TeamId)
        {
            return;
        }

        if (SourceCharacter == null)
        {
            return;
        }

        // character must be alive
        if (SourceCharacter.CachedCharacter.IsDead == true)
        {
            return;
        }

        // An Undead source lifts both the heal reduction and the revive block.
        if (SourceCharacter == null || SourceCharacter.HasStatusEffect(EffectTypes.Undead, 0))
        {
            return;
        }

        // percentage of heal has been prevented
        amount -= (amount * Multiplier);
    }

    private void OnCharacterReviveRequested(CharacterManager target, ref bool cancelApplication)
    {
        if (target == null)
        {
            return;
        }

        // Revives on this effect's own team go ahead.
        if (target.TeamId == TeamId)
        {
            return;
        }

        if (SourceCharacter == null)
        {
            return;
        }

        // character must be alive
        if (SourceCharacter.CachedCharacter.IsDead == true)
        {
            return;
        }

        if (SourceCharacter == null || SourceCharacter.HasStatusEffect(EffectTypes.Undead, 0))
        {
            return;
        }

        // cancel the application
        cancelApplication = true;
        // The text is shown on the character whose revive was cancelled.
        BattleHUD.ShowFloatingText(target, Localization.GetString(4823), QueuedTextTriggers.Immediate);
    }
}
