/*
 * Makes the afflicted character take more damage for a set number of rounds. Init attaches the
 * handlers to battle events, and Remove detaches them. Each round end costs one stack, whichever
 * team is active. The effect removes itself at zero stacks or when its target is defeated.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Exposed : StatusEffect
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
        return "iS12";
    }

    void OnRoundEndIn(int activeTeamId)
    {
        Stacks--;
        if (Stacks > 0) return;
        if (TargetCharacter == null) return;
        TargetCharacter.RemoveEffect(this);
    }

    void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float value)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != target) return;
        // Scales the incoming amount by the data's potency as a fraction: 100 damage at potency
        // 0.25 becomes 125.
        value += value * Data.Potency;
    }

    void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if (model.Type != Data.Type) return;
        if (model.Target != Data.Target) return;
        // A repeat of the same type on the same target keeps the larger stack count. A
        // higher-potency newcomer takes these stacks and replaces this effect; otherwise the
        // newcomer is cancelled and this effect keeps them.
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
