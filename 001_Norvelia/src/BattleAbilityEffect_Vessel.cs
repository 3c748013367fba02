/*
 * Gives a living target one Vessel effect whose value is BaseValue; null or dead targets are
 * skipped.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_Vessel : BattleAbilityEffect
{
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (target == null)
		{
			return;
		}
		if (target.CachedCharacter.IsDead)
		{
			return;
		}
		target.ApplyEffect(this, EffectTypes.Vessel, 5147, 1, BaseValue, false, false, false, string.Empty, string.Empty);
	}
}
