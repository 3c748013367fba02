/*
 * Declares an ability effect that adds nothing beyond the base BattleAbilityEffect.
 */
using UnityEngine;

public class BattleAbilityEffect_OffBoost : BattleAbilityEffect
{
	public BattleAbilityEffect_OffBoost()
	{

	}
}
