/*
 * Gathers distinct targets in ExecuteLogic and, on the visual impact of its own ability, gives
 * each a RaceShield status effect whose effect id depends on the race held in BaseValue, then
 * clears the list. Targets stay held until this ability's impact arrives; impacts of other
 * abilities are ignored.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

public class BattleAbilityEffect_RaceShield : BattleAbilityEffect
{
    /// <summary>
    /// Duplicates are rejected in ExecuteLogic, so each character is shielded at most once per
    /// impact.
    /// </summary>
    List<CharacterManager> targets = new List<CharacterManager>();

    public BattleAbilityEffect_RaceShield() { }

    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        BattleEvents.OnVisualImpact += OnVisualImpact;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnVisualImpact -= OnVisualImpact;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);
        if (targets.Contains(target))
            return;
        targets.Add(target);
    }

    private void OnVisualImpact(BattleAbility ability, CharacterManager target)
    {
        if (SourceAbility == null)
            return;
        if (SourceAbility != ability)
            return;
        if (targets.Count == 0)
            return;
        // Races not matched by the switch keep this default id; BaseValue serves both as the race
        // selector here and as the int value passed to ApplyEffect.
        int EffectId = 5127;
        switch ((CharacterRaces)BaseValue)
        {
            case CharacterRaces.Human:
                EffectId = 5128;
                break;
            case CharacterRaces.Dwarf:
                EffectId = 5129;
                break;
            case CharacterRaces.HighWarden:
                EffectId = 5130;
                break;
            case CharacterRaces.Halfling:
                EffectId = 5132;
                break;
            case CharacterRaces.Orc:
                EffectId = 5133;
                break;
            case CharacterRaces.Gnome:
                EffectId = 5134;
                break;
        }
        foreach (var t in targets)
        {
            if (t == null)
                continue;
            t.ApplyEffect(this, EffectTypes.RaceShield, EffectId, (int)BaseValue, Multiplier);
        }
        targets.Clear();
    }
}
