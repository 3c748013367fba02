using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_RegrowHead : BattleAbilityEffect
{
    public BattleAbilityEffect_RegrowHead() { }

    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);

        BattleEvents.OnRoundStartIn += OnRoundStartIn;

        if (SourceCharacter == null)
            return;

        if (SourceCharacter.CachedCharacter == null)
            return;
        if (!SourceCharacter.CachedCharacter.IsDead)
            return;

        /// The idea behind how this works is that it will search all of the alive heads and 
        /// calculate what average percentage their health is in comparison to their max
        /// then we take that percentage and calculate the difference in health to get to the new health value.
        /// This is because *some* custom abilities are able to adjust max health but do not change base health on that same frame.

        float totalHeads = 0f;
        float totalHealthRatio = 0f;

        foreach (var c in SourceCharacter.CachedAccount.Team.Characters)
        {
            if (!(c.IsActive && !c.IsDead))
                continue;

            totalHeads++;
            totalHealthRatio += c.CurrentHealthRatio;
        }

        if (totalHeads <= 0)
            return;

        Debug.Log("Reviving dead head");

        float avgHeadHealthRatio = totalHealthRatio / totalHeads;
        // HealthMod is an offset from Health: at an average ratio of 0.6 and Health 200, HealthMod
        // = 120 − 200 = −80.
        SourceCharacter.CachedCharacter.HealthMod = (int)(SourceCharacter.CachedCharacter.Health * avgHeadHealthRatio) - SourceCharacter.CachedCharacter.Health;
        // Health changes made here must be announced so listeners see the revived value.
        BattleEvents.CharacterHealthModified(SourceCharacter);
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
        if (!SourceCharacter.CachedCharacter.IsDead)
            return;
        SourceCharacter.ApplyEffect(this, EffectTypes.RegrowthRefresh, 5136, (int)BaseValue, 0f, false, false, false);
    }

    private void OnRoundStartIn(int ActiveTeamId)
    {
        if (SourceCharacter == null)
            return;
        // Regrowth is refreshed only on the owner's team rounds and only while the head stays
        // dead.
        if (TeamId != ActiveTeamId)
            return;
        if (!SourceCharacter.CachedCharacter.IsDead)
            return;
        Activate();
    }
}
