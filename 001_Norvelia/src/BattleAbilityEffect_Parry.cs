/*
 * After ExecuteLogic sets happened, the next visual impact of any ability gives the owner a Parry
 * effect with strength Multiplier, as long as the owner is alive.
 */
using UnityEngine;

public class BattleAbilityEffect_Parry : BattleAbilityEffect
{
	public BattleAbilityEffect_Parry()
	{

	}

	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		happened = true;
	}

	void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (!happened)
		{
			return;
		}
		// The flag is used up even when the owner is missing or dead, so a parry never carries
		// over to a later impact.
		happened = false;

		if (SourceCharacter == null)
		{
			return;
		}

		if (SourceCharacter.CachedCharacter.IsDead)
		{
			return;
		}

		SourceCharacter.ApplyEffect(this, TorlaNex.MightAndMayhem.Client.Models.EffectTypes.Parry, 5085, 1, Multiplier);
	}
}
