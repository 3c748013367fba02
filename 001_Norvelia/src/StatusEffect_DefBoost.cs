/*
 * Declares a status effect that keeps the base StatusEffect behaviour unchanged.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Models;

public class StatusEffect_DefBoost : StatusEffect
{
    public StatusEffect_DefBoost() : base()
    {
    }
}
