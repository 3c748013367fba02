/*
 * Revives a dead target with health equal to its CachedCharacter.Health times Multiplier and, when
 * the revive succeeds, plays a boost cinematic at the target's position.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_Revive : BattleAbilityEffect
{
    public BattleAbilityEffect_Revive() { }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);
        if (target == null)
            return;
        if (!target.CachedCharacter.IsDead)
            return;
        // For example, Health 200 with Multiplier 0.5 requests 100; the spawned clone is destroyed
        // after 4 seconds.
        if (target.ApplyRevive(this, target.CachedCharacter.Health * Multiplier, 1.33f, false))
        {
            Transform g = target.GetWorldObject().transform;
            GameObject prefab = (GameObject)Resources.Load("Cinematic/Prefabs/BattleBoosts/BattleBoost_Revive", typeof(GameObject));
            GameObject clone = Instantiate(prefab, g.position, g.rotation);
            Destroy(clone, 4f);
        }
    }
}
