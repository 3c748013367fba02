/*
 * Gives the caster a chance at an extra stored AP whenever it uses an ability. Each such
 * activation by the living caster calls Activate with the caster as primary target, so the base
 * class rolls GetChance for every target before ExecuteLogic runs.
 */
using System.Collections.Generic;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_AmpChance : BattleAbilityEffect
{
    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        BattleEvents.OnAbilityActivated += OnAbilityActivated;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnAbilityActivated -= OnAbilityActivated;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        if (SourceCharacter == null)
        {
            return;
        }

        // Targets other than the caster are skipped, so only a successful roll on the caster
        // itself grants the AP.
        if (SourceCharacter != target)
        {
            return;
        }

        SourceCharacter.CachedAccount.StoredAP += 1;
        BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4812, 1), QueuedTextTriggers.OnAbilityComplete);
    }

    private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
    {
        if (ability == null)
        {
            return;
        }

        // Basic attacks never trigger the roll; other abilities trigger it once per activation.
        if (ability.Type == AbilityTypes.BasicAttack)
        {
            return;
        }

        if (SourceCharacter == null)
        {
            return;
        }

        if (SourceCharacter != ability.SourceCharacter)
        {
            return;
        }

        if (SourceCharacter.CachedCharacter.IsDead)
        {
            return;
        }

        Activate(SourceCharacter);
    }
}
