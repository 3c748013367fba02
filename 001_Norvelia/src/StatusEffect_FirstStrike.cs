/*
 * Lowers the cost of the afflicted character's abilities until that character completes an ability
 * that isn't passive. Init attaches the handlers and Remove detaches them. Further applications of
 * the same type on the same target are cancelled, so the stack count never changes after the first
 * application.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_FirstStrike : StatusEffect
{
    public override void Init()
    {
        base.Init();

        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
        BattleEvents.OnAbilityCostCheck_Modify += OnAbilityCostCheck_Modify;
        BattleEvents.OnAbilityComplete += OnAbilityComplete;
    }

    public override void Remove()
    {
        base.Remove();

        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
        BattleEvents.OnAbilityCostCheck_Modify -= OnAbilityCostCheck_Modify;
        BattleEvents.OnAbilityComplete -= OnAbilityComplete;
    }

    protected override string IconId()
    {
        return "iS36";
    }

    void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if (model.Type != Data.Type) return;
        if (model.Target != Data.Target) return;
        cancelApplication = true;
    }

    void OnAbilityCostCheck_Modify(BattleAbility ability, ref int value)
    {
        if (ability == null) return;
        if (ability.SourceCharacter == null) return;
        if (ability.SourceCharacter != TargetCharacter) return;
        // Each stack cuts one from the cost, never below zero: cost 3 with 2 stacks gives 1, and
        // cost 1 with 2 stacks gives 0.
        value = Math.Max (0, value - Stacks);
    }

    void OnAbilityComplete(BattleAbility ability, CharacterManager target, bool success)
    {
        if (ability == null) return;
        if (ability.SourceCharacter == null) return;
        if (ability.SourceCharacter != TargetCharacter) return;
        // Passive abilities don't spend the effect. The first other ability by this character to
        // complete shows floating text and removes the effect, whether or not it succeeded.
        if (ability.Type == AbilityTypes.Passive) return;
        BattleHUD.ShowFloatingText(TargetCharacter, Localization.GetString(4831), QueuedTextTriggers.Immediate);
        TargetCharacter.RemoveEffect(this);
    }
}
