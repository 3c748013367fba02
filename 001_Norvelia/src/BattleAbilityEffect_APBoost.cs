/*
 * Lowers the AP cost of its own source ability by one for each character on the caster's team, the
 * caster included, that holds a Barrier status. The discount is hooked into the cost check in Init
 * and unhooked in Remove, so it applies only while the effect is registered.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_APBoost : BattleAbilityEffect
{
    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        BattleEvents.OnAbilityCostCheck_Modify += OnAbilityCostCheck_Modify;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnAbilityCostCheck_Modify -= OnAbilityCostCheck_Modify;
    }

    private void OnAbilityCostCheck_Modify(BattleAbility ability, ref int value)
    {
        if (ability == null)
        {
            return;
        }

        if (ability != SourceAbility)
        {
            return;
        }

        if (SourceCharacter == null)
        {
            return;
        }

        // For example, two Barrier holders on the team turn a cost of 5 into 3.
        var count = 0;
        foreach (var character in BattleManager.Instance.CharacterManagers)
        {
            if (character.TeamId != SourceCharacter.TeamId)
            {
                continue;
            }

            if (character.CachedCharacter.HasStatusEffect(EffectTypes.Barrier, 0))
            {
                count++;
            }
        }

        value -= count;
    }
}
