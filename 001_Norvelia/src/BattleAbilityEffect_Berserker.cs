/*
 * Declares no members of its own; it behaves exactly as BattleAbilityEffect.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_Berserker : BattleAbilityEffect
{
}
