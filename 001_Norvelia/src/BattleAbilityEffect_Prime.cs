/*
 * Gives the source character a Prime status effect using BasePotency, but only when the source
 * exists and is alive; the class subscribes to no events itself.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

public class BattleAbilityEffect_Prime : BattleAbilityEffect
{
    public BattleAbilityEffect_Prime() { }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);
        if (SourceCharacter == null)
            return;
        if (SourceCharacter.CachedCharacter.IsDead)
            return;
        SourceCharacter.ApplyEffect(this, EffectTypes.Prime, 5124, 1, BasePotency, false, true, true, string.Empty);
    }
}
