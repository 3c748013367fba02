/*
 * Changes the owner's own form after an enemy hurts it. The damage hook requires SourceCharacter
 * to be the damaged character, and the effect to be non-null, outside Corrupt abilities and from
 * the other team. It then calls Activate without a target, and ExecuteLogic applies the Transform
 * effect to SourceCharacter using BaseValue truncated to int.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_Transform_Werewolf : BattleAbilityEffect
{
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnDamageApplied += OnDamageApplied;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnDamageApplied -= OnDamageApplied;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (SourceCharacter == null)
		{
			return;
		}
		SourceCharacter.ApplyEffect(this, EffectTypes.Transform, 5146, (int)BaseValue, 1066f, false, true, true, "iS24", "LycanFang");
	}

	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (SourceCharacter == null)
		{
			return;
		}
		if (SourceCharacter != target)
		{
			return;
		}
		if (effect == null)
		{
			return;
		}
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Corrupt)
		{
			return;
		}
		if (effect.TeamId == TeamId)
		{
			return;
		}
		Activate(null);
	}
}
