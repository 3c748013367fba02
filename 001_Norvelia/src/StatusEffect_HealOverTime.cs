/*
 * Heals the afflicted character by the effect's potency at every round end until its stacks run
 * out. Init attaches the handlers and Remove detaches them, and defeat ends the effect early.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_HealOverTime : StatusEffect
{
    public override void Init()
    {
        base.Init();

        BattleEvents.OnRoundEndIn += OnRoundEndIn;
        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
    }

    public override void Remove()
    {
        base.Remove();

        BattleEvents.OnRoundEndIn -= OnRoundEndIn;
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
    }

    protected override string IconId()
    {
        return "iS39";
    }

    void OnRoundEndIn(int AccountRefID)
    {
        if (TargetCharacter == null) return;
        // The heal comes before the countdown, so stacks equal the number of heals: 3 stacks give
        // 3 heals.
        TargetCharacter.ApplyHeal(null, Potency, QueuedTextTriggers.Immediate, false, "healovertime");
        Stacks--;
        if (Stacks > 0) return;
        TargetCharacter.RemoveEffect(this);
    }

    void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if (model.Type != Data.Type) return;
        if (model.Target != Data.Target) return;
        if (model.Source != Data.Source) return;
        if (model.SourceAbility != Data.SourceAbility) return;
        // A repeat from the same source and ability keeps the larger stack count. A stronger
        // newcomer takes those stacks and replaces this effect; a weaker or equal one is
        // cancelled.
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
