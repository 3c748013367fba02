/*
 * Lets the afflicted character absorb a share of the damage aimed at its teammates for a number of
 * rounds. Init attaches the handlers and Remove detaches them. Each round end costs a stack, and
 * the effect ends at zero stacks or on the guardian's defeat.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_GuardianTarget : StatusEffect
{
    public override void Init()
    {
        base.Init();

        BattleEvents.OnRoundEndIn += OnRoundEndIn;
        BattleEvents.OnDamageAllocation += OnDamageAllocation;
        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
    }

    public override void Remove()
    {
        base.Remove();

        BattleEvents.OnRoundEndIn -= OnRoundEndIn;
        BattleEvents.OnDamageAllocation -= OnDamageAllocation;
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
    }

    protected override string IconId()
    {
        return "iS73";
    }

    void OnRoundEndIn(int activeTeamId)
    {
        Stacks--;
        if (Stacks > 0) return;
        if (TargetCharacter == null) return;
        TargetCharacter.RemoveEffect(this);
    }

    void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float damage)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter == target) return;
        if (TargetCharacter.TeamId != target.TeamId) return;
        // Only damage to other members of the guardian's team that comes from an effect of another
        // team is split. Damage to the guardian itself and friendly effects pass unchanged.
        if (TargetCharacter.TeamId == effect.TeamId) return;

        float shieldDamage = damage * Potency;
        damage = damage - shieldDamage;

        // With 100 damage and potency 0.3, the ally takes 70 and the guardian takes 30, applied
        // with no source and the guardian tag.
        TargetCharacter.ApplyDamage(null, shieldDamage, QueuedTextTriggers.OnVisualImpact, true, "guardian");
    }

    void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if (model.Type != Data.Type) return;
        if (model.Target != Data.Target) return;
        if (model.Source != Data.Source) return;
        // Only a repeat with the same source and source ability is merged here. Guard effects from
        // other sources or abilities aren't cancelled by this handler.
        if (model.SourceAbility != Data.SourceAbility) return;
        Stacks = Math.Max (model.Stacks, Stacks);

        if (model.Potency > Potency)
        {
            model.Stacks = Stacks;
            TargetCharacter.RemoveEffect(this);
        }
        else
        {
            cancelApplication = true;
        }
    }

    void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != character) return;
        TargetCharacter.RemoveEffect(this);
    }
}
