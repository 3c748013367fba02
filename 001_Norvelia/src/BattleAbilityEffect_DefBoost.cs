/*
 * Declares a battle ability effect that adds nothing to what BattleAbilityEffect provides.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_DefBoost : BattleAbilityEffect
{
    
}
